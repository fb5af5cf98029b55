// Replacement for the GoKit tween library: a small working version written from the game's calls.
// A tween moves float properties (or fields) of its target from the values they have when it starts
// to the configured ones, over its duration, by the engine's frame time; a chain plays tweens one
// after the other, repeated and ping-ponged as set. Go keeps the running tweens and advances them
// each frame through a component of its own.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum LoopType
{
	RestartFromBeginning,
	PingPong
}

public abstract class AbstractTween
{
	public int id;
	public float duration;
	internal Action<AbstractTween> _onComplete;

	public bool isPaused { get; private set; }

	public void play()
	{
		isPaused = false;
		Go.Add(this);
	}

	public void pause()
	{
		isPaused = true;
	}

	public void destroy()
	{
		Go.Remove(this);
	}

	// Moves the tween on by dt; true once it has completed.
	internal abstract bool Advance(float dt);
}

public class TweenConfig
{
	internal List<string> _names = new List<string>();
	internal List<float> _values = new List<float>();
	internal List<bool> _relatives = new List<bool>();
	internal int _id;
	internal Action<AbstractTween> _onComplete;

	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		_names.Add(propertyName);
		_values.Add(endValue);
		_relatives.Add(isRelative);
		return this;
	}

	public TweenConfig setId(int id)
	{
		_id = id;
		return this;
	}

	public TweenConfig onComplete(Action<AbstractTween> onComplete)
	{
		_onComplete = onComplete;
		return this;
	}
}

public class Tween : AbstractTween
{
	private TweenConfig _config;
	private float[] _startValues;
	private float _elapsed;

	public object target { get; private set; }

	public Tween(object target, float duration, TweenConfig config, Action<AbstractTween> onComplete = null)
	{
		this.target = target;
		this.duration = duration;
		_config = config;
		id = config._id;
		_onComplete = config._onComplete + onComplete;
	}

	internal override bool Advance(float dt)
	{
		_elapsed += dt;
		Seek(Math.Min(_elapsed, duration));
		return _elapsed >= duration;
	}

	// Sets the properties to their values at the given time; the first call takes the start values.
	internal void Seek(float time)
	{
		Type type = target.GetType();
		if (_startValues == null)
		{
			_startValues = new float[_config._names.Count];
			for (int i = 0; i < _startValues.Length; i++)
			{
				PropertyInfo property = type.GetProperty(_config._names[i]);
				_startValues[i] = (float)(property != null ? property.GetValue(target) : type.GetField(_config._names[i]).GetValue(target));
			}
		}
		float progress = duration > 0 ? time / duration : 1.0f;
		for (int i = 0; i < _startValues.Length; i++)
		{
			float endValue = _config._relatives[i] ? _startValues[i] + _config._values[i] : _config._values[i];
			object value = _startValues[i] + (endValue - _startValues[i]) * progress;
			PropertyInfo property = type.GetProperty(_config._names[i]);
			if (property != null)
				property.SetValue(target, value);
			else
				type.GetField(_config._names[i]).SetValue(target, value);
		}
	}
}

public class TweenChain : AbstractTween
{
	private List<Tween> _tweens = new List<Tween>();
	private int _iterations = 1;
	private LoopType _loopType;
	private int _completedIterations;
	private float _time;

	public TweenChain append(Tween tween)
	{
		_tweens.Add(tween);
		duration += tween.duration;
		return this;
	}

	// iterations: how many times the chain plays, -1 for ever; PingPong plays every other one backwards.
	public void setIterations(int iterations, LoopType loopType)
	{
		_iterations = iterations;
		_loopType = loopType;
	}

	public void setOnCompleteHandler(Action<AbstractTween> onComplete)
	{
		_onComplete = onComplete;
	}

	internal override bool Advance(float dt)
	{
		bool completed = false;
		_time += dt;
		while (_time >= duration)
		{
			_completedIterations++;
			if (_iterations >= 0 && _completedIterations >= _iterations)
			{
				_time = duration;
				completed = true;
				break;
			}
			_time -= duration;
		}

		int iteration = completed ? _completedIterations - 1 : _completedIterations;
		float position = _loopType == LoopType.PingPong && iteration % 2 == 1 ? duration - _time : _time;
		// Every tween that has begun by this position is set, in order, so the one at the position
		// has the last word.
		float start = 0;
		foreach (Tween tween in _tweens)
		{
			if (start > position)
				break;
			tween.Seek(Math.Min(position - start, tween.duration));
			start += tween.duration;
		}
		return completed;
	}
}

public static class Go
{
	private static List<AbstractTween> _tweens = new List<AbstractTween>();
	private static GoUpdater _updater;

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		tween.play();
		return tween;
	}

	public static List<AbstractTween> tweensWithId(int id)
	{
		return _tweens.FindAll(tween => tween.id == id);
	}

	internal static void Add(AbstractTween tween)
	{
		if (_updater == null)
			_updater = new GameObject("GoKit").AddComponent<GoUpdater>();
		if (!_tweens.Contains(tween))
			_tweens.Add(tween);
	}

	internal static void Remove(AbstractTween tween)
	{
		_tweens.Remove(tween);
	}

	internal static void Update(float dt)
	{
		foreach (AbstractTween tween in _tweens.ToArray())
		{
			if (tween.isPaused || !_tweens.Contains(tween) || !tween.Advance(dt))
				continue;
			_tweens.Remove(tween);
			if (tween._onComplete != null)
				tween._onComplete(tween);
		}
	}

	internal static void Clear()
	{
		_tweens.Clear();
		_updater = null;
	}
}

internal class GoUpdater : MonoBehaviour
{
	private void Update()
	{
		Go.Update(Time.smoothDeltaTime);
	}

	private void OnDestroy()
	{
		Go.Clear();
	}
}
