using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: loads the example's scene, runs one frame, then turns typed lines into the player's
/// input (see the README). End of input quits like "quit".
/// </summary>
static class Program
{
	const float FrameTime = 0.02f;

	static void Main ()
	{
		Engine.Load(Scene.Build);
		bool running = Engine.Frame(FrameTime);
		string line;
		while (running && (line = Console.ReadLine()) != null)
		{
			try
			{
				running = Command(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine("Error: " + e.Message);
			}
		}
		if (running) Command("quit");
		// The process ends with the program, as a player's does, its threads with it.
		Environment.Exit(0);
	}

	// False once the program has quit.
	static bool Command (string line)
	{
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 0 ? line.Substring(words[0].Length).Trim() : "";
		switch (words.Length > 0 ? words[0] : "")
		{
		case "":
			return true;
		case "step":
			for (int i = rest == "" ? 1 : int.Parse(rest); i > 0; i--) if (!Engine.Frame(FrameTime)) return false;
			return true;
		case "axis":
			Input.axes[string.Join(" ", words, 1, words.Length - 2)] = Number(words[words.Length - 1]);
			return true;
		case "down":
			Input.Press(rest);
			return true;
		case "up":
			Input.Release(rest);
			return true;
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			return true;
		case "click":
			GUI.clicked = rest;
			return true;
		case "slide":
			GUI.slid = Number(rest);
			return true;
		case "move":
			GameObject g = GameObject.Find(words[1]);
			if (!g) throw new ArgumentException("no active object " + words[1]);
			g.transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
			return true;
		case "show":
			Show();
			return true;
		case "quit":
			Application.Quit();
			return Engine.Frame(FrameTime);
		default:
			throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static float Number (string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// The active objects (path, position, euler angles, enabled behaviours), then the screen.
	static void Show ()
	{
		foreach (GameObject g in Engine.objects)
		{
			if (!g.activeInHierarchy) continue;
			string line = Path(g.transform) + " " + g.transform.position + " " + g.transform.eulerAngles;
			foreach (Behaviour b in g.GetComponents(typeof(Behaviour))) if (b.enabled) line += " " + b.GetType().Name;
			Console.WriteLine(line);
		}
		foreach (string control in Engine.screen) Console.WriteLine(control);
		foreach (GameObject g in Engine.objects)
		{
			GUIText text = (GUIText)g.GetComponent(typeof(GUIText));
			if (text && g.activeInHierarchy) Console.WriteLine("text: " + text.text.Replace("\n", "\\n"));
		}
	}

	static string Path (Transform t)
	{
		return (t.parent ? Path(t.parent) : "") + "/" + t.name;
	}
}
