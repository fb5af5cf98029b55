// The start: does the Unity player's and the phone's part, and no more. It makes the scene's one
// GameObject with a Futile and a Main component, runs the engine's frames, and touches, presses
// keys and reads the screen as a person would. The player program and the tests use it alike.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Device
{
	public static void Start(string prefsPath)
	{
		Engine.Reset();
		if (prefsPath != null)
			PlayerPrefs.Load(prefsPath);
		GameObject scene = new GameObject("Scene");
		scene.AddComponent<Futile>();
		scene.AddComponent<Main>();
		Engine.RunFrame();
	}

	// Touches the centre of the topmost drawn, enabled button whose element is name or which holds a
	// label reading name; false when there is none.
	public static bool Press(string name)
	{
		List<FNode> nodes = Futile.stage.DrawnNodes();
		FButton button = nodes.OfType<FButton>().LastOrDefault(candidate => candidate.isEnabled && (candidate.sprite.elementName == name || Labels(nodes, candidate).Contains(name)));
		if (button == null)
			return false;
		Rect hitRect = button.hitRect;
		Vector2 centre = button.LocalToStage(new Vector2(hitRect.x + hitRect.width / 2, hitRect.y + hitRect.height / 2));
		Tap(centre.x, centre.y);
		return true;
	}

	// A touch at a point of the stage (origin bottom left): down for a frame, then up.
	public static void Tap(float x, float y)
	{
		Input.AddTouch(new Vector2(x, y), TouchPhase.Began);
		Engine.RunFrame();
		Input.AddTouch(new Vector2(x, y), TouchPhase.Ended);
		Engine.RunFrame();
	}

	public static void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Engine.kFrameTime); i++)
			Engine.RunFrame();
	}

	// The Android back key.
	public static void Back()
	{
		Input.SetKeyUp(KeyCode.Escape);
		Engine.RunFrame();
	}

	// The app goes to the background.
	public static void Suspend()
	{
		Engine.ApplicationPause(true);
	}

	// The current page's class, then each drawn button (its element and labels) and label, in
	// drawing order.
	public static string Screen()
	{
		List<FNode> nodes = Futile.stage.DrawnNodes();
		StringBuilder screen = new StringBuilder(Main.instance.CurrentPage.GetType().Name + "\n");
		foreach (FNode node in nodes)
		{
			if (node is FButton)
				screen.AppendLine("button " + ((FButton)node).sprite.elementName + string.Concat(Labels(nodes, (FButton)node).Select(text => " \"" + text + "\"")));
			else if (node is FLabel && !(node.container is FButton))
				screen.AppendLine("label \"" + ((FLabel)node).text.Replace("\n", " ") + "\"");
		}
		return screen.ToString();
	}

	private static List<string> Labels(List<FNode> nodes, FButton button)
	{
		return nodes.OfType<FLabel>().Where(label => label.container == button).Select(label => label.text).ToList();
	}
}
