using UnityEngine;

public class Twirliebird : FContainer
{
	public static int kPowerupTweenId = 100;
	private static string[] kAnimationNames = new string[] { "Up", "Down", "Death" };
	
	private FAnimatedSprite _sprite;
	
	// Frames come from the atlas as baseName + animation + frame number: flapping while up, a falling
	// frame while down and a dead frame in death.
	public Twirliebird(string baseName, CharacterState state, Vector2 position)
	{
		_sprite = new FAnimatedSprite(baseName, baseName + kAnimationNames[(int)state] + "1");
		_sprite.addAnimation(new FAnimation("Up", new int[] { 1, 2, 3 }, 100, true));
		_sprite.addAnimation(new FAnimation("Down", new int[] { 1 }, 100, false));
		_sprite.addAnimation(new FAnimation("Death", new int[] { 1 }, 100, false));
		AddChild(_sprite);
		
		x = position.x;
		y = position.y;
		setState(state, true);
	}
	
	#region Properties
	public CharacterState state { get; private set; }
	
	public bool isInvisible { get; set; }
	#endregion
	
	// Plays the state's animation; the current state starts again only when forced.
	public void setState(CharacterState newState, bool force)
	{
		if (newState == state && !force)
			return;
		
		state = newState;
		_sprite.play(kAnimationNames[(int)state], true, false);
	}
	
	public Rect GetSize()
	{
		return new Rect(0, 0, _sprite.width * scale, _sprite.height * scale);
	}
	
	// The collision box, in stage coordinates.
	public Rect[] GetBoundRects()
	{
		Vector2 min = LocalToStage(new Vector2(-_sprite.width / 2, -_sprite.height / 2));
		Vector2 max = LocalToStage(new Vector2(_sprite.width / 2, _sprite.height / 2));
		return new Rect[] { new Rect(min.x, min.y, max.x - min.x, max.y - min.y) };
	}
	
	// Stops the animation and the power-up tweens until Unpause.
	public void Pause()
	{
		_sprite.pause(true);
		foreach (AbstractTween tween in Go.tweensWithId(kPowerupTweenId))
			tween.pause();
	}
	
	public void Unpause()
	{
		_sprite.pause(false);
		foreach (AbstractTween tween in Go.tweensWithId(kPowerupTweenId))
			tween.play();
	}
}
