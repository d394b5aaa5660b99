using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start's scenes in this process: a new launch for each test, with its own prefs
/// file and the output it printed.</summary>
public abstract class GameTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	readonly string dir = Directory.CreateTempSubdirectory("game").FullName;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(dir, "prefs.txt"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dir, "Data"));
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		Console.SetOut(output);
	}

	protected string DataPath => Path.Combine(dir, "Data");

	/// <summary>Saves the prefs, then starts the program at that scene.</summary>
	protected void Launch(int scene, params (string key, int value)[] prefs)
	{
		File.WriteAllLines(Path.Combine(dir, "prefs.txt"), prefs.Select(p => p.key + "=" + p.value));
		Host.Launch(scene);
	}

	/// <summary>Runs the commands; returns what they printed.</summary>
	protected string Do(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (var c in commands) Host.Command(c);
		return output.ToString().Substring(from);
	}

	/// <summary>All that the test has printed so far.</summary>
	protected string Printed => output.ToString();

	protected static GameObject Obj(string name) => Engine.SceneObjects().First(g => g.name == name && g.activeInHierarchy);
	protected static bool Active(string name) => Engine.SceneObjects().Any(g => g.name == name && g.activeInHierarchy);
	protected static T One<T>() where T : Component => Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).First(c => c != null);
	protected static string Text(string name) => Obj(name).GetComponent<Text>().text;
	protected static int Pref(string key) => PlayerPrefs.GetInt(key);
	protected static int Count(string text, string part) => text.Split(part).Length - 1;

	public void Dispose()
	{
		Console.SetOut(console);
		var errors = Engine.Errors.ToList();
		Engine.Errors.Clear();
		Directory.Delete(dir, true);
		Assert.Empty(errors);
	}
}
