using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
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
	readonly TextWriter output;

	public Play (Action beforeFirstFrame = null)
	{
		output = TextWriter.Synchronized(log);
		Console.SetOut(output);
		Input.axes.Clear();
		Screen.lockCursor = false;
		Time.timeScale = 1;
		Engine.Load(Scene.Build);
		if (beforeFirstFrame != null) beforeFirstFrame();
		Engine.Frame(0.02f);
	}

	// The server's thread logs too; the synchronized writer locks on itself.
	public string Log { get { lock (output) return log.ToString(); } }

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
		Until(() => Regex.Matches(Log, pattern, RegexOptions.Multiline).Count >= count);
	}

	static void Until (Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < 10000) Thread.Sleep(10);
	}

	static T Field<T> (object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static TcpClient Connect ()
	{
		try
		{
			return new TcpClient("127.0.0.1", 1337);
		}
		catch (SocketException)
		{
			return null;
		}
	}

	static bool PortFree ()
	{
		TcpClient client = Connect();
		if (client != null) client.Close();
		return client == null;
	}

	/// <summary>
	/// Runs a quit while a client keeps the server thread serving, out of its blocking accept: on
	/// Mono, aborting a thread that the closing listener has just woken can crash the runtime.
	/// Then waits until the port is free for the next test, as Mono closes the listener on the
	/// server thread's time.
	/// </summary>
	public void Quit (Action quit)
	{
		int served = Regex.Matches(Log, "^Client connected", RegexOptions.Multiline).Count;
		using (TcpClient client = Connect())
		{
			if (client != null) WaitFor("^Client connected", served + 1);
			quit();
		}
		Until(PortFree);
	}

	public void Dispose ()
	{
		// The scene's server thread has to be listening, or have failed, before a quit can stop it.
		// Its state is asked, as an older thread's last lines may come late into this log.
		WebSocketServer server = Get<WebSocketServer>("/Network");
		Until(() =>
		{
			TcpListener listener = Field<TcpListener>(server, "server");
			return !Field<Thread>(server, "oThread").IsAlive || listener != null && listener.Server.IsBound;
		});
		Quit(() => { Application.Quit(); Engine.Frame(0.02f); });
	}
}
