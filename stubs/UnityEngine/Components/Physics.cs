// Stand-in for the Unity engine: colliders (box, sphere, mesh), RaycastHit and Physics queries.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collider : Component {
		// Every collider ever made; destroyed ones are dropped as queries meet them.
		static readonly List<Collider> all = new List<Collider>();
		public bool enabled = true;

		public Collider() { all.Add(this); }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Distance along a ray with a unit direction to the first surface met from outside, and the surface normal.
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) {
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal bool Counts { get { return this != null && gameObject != null && gameObject.activeInHierarchy && enabled; } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			ray = new Ray(ray.origin, ray.direction.normalized);
			float d;
			Vector3 n;
			if (!Counts || !Hit(ray, out d, out n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d), normal = n };
			return true;
		}

		// The live colliders on a layer in the mask.
		internal static List<Collider> Active(int layerMask) {
			all.RemoveAll(c => c == null);
			return all.FindAll(c => c.Counts && ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		// The ray in this collider's local space (scale included); distances along it stay world distances.
		protected Ray LocalRay(Ray ray, out Vector3 localDirection) {
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			localDirection = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			return new Ray(o, localDirection);
		}

		protected Vector3 WorldNormal(Vector3 localNormal, Vector3 worldDirection) {
			Vector3 n = transform.TransformDirection(localNormal).normalized;
			return Vector3.Dot(n, worldDirection) > 0f ? -n : n;
		}

		// The world box around a local box seen through this collider's transform.
		internal static Bounds WorldBounds(Transform t, Bounds local) {
			Vector3 min = local.min, max = local.max;
			Vector3 lo = Vector3.one * float.MaxValue, hi = Vector3.one * float.MinValue;
			for (int i = 0; i < 8; i++) {
				Vector3 p = t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		// Slab test of a ray with direction d (any length) against a box: true when the ray's forward half
		// meets it; t, in lengths of d, is where it enters (negative when o is inside).
		internal static bool HitBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out int axis) {
			float near = float.MinValue, far = float.MaxValue;
			t = 0f;
			axis = 0;
			for (int i = 0; i < 3; i++) {
				float oi = Axis(o, i), di = Axis(d, i), lo = Axis(min, i), hi = Axis(max, i);
				if (Math.Abs(di) < 1e-12f) {
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; axis = i; }
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			t = near;
			return far >= 0f;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Bounds Local { get { return new Bounds(center, size); } }
		public override Bounds bounds { get { return WorldBounds(transform, Local); } }

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal) {
			Vector3 d;
			Ray local = LocalRay(ray, out d);
			int axis;
			normal = Vector3.zero;
			if (!HitBox(local.origin, d, Local.min, Local.max, out distance, out axis) || distance < 0f) return false;
			normal = WorldNormal(axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward, ray.direction);
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); } }

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal) {
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - q;
			distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
			normal = (ray.GetPoint(distance) - c).normalized;
			return disc >= 0f && q > 0f && distance >= 0f;
		}
	}

	public class MeshCollider : Collider {
		public Mesh sharedMesh;

		public override Bounds bounds {
			get { return sharedMesh != null ? WorldBounds(transform, sharedMesh.VertexBounds()) : new Bounds(transform.position, Vector3.zero); }
		}

		// Both faces of each triangle count.
		internal override bool Hit(Ray ray, out float distance, out Vector3 normal) {
			distance = float.MaxValue;
			normal = Vector3.zero;
			if (sharedMesh == null) return false;
			Vector3 d;
			Ray local = LocalRay(ray, out d);
			Vector3 o = local.origin;
			Bounds box = sharedMesh.VertexBounds();
			float t;
			int axis;
			if (!HitBox(o, d, box.min, box.max, out t, out axis)) return false;
			Vector3[] v = sharedMesh.verts;
			int[] tri = sharedMesh.AllTriangles();
			for (int i = 0; i + 2 < tri.Length; i += 3) {
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 qv = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, qv) / det;
				if (w < 0f || u + w > 1f) continue;
				t = Vector3.Dot(e2, qv) / det;
				// Unlike Unity, whose raycasts skip the back face of a mesh collider's triangle
				// unless Physics.queriesHitBackfaces is set, a triangle here is hit from either
				// winding. The nearest t of zero or more wins.
				if (t >= 0f && t < distance) {
					distance = t;
					normal = Vector3.Cross(e1, e2);
				}
			}
			if (distance == float.MaxValue) return false;
			normal = WorldNormal(normal, ray.direction);
			return true;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);

		static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask, float radius) {
			ray = new Ray(ray.origin, ray.direction.normalized);
			var hits = new List<RaycastHit>();
			foreach (Collider c in Collider.Active(layerMask)) {
				float d;
				Vector3 n = -ray.direction;
				if (radius > 0f) {
					Bounds b = c.bounds;
					Vector3 grow = Vector3.one * radius;
					int axis;
					// Unity sweeps the real sphere against each collider's shape and reports the
					// true contact point and surface normal. Here a collider counts as hit when
					// the centre ray meets its world bounds grown by the radius on every axis, so
					// even a sphere collider is met at its box corners. The normal is the reversed
					// ray direction, the point lies on the ray, and a start inside the grown box
					// gives distance 0.
					if (!Collider.HitBox(ray.origin, ray.direction, b.min - grow, b.max + grow, out d, out axis)) continue;
					d = Math.Max(d, 0f);
				} else if (!c.Hit(ray, out d, out n)) continue;
				if (d <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = n });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		// The nearest hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			List<RaycastHit> hits = Hits(ray, maxDistance, layerMask, 0f);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		// A sphere swept along the ray, taken as the ray against each collider's bounds grown by the radius.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return Hits(new Ray(origin, direction), maxDistance, layerMask, radius).ToArray();
		}
	}
}
