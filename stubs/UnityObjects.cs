// Stand-in for the Unity engine's object model (UnityEngine: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, coroutines). A plain stand-in written from what src/ calls;
// the life cycle itself is run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }

		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Instantiate(original, position, rotation);
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
	}

	public sealed class GameObject : Object
	{
		bool active = true;
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab, keepOnLoad;
		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) : this(name, types.Contains(typeof(RectTransform)), true)
		{
			foreach (var t in types)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal GameObject(string name, bool rect, bool register)
		{
			this.name = name;
			transform = rect ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (register) Engine.Register(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Engine.Activated(this);
			else if (was && !activeInHierarchy) Engine.Deactivated(this);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found)
		{
			found.AddRange(go.components.OfType<T>());
			foreach (var child in go.transform.children)
				if (child.gameObject.activeSelf) Collect(child.gameObject, found);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!isPrefab && Engine.InScene(this) && !Engine.building && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		/// <summary>Called by the engine when the object becomes active (playOnAwake, playAutomatically).</summary>
		internal virtual void OnActivated() { }
		/// <summary>Called by the engine each frame while the object is active.</summary>
		internal virtual void Advance() { }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		/// <summary>
		/// Setting enabled only flips the flag, and no OnEnable or OnDisable is called as it would
		/// be in Unity.
		/// </summary>
		public bool enabled { get => isEnabled; set => isEnabled = value; }
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { internal IEnumerator routine; }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Running> routines = new List<Running>();

		internal sealed class Running
		{
			public IEnumerator routine;
			public int frame;
			public float until;
			public bool endOfFrame, done;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Engine.Error("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var r = new Running { routine = routine };
			routines.Add(r);
			Step(r);
			return new Coroutine { routine = routine };
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.FindMethod(GetType(), methodName, 0);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		/// <summary>Stops the run of that very enumerator; a new one stops nothing.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var r in routines)
				if (ReferenceEquals(r.routine, routine)) r.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var r in routines) r.done = true;
		}

		internal void Step(Running r)
		{
			bool more;
			try { more = r.routine.MoveNext(); }
			catch (Exception e) { Engine.Error(e.ToString()); more = false; }
			if (!more) { r.done = true; return; }
			r.frame = Time.frameCount;
			// Only WaitForEndOfFrame and WaitForSeconds are told apart. Yielding a Coroutine or
			// another IEnumerator resumes on the next frame, while Unity waits for that nested
			// routine to finish.
			r.endOfFrame = r.routine.Current is WaitForEndOfFrame;
			r.until = r.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}

		internal void Resume(bool endOfFramePhase)
		{
			foreach (var r in routines.ToArray())
			{
				if (r.done || r.endOfFrame != endOfFramePhase) continue;
				if (!endOfFramePhase && (r.frame >= Time.frameCount || Time.time < r.until)) continue;
				if (!gameObject.activeInHierarchy || destroyed) return;
				Step(r);
			}
			routines.RemoveAll(r => r.done);
		}
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentT; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		/// <summary>
		/// Multiplies the scales axis by axis and ignores rotation, so the result differs from
		/// Unity's when a rotated parent has non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
			set
			{
				if (parentT == null) { localPosition = value; return; }
				var s = parentT.lossyScale;
				var p = Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			var pos = position;
			var rot = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			// Only world position and rotation are kept. Unity with worldPositionStays also
			// changes localScale to keep the world scale, while here localScale is left unchanged.
			if (worldPositionStays) { position = pos; rotation = rot; }
		}

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) =>
			position += relativeTo == Space.World ? translation : rotation * translation;
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
	}
}
