// Stand-in for Unity's frame loop and its static services (UnityEngine, Unity 4 API shape): only
// the members that the scripts call, plus what the host (the example and the tests) needs to load
// a scene, run frames and give the player's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The host's part of the engine: the scene's objects and the frame loop.
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		// The GUI controls drawn in the last frame, one line each.
		public static readonly List<string> screen = new List<string>();
		internal static bool loadLevel, quit;
		static Action buildScene;
		static int frame;
		static List<Routine> routines = new List<Routine>();
		static HashSet<Tuple<Collider, Collider>> overlapping = new HashSet<Tuple<Collider, Collider>>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float until;
			public int frame;
		}

		public static void Load (Action build)
		{
			foreach (GameObject g in objects.FindAll(o => !o.transform.parent)) Object.Destroy(g);
			routines.Clear();
			overlapping.Clear();
			loadLevel = quit = false;
			buildScene = build;
			build();
		}

		// Runs one frame; false once the program has quit.
		public static bool Frame (float deltaTime)
		{
			frame++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			screen.Clear();
			foreach (MonoBehaviour b in Live(false)) if (!b.started) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in Live(false)) Send(b, "FixedUpdate");
			Triggers();
			foreach (MonoBehaviour b in Live(false)) Send(b, "Update");
			foreach (Routine r in routines.ToArray())
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (r.frame < frame && Time.time >= r.until && !Step(r)) routines.Remove(r);
			}
			foreach (MonoBehaviour b in Live(false)) Send(b, "OnGUI");
			Input.EndFrame();
			GUI.clicked = null;
			GUI.slid = null;
			if (quit) foreach (MonoBehaviour b in Live(true)) Send(b, "OnApplicationQuit");
			else if (loadLevel) Load(buildScene);
			return !quit;
		}

		// Calls a message by name, private ones too; one that returns IEnumerator runs as a
		// coroutine. What it throws is logged and the loop goes on.
		public static void Send (Component c, string message, params object[] args)
		{
			if (!c) return;
			MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || m.GetParameters().Length != args.Length) return;
			try
			{
				IEnumerator routine = m.Invoke(c, args) as IEnumerator;
				if (routine != null) StartCoroutine((MonoBehaviour)c, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}

		// Runs to the first yield at once; null waits a frame, WaitForSeconds waits on Time.time.
		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Step(r)) routines.Add(r);
		}

		static bool Step (Routine r)
		{
			try
			{
				if (!r.body.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				return false;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.until = wait == null ? 0 : Time.time + wait.seconds;
			r.frame = frame;
			return true;
		}

		static IEnumerable<MonoBehaviour> Live (bool all)
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b && (all || b.enabled && g.activeInHierarchy)) yield return b;
				}
		}

		internal static List<Collider> Colliders ()
		{
			List<Collider> found = new List<Collider>();
			foreach (GameObject g in objects) if (g.activeInHierarchy) foreach (Component c in g.components) if (c is Collider) found.Add((Collider)c);
			return found;
		}

		// OnTriggerEnter when two colliders, one a trigger, begin to overlap, OnTriggerStay each
		// frame they still do; both objects are told.
		static void Triggers ()
		{
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			List<Collider> colliders = Colliders();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					string message = overlapping.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
					now.Add(pair);
					foreach (Component c in a.gameObject.GetComponents(typeof(MonoBehaviour))) Send(c, message, b);
					foreach (Component c in b.gameObject.GetComponents(typeof(MonoBehaviour))) Send(c, message, a);
				}
			overlapping = now;
		}
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static float GetAxis (string axisName) { float value; axes.TryGetValue(axisName, out value); return value; }
		public static bool GetButton (string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown (string buttonName) { return down.Contains(buttonName); }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains(key); }

		// The host's side: a button held from now on (down in the next frame), let go, a key down
		// for the next frame.
		public static void Press (string buttonName) { held.Add(buttonName); down.Add(buttonName); }
		public static void Release (string buttonName) { held.Remove(buttonName); }
		public static void PressKey (KeyCode key) { keys.Add(key); }
		internal static void EndFrame () { down.Clear(); keys.Clear(); }
	}

	public static class GUI
	{
		// The host's side: the button text the user clicked and the value slid to, for the next frame.
		public static string clicked;
		public static float? slid;

		public static void Label (Rect position, string text) { Engine.screen.Add("label: " + text); }
		public static bool Button (Rect position, string text) { Engine.screen.Add("button: " + text); return text == clicked; }
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue)
		{
			if (slid.HasValue) value = Mathf.Clamp(slid.Value, leftValue, rightValue);
			Engine.screen.Add("slider: " + value);
			return value;
		}
	}

	public static class Screen
	{
		public static int width = 640, height = 480;
		public static bool lockCursor;
	}

	public static class Time
	{
		// unscaledDeltaTime is the frame's own time; deltaTime, and time with it, advance by that
		// times timeScale.
		public static float deltaTime, unscaledDeltaTime, time, timeScale = 1, fixedDeltaTime = 0.02f;
	}

	public static class Application
	{
		public static int targetFrameRate = -1, loadedLevel;

		// Both take effect at the end of the frame: the scene is built again, or the loop ends
		// after OnApplicationQuit.
		public static void LoadLevel (int index) { Engine.loadLevel = true; }
		public static void Quit () { Engine.quit = true; }
	}

	public static class QualitySettings
	{
		static int level;

		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = index; }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine(message); }
	}
}
