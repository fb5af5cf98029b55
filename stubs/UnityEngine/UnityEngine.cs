// Stand-in for the Unity engine's types and services that the game's scripts call (UnityEngine):
// plain values, prefs, time, input, the platform and logging. The player stands in for an Android
// phone, so that is the platform; what a person would see of it (an opened URL, a quit) is printed.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
	}

	// Integer prefs. Without a file they live in memory; with one (Load) they are read from it and
	// written back on Save.
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> _values = new Dictionary<string, int>();
		private static string _path;

		public static int GetInt(string key)
		{
			int value;
			_values.TryGetValue(key, out value);
			return value;
		}

		public static void SetInt(string key, int value)
		{
			_values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return _values.ContainsKey(key);
		}

		public static void Save()
		{
			if (_path == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in _values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(_path, lines);
		}

		public static void Load(string path)
		{
			_path = path;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('=');
				if (parts.Length == 2)
					_values[parts[0]] = int.Parse(parts[1]);
			}
		}

		internal static void Clear()
		{
			_values.Clear();
			_path = null;
		}
	}

	public static class Time
	{
		public static float smoothDeltaTime { get { return Engine.kFrameTime; } }
	}

	public enum RuntimePlatform
	{
		Android
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void OpenURL(string url)
		{
			Console.WriteLine("[url] " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("[app] quit");
			Engine.hasQuit = true;
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Ended
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Keys and touches hold for the next frame only; the player (or a test) sets them.
	public static class Input
	{
		private static List<KeyCode> _keysUp = new List<KeyCode>();
		private static List<Touch> _touches = new List<Touch>();

		public static Touch[] touches { get { return _touches.ToArray(); } }

		public static bool GetKeyUp(KeyCode key)
		{
			return _keysUp.Contains(key);
		}

		public static void SetKeyUp(KeyCode key)
		{
			_keysUp.Add(key);
		}

		public static void AddTouch(Vector2 position, TouchPhase phase)
		{
			Touch touch = new Touch();
			touch.position = position;
			touch.phase = phase;
			_touches.Add(touch);
		}

		internal static void Clear()
		{
			_keysUp.Clear();
			_touches.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("[log] " + message);
		}
	}

	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static int Range(int min, int max)
		{
			return _random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}
}
