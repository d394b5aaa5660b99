// Stand-in for the Unity engine's player loop: scene objects, life cycle (Awake, Start, Update,
// coroutines, contacts, LateUpdate), frame time, scene loading, Instantiate and launches. Not Unity:
// a plain host API that the start (example/) and the tests drive, one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static List<(FieldInfo field, object value)> statics;
		static int? pendingScene;
		internal static bool building;
		internal static int activeScene;

		/// <summary>Builds what scene n holds; set by the host.</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Errors logged since the launch, as Unity's console would show them.</summary>
		public static readonly List<string> Errors = new List<string>();

		public static void Error(string message)
		{
			Errors.Add(message);
			Console.Error.WriteLine("Error: " + message);
		}

		/// <summary>A new run of the program: statics of the game's assemblies back to their first
		/// values, every object gone, prefs read again from their file, then scene n.</summary>
		public static void Launch(int scene, params Assembly[] game)
		{
			if (statics == null)
			{
				statics = new List<(FieldInfo, object)>();
				foreach (var t in game.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition))
				{
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, f.GetValue(null)));
				}
			}
			foreach (var (f, v) in statics) f.SetValue(null, v);
			foreach (var go in objects.ToArray()) DestroyTree(go);
			objects.Clear();
			scheduled.Clear();
			touching.Clear();
			Errors.Clear();
			Time.Reset();
			Input.EndFrame();
			Input.mousePosition = Vector3.zero;
			AudioListener.volume = 1f;
			RenderSettings.ambientLight = Color.black;
			RenderTexture.active = null;
			// The seed comes from GAME_SEED, or 1 when it is missing or not a number, so runs
			// repeat; Unity seeds Random differently on each run.
			Random.InitState(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed) ? seed : 1);
			PlayerPrefs.Load();
			Services.Reset();
			LoadNow(scene);
		}

		/// <summary>The end of the run: prefs are written, as Unity does at quit.</summary>
		public static void Quit() => PlayerPrefs.Save();

		public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed);
		internal static bool InScene(GameObject go) => !go.isPrefab && !go.destroyed;
		internal static void Register(GameObject go) => objects.Add(go);

		/// <summary>Takes an object (with its children) out of the scene: a prefab, never updated.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (var t in Tree(go.transform)) { t.gameObject.isPrefab = true; objects.Remove(t.gameObject); }
			return go;
		}

		public static void After(float realSeconds, Action action) => scheduled.Add((Time.realtimeSinceStartup + realSeconds, action));

		internal static void LoadLater(int scene) => pendingScene = scene;

		static void LoadNow(int scene)
		{
			pendingScene = null;
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray()) DestroyTree(go);
			objects.RemoveAll(g => g.destroyed);
			activeScene = scene;
			int first = objects.Count;
			building = true;
			try { SceneBuilder?.Invoke(scene); }
			finally { building = false; }
			WakeAndActivate(objects.Skip(first).ToList().Where(g => g.activeInHierarchy));
		}

		/// <summary>Awake for every component of the objects, then their activation (playOnAwake and the like).</summary>
		static void WakeAndActivate(IEnumerable<GameObject> gos)
		{
			foreach (var go in gos) foreach (var c in go.components.ToArray()) Wake(c);
			foreach (var go in gos) foreach (var c in go.components.ToArray()) c.OnActivated();
		}

		internal static void Wake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour) Send(c, "Awake");
		}

		internal static void Activated(GameObject root)
		{
			if (!InScene(root) || building) return;
			WakeAndActivate(Tree(root.transform).Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList());
		}

		internal static void Deactivated(GameObject root)
		{
			foreach (var t in Tree(root.transform))
				foreach (var m in t.gameObject.components.OfType<MonoBehaviour>()) m.StopAllCoroutines();
		}

		static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.ToArray().SelectMany(Tree));

		internal static void KeepOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.keepOnLoad = true;
		}

		internal static void Destroy(Object obj)
		{
			// Destruction happens at once here, whereas Unity's Object.Destroy waits until after
			// the current Update loop.
			if (obj is GameObject go) { go.transform.SetParent(null); DestroyTree(go); }
			else if (obj is Component c && !(c is Transform)) { c.destroyed = true; c.gameObject.components.Remove(c); }
			else if (obj != null) obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var t in Tree(go.transform))
			{
				t.gameObject.destroyed = true;
				foreach (var c in t.gameObject.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour m) m.StopAllCoroutines();
				}
			}
		}

		// ---- Instantiate: a copy of the object, its children and its components' values ----

		internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(source, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var t in Tree(copy.transform)) objects.Add(t.gameObject);
			if (!building && copy.activeInHierarchy) Activated(copy);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject from, Dictionary<Object, Object> map)
		{
			var go = new GameObject(from.name, from.transform is RectTransform, false) { tag = from.tag, layer = from.layer };
			if (!from.activeSelf) go.SetActive(false);
			var t = go.transform;
			t.localPosition = from.transform.localPosition;
			t.localRotation = from.transform.localRotation;
			t.localScale = from.transform.localScale;
			if (t is RectTransform rt) rt.anchoredPosition = ((RectTransform)from.transform).anchoredPosition;
			map[from] = go;
			map[from.transform] = t;
			foreach (var c in from.components.Where(c => !(c is Transform)))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (var child in from.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		/// <summary>Engine components keep all their state; game scripts their serialized fields, as
		/// Unity copies them (public ones that are not NonSerialized).</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			// Private script fields marked SerializeField are left out here, while Unity's
			// Instantiate copies them too.
			bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
			if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
			for (var type = from.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (engineType || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)))))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is System.Collections.IList list && v.GetType().IsGenericType)
			{
				var nl = (System.Collections.IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) nl.Add(CopyValue(e, map));
				return nl;
			}
			return v;
		}

		// ---- Messages ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}

		internal static bool Send(Component c, string message, params object[] args)
		{
			var m = FindMethod(c.GetType(), message, args.Length);
			if (m == null) return false;
			try
			{
				var result = m.Invoke(c, args);
				if (result is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Error(c.GetType().Name + "." + message + ": " + e.InnerException); }
			return true;
		}

		/// <summary>Calls the method on every script of the object, as GameObject.SendMessage does.</summary>
		public static void SendMessage(GameObject go, string message, params object[] args)
		{
			// Nothing is logged when no script has the method; Unity's SendMessage logs an error
			// by default in that case.
			foreach (var m in go.components.OfType<MonoBehaviour>().ToArray()) Send(m, message, args);
		}

		// ---- The frame ----

		/// <summary>One frame; input is what the host set before it, and during() runs where the
		/// event system would handle a UI click.</summary>
		public static void Frame(Action during = null)
		{
			if (pendingScene.HasValue) LoadNow(pendingScene.Value);
			Time.Advance();
			foreach (var s in scheduled.Where(s => s.at <= Time.realtimeSinceStartup).ToArray())
			{
				scheduled.Remove(s);
				s.action();
			}
			during?.Invoke();
			foreach (var c in Live<MonoBehaviour>().Where(c => c.enabled && !c.started))
			{
				c.started = true;
				Send(c, "Start");
			}
			foreach (var c in Live<MonoBehaviour>().Where(c => c.started)) if (Runs(c)) Send(c, "Update");
			foreach (var c in Live<MonoBehaviour>()) c.Resume(false);
			// Contacts are handled here after Update and the first coroutine pass, whereas Unity
			// runs physics and its trigger and collision messages in the fixed step before Update.
			Physics.Contacts(ref touching);
			foreach (var c in Live<Component>()) if (c.gameObject.activeInHierarchy) c.Advance();
			foreach (var c in Live<MonoBehaviour>().Where(c => c.started)) if (Runs(c)) Send(c, "LateUpdate");
			foreach (var c in Live<MonoBehaviour>()) c.Resume(true);
			Input.EndFrame();
			if (pendingScene.HasValue) LoadNow(pendingScene.Value);
		}

		static bool Runs(MonoBehaviour c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Round(seconds / FrameTime); n > 0; n--) Frame();
		}

		internal static List<T> Live<T>() where T : Component =>
			objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
	}
}
