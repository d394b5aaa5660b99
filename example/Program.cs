// The start: does Unity's part for the game's scripts. It builds the scene (Scenes.cs), runs the frame
// loop and takes typed commands from standard input, one a line, until the input ends.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>A new run of the program, opening scene n.</summary>
	public static void Launch(int scene)
	{
		// Set before Engine.Launch, because Launch ends by building the opening scene through this
		// builder.
		Engine.SceneBuilder = Scenes.Build;
		// Makes sure a screenshots folder exists under the data path; CreateDirectory does nothing
		// if it is already there.
		Directory.CreateDirectory(Path.Combine(Application.dataPath, "screenshots"));
		// The assembly that holds ButtonManager is passed as the game, so its static fields are
		// put back to their first values on each launch.
		Engine.Launch(scene, typeof(ButtonManager).Assembly);
	}

	/// <summary>
	/// The middle of the screen in pixels, where taps and swipes start; an 800 by 600 screen gives
	/// (400, 300, 0).
	/// </summary>
	static Vector3 Centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

	/// <summary>Runs one command, then prints the active scene and its texts.</summary>
	public static void Command(string line)
	{
		// Splits into at most two parts, the command word and the rest of the line. A blank line
		// gives no words, so FirstOrDefault yields null and the command returns without printing
		// anything.
		var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words.FirstOrDefault())
		{
			case null: return;
			case "wait":
				// Runs whole frames for that many seconds. An empty or non-numeric argument makes
				// float.Parse throw.
				Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "tap":
				// A press and a release, each held for one frame, so scripts see the button go
				// down and then come up in separate frames.
				Input.Press(Centre);
				Engine.Frame();
				Input.Release();
				Engine.Frame();
				break;
			case "swipe":
				float dx = float.Parse(arg, CultureInfo.InvariantCulture);
				Input.Press(Centre);
				Engine.Frame();
				// Moves the pointer to the full offset in five even steps, one frame each; "swipe
				// 100" puts it at 20, 40, 60, 80 and 100 pixels right of centre, and a negative
				// value goes left.
				for (int i = 1; i <= 5; i++)
				{
					Input.mousePosition = Centre + Vector3.right * (dx * i / 5f);
					Engine.Frame();
				}
				Input.Release();
				Engine.Frame();
				break;
			case "key":
				Input.PressKey(arg);
				Engine.Frame();
				break;
			case "click":
				Click(arg);
				break;
			case "screen":
				foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy)) Console.WriteLine(Describe(go));
				break;
			case "prefs":
				foreach (var p in PlayerPrefs.Lines()) Console.WriteLine(p);
				break;
			default:
				// Returns here so that an unknown command prints no scene line.
				Console.WriteLine("unknown command: " + words[0]);
				return;
		}
		// Only enabled Text components on objects active in the hierarchy are listed, in scene
		// order.
		var texts = Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Text>()).Where(t => t != null && t.enabled);
		Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex + ": " + string.Join(" | ", texts.Select(t => t.text)));
	}

	/// <summary>A UI button: calls the public method of the scene's script that has it, in a frame.</summary>
	static void Click(string method)
	{
		// Takes the first script, on any active object, that has a public parameterless instance
		// method with that name.
		var target = Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>())
			.FirstOrDefault(m => m.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes) != null);
		if (target == null)
		{
			Console.WriteLine("no button calls " + method);
			return;
		}
		// Calls the method in the frame's during slot, after scheduled actions and before Start
		// and Update, where a UI click would be handled.
		Engine.Frame(() => target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null));
	}

	static string Describe(GameObject go)
	{
		var parts = new System.Collections.Generic.List<string> { go.name, "[" + go.tag + "]", go.transform.position.ToString() };
		var text = go.GetComponent<Text>();
		if (text != null) parts.Add("text \"" + text.text + "\" " + text.color);
		var image = go.GetComponent<Image>();
		if (image != null) parts.Add("image " + image.sprite + " " + image.color);
		var light = go.GetComponent<Light>();
		if (light != null) parts.Add("light " + light.color + " x" + light.intensity.ToString("F2", CultureInfo.InvariantCulture));
		foreach (var a in go.GetComponents<AudioSource>().Where(a => a.isPlaying))
			parts.Add("playing " + a.clip.name + (a.mute || AudioListener.volume == 0f ? " (silent)" : ""));
		var ps = go.GetComponent<ParticleSystem>();
		if (ps != null) parts.Add("particles " + ps);
		return string.Join(" ", parts);
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// The first argument, if given, is the scene number, and int.Parse throws if it is not a
		// number; with no argument the menu opens.
		Host.Launch(args.Length > 0 ? int.Parse(args[0]) : Scenes.Menu);
		string line;
		while ((line = Console.ReadLine()) != null) Host.Command(line);
		// Reached when standard input ends; Quit writes the prefs.
		Engine.Quit();
	}
}
