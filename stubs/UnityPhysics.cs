// Stand-in for the Unity engine's physics (UnityEngine: Rigidbody, Collider, BoxCollider, Collision,
// Physics.Raycast, RaycastHit). Axis-aligned boxes only: contacts start when two boxes first overlap
// and one side has a Rigidbody; forces are only recorded, nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// ForceMode is taken by the methods below but never read: every mode is recorded alike, and
	/// nothing moves, unlike Unity, which applies the force or torque to the body's motion.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		/// <summary>Every force and torque given, as recorded.</summary>
		public List<Vector3> forces = new List<Vector3>();
		public void AddForce(Vector3 force, ForceMode mode) => forces.Add(force);
		public void AddTorque(Vector3 torque, ForceMode mode) => forces.Add(torque);
		public void AddTorque(float x, float y, float z, ForceMode mode) => forces.Add(new Vector3(x, y, z));
		/// <summary>
		/// The torque is stored as given, in local axes, unlike Unity, which applies relative
		/// torque in the body's own space; AddForce and AddTorque also share one list.
		/// </summary>
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode) => forces.Add(new Vector3(x, y, z));
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// A bare Collider gives zero-size bounds at the object's position, unlike Unity, whose
		/// bounds enclose the collider's shape in world space.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>Axis-aligned: center and size scaled by the object, rotation left out.</summary>
		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var sz = Vector3.Scale(size, s);
				return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(sz.x), Math.Abs(sz.y), Math.Abs(sz.z)));
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.attachedRigidbody;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		static IEnumerable<Collider> Active() => Engine.Live<Collider>().Where(c => c.enabled);

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

		static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

		/// <summary>The nearest box that the ray enters; boxes that hold the origin are left out.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			var dir = direction.normalized;
			float best = maxDistance;
			foreach (var c in Active())
			{
				var b = c.bounds;
				float near = 0f, far = float.MaxValue;
				bool inside = true, miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(b.min, axis), hi = Axis(b.max, axis);
					if (o < lo || o > hi) inside = false;
					if (Math.Abs(d) < 1e-7f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					miss = near > far;
				}
				if (miss || inside || near > best) continue;
				best = near;
				hit = new RaycastHit { collider = c, distance = near };
			}
			return hit.collider != null;
		}

		/// <summary>Sends the enter messages of the pairs that touch this frame and did not the frame before.</summary>
		internal static void Contacts(ref HashSet<(Collider, Collider)> before)
		{
			var all = Active().ToList();
			var now = new HashSet<(Collider, Collider)>();
			var enters = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				var rbA = all[i].attachedRigidbody;
				var boxA = all[i].bounds;
				for (int j = i + 1; j < all.Count; j++)
				{
					var rbB = all[j].attachedRigidbody;
					// A pair counts when either side has a Rigidbody, even a kinematic one, unlike
					// Unity, which sends collision messages only when one body is non-kinematic;
					// only enter messages are sent here, none for stay or exit.
					if ((rbA == null && rbB == null) || rbA == rbB || !Overlap(boxA, all[j].bounds)) continue;
					now.Add((all[i], all[j]));
					if (!before.Contains((all[i], all[j]))) enters.Add((all[i], all[j]));
				}
			}
			before = now;
			foreach (var (a, b) in enters)
			{
				Tell(a, b);
				Tell(b, a);
			}
		}

		static void Tell(Collider self, Collider other)
		{
			if (self.destroyed || !self.gameObject.activeInHierarchy) return;
			var targets = new List<GameObject> { self.gameObject };
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (var go in targets)
				foreach (var m in go.GetComponents<MonoBehaviour>())
				{
					if (self.isTrigger || other.isTrigger) Engine.Send(m, "OnTriggerEnter", other);
					else if (!Engine.Send(m, "OnCollisionEnter", new Collision { collider = other })) Engine.Send(m, "OnCollisionEnter");
				}
		}
	}

	public enum TextureFormat { RGB24, RGBA32 }

	public class RenderTexture : Object
	{
		public static RenderTexture active { get; set; }
		public readonly int width, height;
		internal Color color;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}
}
