// Stand-in for the Unity engine's player: not the engine, only what the game's scripts need of it.
// GameObjects hold MonoBehaviours, whose messages (Awake, OnEnable, Start, Update, OnGUI,
// OnApplicationPause, OnDisable, OnDestroy) are private methods found by name, as Unity does.
// Engine runs the frames; the player program and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour
	{
		internal bool _started;
	}

	public class GameObject
	{
		public string name;

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			Engine.Add(component);
			return component;
		}
	}

	public static class Engine
	{
		public static float kFrameTime = 1.0f / 60.0f;

		private static List<MonoBehaviour> _components = new List<MonoBehaviour>();

		// Raised by Reset, so that stand-ins holding a device's state (billing, sign-in) start afresh.
		public static event Action reset;

		public static bool hasQuit { get; internal set; }

		internal static void Add(MonoBehaviour component)
		{
			_components.Add(component);
			Send(component, "Awake");
			Send(component, "OnEnable");
		}

		// Destroys every component, then forgets the prefs, the input and what the stand-ins hold.
		public static void Reset()
		{
			foreach (MonoBehaviour component in _components.ToArray())
			{
				Send(component, "OnDisable");
				Send(component, "OnDestroy");
			}
			_components.Clear();
			PlayerPrefs.Clear();
			Input.Clear();
			hasQuit = false;
			if (reset != null)
				reset();
		}

		// One frame: Start for the components that have not started, then Update and OnGUI of each.
		public static void RunFrame()
		{
			MonoBehaviour[] components = _components.ToArray();
			foreach (MonoBehaviour component in components)
			{
				if (!component._started)
				{
					component._started = true;
					Send(component, "Start");
				}
			}
			foreach (MonoBehaviour component in components)
				Send(component, "Update");
			foreach (MonoBehaviour component in components)
				Send(component, "OnGUI");
			Input.Clear();
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour component in _components.ToArray())
				Send(component, "OnApplicationPause", paused);
		}

		private static void Send(MonoBehaviour component, string message, params object[] args)
		{
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}
