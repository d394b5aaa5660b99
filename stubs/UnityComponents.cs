// Stand-in for the Unity engine's built-in components and assets (UnityEngine: Camera, AudioSource,
// AudioClip, AudioListener, ParticleSystem, Animation, AnimationClip, Light, Renderer, Material, Sprite,
// TextAsset, RectTransformUtility). State only: nothing is drawn or heard; a renderer's visibility is a
// box around the main camera, a clip's events call their methods when their time comes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);
		public RenderTexture targetTexture;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main => Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		/// <summary>A blank renderer: what it draws is the background colour.</summary>
		public void Render()
		{
			if (targetTexture != null) targetTexture.color = backgroundColor;
		}

		float UnitsPerPixel => orthographicSize * 2f / Screen.height;

		/// <summary>
		/// Always maps as an orthographic view with a height of 2 × orthographicSize, and p.z is a
		/// distance along forward. Unity does this only for an orthographic camera and uses the
		/// perspective frustum otherwise.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position
			+ transform.right * ((p.x - Screen.width * 0.5f) * UnitsPerPixel)
			+ transform.up * ((p.y - Screen.height * 0.5f) * UnitsPerPixel)
			+ transform.forward * p.z;

		/// <summary>
		/// This is internal and returns a Vector2, so the depth that Unity's
		/// Camera.WorldToScreenPoint gives in z is dropped. It uses the same orthographic mapping
		/// in reverse.
		/// </summary>
		internal Vector2 WorldToScreenPoint(Vector3 w)
		{
			var d = w - transform.position;
			return new Vector2(Vector3.Dot(d, transform.right) / UnitsPerPixel + Screen.width * 0.5f,
				Vector3.Dot(d, transform.up) / UnitsPerPixel + Screen.height * 0.5f);
		}

		/// <summary>Stands in for the view frustum: a box around the camera, mostly ahead of it.</summary>
		internal bool Sees(Vector3 p) => System.Math.Abs(p.x - transform.position.x) < 16f
			&& p.z - transform.position.z > -12f && p.z - transform.position.z < 40f;
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam.WorldToScreenPoint(worldPoint);
	}

	public class AudioClip : Object
	{
		public float length;
		/// <summary>
		/// Unity's AudioClip has no public constructor; clips come from assets or AudioClip.Create.
		/// Here the name and length are set directly.
		/// </summary>
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	/// <summary>State only: playing from Play until Stop or the clip's end (real time).</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1f, pitch = 1f;
		public AudioClip clip;
		/// <summary>
		/// playOnAwake starts false here, while a new AudioSource in Unity has Play On Awake on.
		/// </summary>
		public bool mute, loop, playOnAwake;
		bool playing;
		float startedAt, offset;

		public bool isPlaying => playing && clip != null && Time.realtimeSinceStartup >= startedAt && (loop || time < clip.length);
		public float time
		{
			get => offset + System.Math.Max(0f, Time.realtimeSinceStartup - startedAt);
			set { offset = value; startedAt = Time.realtimeSinceStartup; }
		}

		public void Play() => PlayDelayed(0f);
		public void PlayDelayed(float delay)
		{
			playing = true;
			offset = 0f;
			startedAt = Time.realtimeSinceStartup + delay;
		}
		public void Stop() => playing = false;
		internal override void OnActivated() { if (playOnAwake) Play(); }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop = true, playOnAwake = true;
		/// <summary>Particles given by Emit since the last Clear.</summary>
		public int emitted;
		public float startRotation;
		bool playing;
		float elapsed;
		bool emissionOn = true;
		float rate = 10f;

		public bool isPlaying => playing;
		public bool isStopped => !playing;
		public EmissionModule emission => new EmissionModule(this);

		public void Play() => Play(true);
		public void Play(bool withChildren) => Each(withChildren, p => { p.playing = true; p.elapsed = 0f; });
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => Each(withChildren, p => p.playing = false);
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) => Each(withChildren, p => p.emitted = 0);
		public void Emit(int count) => emitted += count;

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) act(p);
		}

		internal override void OnActivated() { if (playOnAwake) Play(false); }

		internal override void Advance()
		{
			if (!playing || loop) return;
			elapsed += Time.deltaTime;
			if (elapsed >= duration) playing = false;
		}

		public override string ToString() => (playing ? "playing" : "stopped") + (emissionOn ? " rate " + rate : " emission off") + (emitted > 0 ? " emitted " + emitted : "");

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionOn; set => ps.emissionOn = value; }
			public MinMaxCurve rate { get => new MinMaxCurve(ps.rate); set => ps.rate = value.constant; }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public AnimationClip Event(float time, string functionName)
		{
			events.Add(new AnimationEvent { time = time, functionName = functionName });
			events.Sort((a, b) => a.time.CompareTo(b.time));
			return this;
		}
	}

	/// <summary>Plays clips by name in scaled time; a clip's events call the named method on the
	/// object's scripts when their time comes.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public List<AnimationClip> clips = new List<AnimationClip>();
		float elapsed;
		int nextEvent;
		readonly Queue<AnimationClip> queued = new Queue<AnimationClip>();

		/// <summary>The clip playing now, or null.</summary>
		public AnimationClip playing { get; private set; }
		public bool isPlaying => playing != null;

		/// <summary>
		/// newName is ignored, so GetClip and Play find the clip only by its own name. Unity stores
		/// it under newName, so Play(newName) fails here unless the two names match.
		/// </summary>
		public void AddClip(AnimationClip c, string newName) => clips.Add(c);
		public AnimationClip GetClip(string name) => clips.FirstOrDefault(c => c.name == name);
		public bool Play() => Start(clip);
		public bool Play(string name) => Start(GetClip(name));
		public void PlayQueued(string name)
		{
			if (playing == null) Play(name);
			else queued.Enqueue(GetClip(name));
		}
		public void Stop() { playing = null; queued.Clear(); }

		bool Start(AnimationClip c)
		{
			if (c == null) return false;
			playing = c;
			elapsed = 0f;
			nextEvent = 0;
			return true;
		}

		internal override void OnActivated() { if (playAutomatically) Play(); }

		internal override void Advance()
		{
			if (playing == null || !enabled) return;
			var c = playing;
			elapsed += Time.deltaTime;
			var events = c.events;
			while (playing == c && nextEvent < events.Count && events[nextEvent].time <= elapsed)
				Engine.SendMessage(gameObject, events[nextEvent++].functionName);
			if (playing == c && elapsed >= c.length)
			{
				playing = null;
				if (queued.Count > 0) Start(queued.Dequeue());
			}
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string name, string text) { this.name = name; this.text = text; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		public bool isVisible
		{
			get
			{
				var cam = Camera.main;
				return enabled && gameObject.activeInHierarchy && cam != null && cam.Sees(transform.position);
			}
		}

		/// <summary>The object's box: its BoxCollider's, else its scale around its position.</summary>
		public Bounds bounds
		{
			get
			{
				var box = GetComponent<BoxCollider>();
				return box != null ? box.bounds : new Bounds(transform.position, transform.lossyScale);
			}
		}
	}
}
