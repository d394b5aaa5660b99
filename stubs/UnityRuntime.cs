// Stand-in for the Unity engine's runtime services (UnityEngine: Time, Input, Screen, Application,
// PlayerPrefs, Debug, RenderSettings, SystemLanguage; UnityEngine.SceneManagement.SceneManager).
// Plain state that the host (example/) and the tests set; PlayerPrefs live in a key=value text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			deltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Engine.FrameTime;
		}
	}

	/// <summary>What the host pressed for this frame; down and up last one frame.</summary>
	public static class Input
	{
		static bool held, down, up;
		static readonly HashSet<string> keys = new HashSet<string>();
		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetKeyDown(string name) => keys.Contains(name);

		public static void Press(Vector3 position) { mousePosition = position; down = held = true; }
		public static void Release() { up = true; held = false; }
		public static void PressKey(string name) => keys.Add(name);

		internal static void EndFrame()
		{
			down = up = false;
			keys.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public enum SystemLanguage { Arabic, Chinese, Czech, Dutch, English, French, German, Greek, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Ukrainian, Unknown }

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The current culture's language.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				var english = CultureInfo.CurrentCulture.EnglishName.Split(' ')[0];
				return Enum.TryParse(english, out SystemLanguage l) ? l : CultureInfo.CurrentCulture.Name == "" ? SystemLanguage.English : SystemLanguage.Unknown;
			}
		}

		/// <summary>GAME_DATA_PATH, else the folder Data in the working folder.</summary>
		public static string dataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "Data");

		/// <summary>No browser here: prints the address.</summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	/// <summary>Int prefs in a text file, one key=value a line: GAME_PREFS, else prefs.txt in the
	/// working folder. Written by Save and at quit.</summary>
	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, int> values = new SortedDictionary<string, int>(StringComparer.Ordinal);
		public static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs.txt";

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void Save() => File.WriteAllLines(FilePath, Lines());
		public static IEnumerable<string> Lines() => values.Select(p => p.Key + "=" + p.Value);

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				int eq = line.IndexOf('=');
				if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq).Trim()] = v;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
		/// <summary>Done at the end of the frame: the scene's objects go, but those kept on load.</summary>
		public static void LoadScene(int sceneBuildIndex) => Engine.LoadLater(sceneBuildIndex);
	}
}
