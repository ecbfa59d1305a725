// Stand-in for Unity's physics: box and sphere colliders in world space, Physics.Raycast/RaycastAll, trigger callbacks,
// and a Rigidbody that falls with gravity and the forces added to it while it is not kinematic (no contacts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float d;
			Vector3 n;
			if (!Hit(ray, out d, out n) || d > maxDistance) return false;
			hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}
		/// <summary>
		/// Colliders that do not override Hit are never hit by a ray, so a MeshCollider is
		/// invisible to Physics.Raycast here, whereas in Unity it is hit on its mesh.
		/// </summary>
		internal virtual bool Hit(Ray ray, out float d, out Vector3 normal) { d = 0; normal = Vector3.zero; return false; }
		internal bool Live { get { return enabled && !m_Destroyed && gameObject.IsLive && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
		// The ray goes into the box's own space, where the box is axis-aligned; distances stay those of the world ray.
		internal override bool Hit(Ray ray, out float d, out Vector3 normal)
		{
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 dir = transform.InverseTransformVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			d = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i];
				if (Math.Abs(dir[i]) < 1e-12f) { if (o < min[i] || o > max[i]) return false; continue; }
				float t1 = (min[i] - o) / dir[i], t2 = (max[i] - o) / dir[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			// like Unity, a ray that starts inside the box does not hit it
			if (tmin < 0) return false;
			d = tmin;
			Vector3 n = Vector3.zero;
			n[axis] = dir[axis] > 0 ? -1 : 1;
			normal = transform.TransformDirection(n).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2); } }
		internal override bool Hit(Ray ray, out float d, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			d = 0;
			normal = Vector3.zero;
			if (disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0) return false;
			d = t;
			normal = (ray.GetPoint(d) - c).normalized;
			return true;
		}
	}

	/// <summary>
	/// Its bounds stay the zero-size box at the transform's position instead of the mesh's bounds,
	/// and rays never hit it.
	/// </summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
	public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public RigidbodyConstraints constraints { get; set; }
		internal Vector3 m_Acceleration;
		// Force and Acceleration act over the next step; Impulse and VelocityChange change the velocity at once.
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_Acceleration += mode == ForceMode.Force ? f / mass : f;
			else velocity += mode == ForceMode.Impulse ? f / mass : f;
		}
		// A force away from the position, falling off to nothing at the radius.
		public void AddExplosionForce(float force, Vector3 position, float radius)
		{
			Vector3 d = transform.position - position;
			if (d.magnitude < radius) AddForce(d.normalized * force * (1 - d.magnitude / radius));
		}
		internal void Step(float dt)
		{
			if (!isKinematic && gameObject.activeInHierarchy)
			{
				// Drag and angularDrag are kept but never slow the body here, unlike Unity, and of
				// the constraints only FreezePositionZ has any effect.
				velocity += ((useGravity ? Physics.gravity : Vector3.zero) + m_Acceleration) * dt;
				if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity = new Vector3(velocity.x, velocity.y, 0);
				transform.position += velocity * dt;
			}
			m_Acceleration = Vector3.zero;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] a = RaycastAll(ray, maxDistance, layerMask);
			hit = a.Length > 0 ? a[0] : new RaycastHit();
			return a.Length > 0;
		}

		// Every live collider on the ray's layers, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> r = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, maxDistance)) r.Add(h);
			}
			r.Sort((a, b) => a.distance.CompareTo(b.distance));
			return r.ToArray();
		}

		static List<Collider> Colliders()
		{
			List<Collider> r = new List<Collider>();
			foreach (GameObject go in EngineHost.s_Objects)
				foreach (Component c in go.m_Components)
					if (c is Collider && ((Collider)c).Live) r.Add((Collider)c);
			return r;
		}

		internal static void Simulate(float dt)
		{
			foreach (GameObject go in EngineHost.s_Objects.ToArray())
				foreach (Component c in go.m_Components.ToArray())
					if (c is Rigidbody && go.IsLive) ((Rigidbody)c).Step(dt);
		}

		static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

		// OnTriggerEnter/Stay/Exit between overlapping colliders where one is a trigger and one side has a Rigidbody.
		internal static void RunTriggers()
		{
			List<Collider> all = Colliders();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			Rigidbody[] bodies = all.ConvertAll(c => c.attachedRigidbody).ToArray();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody ra = bodies[i], rb = bodies[j];
					// Overlap is tested on the world-space bounding boxes, so a rotated box or a
					// sphere triggers wherever its axis-aligned box overlaps, unlike Unity, which
					// tests the collider shapes themselves.
					if ((ra == null && rb == null) || (ra != null && ra == rb) || !a.bounds.Intersects(b.bounds)) continue;
					KeyValuePair<Collider, Collider> p = new KeyValuePair<Collider, Collider>(a, b);
					now.Add(p);
					string m = s_Touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
					a.gameObject.Send(m, b);
					b.gameObject.Send(m, a);
				}
			foreach (KeyValuePair<Collider, Collider> p in s_Touching)
				if (!now.Contains(p))
				{
					if (p.Key) p.Key.gameObject.Send("OnTriggerExit", p.Value);
					if (p.Value) p.Value.gameObject.Send("OnTriggerExit", p.Key);
				}
			s_Touching = now;
		}
		internal static void Reset() { s_Touching.Clear(); }
	}
}
