// Replacements for the add-ons of the Futile world that the game calls: FAnimatedSprite and
// FAnimation (frame elements named base name + animation name + frame number, shown in turn by the
// engine's frame time), WTPolygonSprite and WTPolygonData (a filled polygon node), and FSoundManager,
// which is the device's speaker: a plain stand-in that prints what it plays.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FAnimation
{
	public string name;
	public int[] frames;
	public float delay;
	public bool loop;

	// delay: milliseconds a frame is shown.
	public FAnimation(string name, int[] frames, int delay, bool loop)
	{
		this.name = name;
		this.frames = frames;
		this.delay = delay / 1000.0f;
		this.loop = loop;
	}
}

public class FAnimatedSprite : FSprite
{
	private string _baseName;
	private List<FAnimation> _animations = new List<FAnimation>();
	private FAnimation _animation;
	private int _frame;
	private float _time;
	private bool _paused;

	public FAnimatedSprite(string baseName, string firstElementName) : base(firstElementName)
	{
		_baseName = baseName;
		ListenForUpdate(HandleUpdate);
	}

	public void addAnimation(FAnimation animation)
	{
		_animations.Add(animation);
	}

	// Shows the animation's first frame; the animation already playing starts again only if forced.
	public void play(string name, bool forced, bool paused)
	{
		if (_animation != null && _animation.name == name && !forced)
			return;
		_animation = _animations.Find(animation => animation.name == name);
		_frame = 0;
		_time = 0;
		_paused = paused;
		SetElementByName(_baseName + _animation.name + _animation.frames[_frame]);
	}

	public void pause(bool paused)
	{
		_paused = paused;
	}

	private void HandleUpdate()
	{
		if (_animation == null || _paused)
			return;
		_time += Time.smoothDeltaTime;
		while (_time >= _animation.delay)
		{
			_time -= _animation.delay;
			if (_frame < _animation.frames.Length - 1)
				_frame++;
			else if (_animation.loop)
				_frame = 0;
		}
		SetElementByName(_baseName + _animation.name + _animation.frames[_frame]);
	}
}

public class WTPolygonData
{
	public Vector2[] vertices;

	public WTPolygonData(Vector2[] vertices)
	{
		this.vertices = vertices;
	}
}

public class WTPolygonSprite : FNode
{
	public Color color = new Color(1, 1, 1, 1);
	public WTPolygonData data;

	public WTPolygonSprite(WTPolygonData data)
	{
		this.data = data;
	}

	public void UpdateWithData(WTPolygonData data)
	{
		this.data = data;
	}
}

public static class FSoundManager
{
	public static void PlayMusic(string name, float volume)
	{
		Console.WriteLine("[music] " + name);
	}

	public static void StopMusic()
	{
		Console.WriteLine("[music] stopped");
	}

	public static void PlaySound(string name)
	{
		Console.WriteLine("[sound] " + name);
	}
}
