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
		Environment.SetEnvironmentVariable("GAME_SEED", null);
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
	protected static GameObject[] Tagged(string tag) => Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	protected static bool Active(string name) => Engine.SceneObjects().Any(g => g.name == name && g.activeInHierarchy);
	protected static T One<T>() where T : Component => Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).First(c => c != null);
	protected static string Text(string name) => Obj(name).GetComponent<Text>().text;
	protected static int Pref(string key) => PlayerPrefs.GetInt(key);
	protected static int Count(string text, string part) => text.Split(part).Length - 1;

	protected static GameObject Player => GameObject.FindWithTag("Player");

	/// <summary>Runs frames until the condition holds (at most the given seconds).</summary>
	protected static void WaitUntil(Func<bool> done, float seconds = 30f)
	{
		for (int n = (int)Math.Round(seconds * 60); n > 0 && !done(); n--) Engine.Frame();
		Assert.True(done(), "waited in vain");
	}

	/// <summary>From the menu into a run, driving: the first tap starts the car.</summary>
	protected void StartRun(params (string key, int value)[] prefs)
	{
		Launch(0, prefs);
		Do("wait 0.5", "click PlayButtonPressed", "wait 1", "tap");
	}

	GameObject driven;
	/// <summary>How far from the middle the steering helper lets the car head before it taps.</summary>
	protected float reach = 4f;
	float lastX;
	bool turning;

	/// <summary>Plays for the given seconds, tapping once each time the car heads off the road.</summary>
	protected void Drive(float seconds, Func<bool> until = null)
	{
		var car = Player;
		if (car == null) return;
		if (car != driven) (driven, lastX, turning) = (car, car.transform.position.x, false);
		for (int n = (int)Math.Round(seconds * 60); n > 0 && car.tag == "Player" && until?.Invoke() != true; n--)
		{
			float x = car.transform.position.x, ahead = x + (x - lastX) * 30;
			bool outward = (x - lastX) * x > 0, far = Math.Abs(ahead) > reach;
			lastX = x;
			if (outward && !turning && far) { Do("tap"); n--; }
			else Engine.Frame();
			turning = outward && (turning || far);
		}
	}

	/// <summary>Lets the car leave the road, then waits for the end panel.</summary>
	protected void EndRun()
	{
		var car = Player;
		WaitUntil(() => car.tag == "Crash");
		Do("wait 1");
	}

	/// <summary>Runs from the menu, each started with Play and ended off the road.</summary>
	protected void Runs(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Do("click PlayButtonPressed");
			WaitUntil(() => Player != null, 5);
			Do("wait 0.5", "tap");
			EndRun();
		}
	}

	public void Dispose()
	{
		Console.SetOut(console);
		var errors = Engine.Errors.ToList();
		Engine.Errors.Clear();
		Directory.Delete(dir, true);
		Assert.Empty(errors);
	}
}
