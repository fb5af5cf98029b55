using System;

public static class ShakeUtil
{
	private static float kStepDuration = 0.05f;
	
	// Moves the node to random offsets of up to amount, one step at a time, for the duration, then
	// back to where it was.
	public static void Go(FNode node, float duration, float amount)
	{
		float orgX = node.x;
		float orgY = node.y;
		int steps = Math.Max(1, (int)(duration / kStepDuration));
		
		TweenChain chain = new TweenChain();
		for (int i = 1; i < steps; i++)
		{
			float shakeX = orgX + UnityEngine.Random.Range(-amount, amount);
			float shakeY = orgY + UnityEngine.Random.Range(-amount, amount);
			chain.append(new Tween(node, kStepDuration, new TweenConfig().floatProp("x", shakeX).floatProp("y", shakeY)));
		}
		chain.append(new Tween(node, kStepDuration, new TweenConfig().floatProp("x", orgX).floatProp("y", orgY)));
		chain.play();
	}
}
