// Stand-in for the Unity engine: Camera (real projection) and GeometryUtility (frustum planes).
using System;

namespace UnityEngine {
	// Screen pixels start at the bottom left and span Screen.width x Screen.height. The camera looks
	// along transform.forward; "local" below means camera space with x right, y up, z forward (depth).
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		float fixedAspect = -1f;

		public float aspect {
			get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		// Records nothing: a render into targetTexture leaves it blank.
		public void Render() {}

		// Half width and half height of the view at the given depth.
		Vector2 HalfExtents(float z) {
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
			return new Vector2(h * aspect, h);
		}

		Vector3 LocalToWorld(Vector3 local) {
			return transform.position + transform.TransformDirection(local);
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = transform.InverseTransformDirection(position - transform.position);
			Vector2 half = HalfExtents(local.z);
			return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector2 half = HalfExtents(position.z);
			return LocalToWorld(new Vector3((2f * position.x - 1f) * half.x, (2f * position.y - 1f) * half.y, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// position.z is the distance from the camera plane.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		// The ray starts on the near plane.
		public Ray ViewportPointToRay(Vector3 position) {
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(start, orthographic ? transform.forward : (start - transform.position).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
		}

		// The eight corners of the view volume: near plane first, then far plane.
		internal Vector3[] FrustumCorners() {
			var corners = new Vector3[8];
			for (int i = 0; i < 8; i++) {
				float z = i < 4 ? nearClipPlane : farClipPlane;
				corners[i] = ViewportToWorldPoint(new Vector3(i & 1, (i >> 1) & 1, z));
			}
			return corners;
		}
	}

	public static class GeometryUtility {
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Vector3[] c = camera.FrustumCorners();
			Vector3 inside = Vector3.zero;
			foreach (Vector3 p in c) inside += p / 8f;
			int[,] faces = { { 0, 2, 4 }, { 1, 5, 3 }, { 0, 4, 1 }, { 2, 3, 6 }, { 0, 1, 2 }, { 4, 6, 5 } };
			var planes = new Plane[6];
			for (int i = 0; i < 6; i++) {
				Vector3 a = c[faces[i, 0]], b = c[faces[i, 1]], d = c[faces[i, 2]];
				Vector3 n = Vector3.Cross(b - a, d - a).normalized;
				if (Vector3.Dot(n, inside - a) < 0f) n = -n;
				planes[i] = new Plane(n, a);
			}
			return planes;
		}

		// False when the box lies wholly outside one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			Vector3 min = bounds.min, max = bounds.max;
			foreach (Plane p in planes) {
				Vector3 n = p.normal;
				var far = new Vector3(n.x >= 0f ? max.x : min.x, n.y >= 0f ? max.y : min.y, n.z >= 0f ? max.z : min.z);
				if (p.GetDistanceToPoint(far) < 0f) return false;
			}
			return true;
		}
	}
}
