using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The scene, the input, ControlScript's statics and port 1337 are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene as the program does and runs its first frame; Dispose quits it, so
/// that the WebSocket server's thread ends. What the game logs is kept in Log.
/// </summary>
public class Play : IDisposable
{
	readonly StringWriter log = new StringWriter();
	// How many WebSocket servers have been started; each says whether it listens or failed.
	public int servers = 1;

	public Play (Action beforeFirstFrame = null)
	{
		Console.SetOut(TextWriter.Synchronized(log));
		Input.axes.Clear();
		Screen.lockCursor = false;
		Time.timeScale = 1;
		Engine.Load(Scene.Build);
		if (beforeFirstFrame != null) beforeFirstFrame();
		Engine.Frame(0.02f);
	}

	public string Log { get { return log.ToString(); } }

	public bool Step (int frames = 1)
	{
		bool running = true;
		for (int i = 0; i < frames && running; i++) running = Engine.Frame(0.02f);
		return running;
	}

	public static T Get<T> (string path) where T : Component
	{
		return (T)GameObject.Find(path).GetComponent(typeof(T));
	}

	public void WaitFor (string pattern, int count = 1)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (Regex.Matches(Log, pattern).Count < count && watch.ElapsedMilliseconds < 10000) Thread.Sleep(10);
	}

	public void Dispose ()
	{
		WaitFor("Start server|Exception:", servers);
		Application.Quit();
		Engine.Frame(0.02f);
	}
}
