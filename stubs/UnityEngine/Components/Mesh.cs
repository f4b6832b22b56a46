// Stand-in for the Unity engine: Mesh (with real bounds and CombineMeshes), CombineInstance, MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct CombineInstance {
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
		public int subMeshIndex { get; set; }
	}

	// Array properties hand out and take copies, as the engine does.
	public class Mesh : Object {
		internal Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		Vector4[] tans = new Vector4[0];
		Matrix4x4[] poses = new Matrix4x4[0];
		BoneWeight[] weights = new BoneWeight[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		int[] allTriangles;
		Bounds vertexBounds;

		public Mesh() {}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices {
			get { return Copy(verts); }
			set {
				verts = Copy(value);
				vertexBounds = BoundsOf(verts);
			}
		}
		/// <summary>
		/// This setter and the ones below take arrays of any length. Unity rejects a normals, uv,
		/// colors or tangents array whose length differs from the vertex count.
		/// </summary>
		public Vector3[] normals { get { return Copy(norms); } set { norms = Copy(value); } }
		public Vector2[] uv { get { return Copy(uvs); } set { uvs = Copy(value); } }
		public Color[] colors { get { return Copy(cols); } set { cols = Copy(value); } }
		public Vector4[] tangents { get { return Copy(tans); } set { tans = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(poses); } set { poses = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(weights); } set { weights = Copy(value); } }
		public Bounds bounds { get; private set; }

		// Setting the triangles makes one sub-mesh and recomputes the bounds.
		public int[] triangles {
			get { return Copy(AllTriangles()); }
			// Indices are not checked here. Unity refuses a triangle array that refers past the
			// vertices or whose length is not a multiple of three, and logs an error.
			set {
				subMeshes = new List<int[]> { Copy(value) };
				allTriangles = null;
				RecalculateBounds();
			}
		}

		public int subMeshCount {
			get { return subMeshes.Count; }
			set {
				while (subMeshes.Count > Math.Max(value, 1)) subMeshes.RemoveAt(subMeshes.Count - 1);
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
				allTriangles = null;
			}
		}

		public int[] GetTriangles(int submesh) { return Copy(subMeshes[submesh]); }

		public void SetTriangles(int[] triangles, int submesh) {
			subMeshes[submesh] = Copy(triangles);
			allTriangles = null;
		}

		// Every sub-mesh's triangles in one array (not a copy).
		internal int[] AllTriangles() {
			if (allTriangles == null) {
				var all = new List<int>();
				foreach (int[] s in subMeshes) all.AddRange(s);
				allTriangles = all.ToArray();
			}
			return allTriangles;
		}

		// The box around the current vertices, whether or not the bounds were recalculated.
		internal Bounds VertexBounds() { return vertexBounds; }

		static Bounds BoundsOf(Vector3[] points) {
			if (points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 lo = points[0], hi = points[0];
			foreach (Vector3 p in points) {
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		public void RecalculateBounds() { bounds = vertexBounds; }

		// Each vertex gets the normalized sum of its triangles' area-weighted normals.
		public void RecalculateNormals() {
			var n = new Vector3[verts.Length];
			int[] t = AllTriangles();
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 a = verts[t[i]], face = Vector3.Cross(verts[t[i + 1]] - a, verts[t[i + 2]] - a);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		public void Clear() {
			verts = new Vector3[0];
			norms = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			tans = new Vector4[0];
			poses = new Matrix4x4[0];
			weights = new BoneWeight[0];
			subMeshes = new List<int[]> { new int[0] };
			allTriangles = null;
			vertexBounds = bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		// Vertices go through each instance's matrix, normals and tangents through its rotation part;
		// meshes that are null are skipped. One sub-mesh in all, or one per instance.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true) {
			var parts = new List<CombineInstance>();
			foreach (CombineInstance c in combine) if (c.mesh != null) parts.Add(c);
			var v = new List<Vector3>();
			var n = new List<Vector3>();
			var tan = new List<Vector4>();
			var u = new List<Vector2>();
			var col = new List<Color>();
			var subs = new List<int[]>();
			var merged = new List<int>();
			foreach (CombineInstance c in parts) {
				Mesh m = c.mesh;
				Matrix4x4 mat = c.transform;
				Vector3 o = mat.MultiplyPoint3x4(Vector3.zero);
				Vector3 cx = (mat.MultiplyPoint3x4(Vector3.right) - o).normalized;
				Vector3 cy = (mat.MultiplyPoint3x4(Vector3.up) - o).normalized;
				Vector3 cz = (mat.MultiplyPoint3x4(Vector3.forward) - o).normalized;
				Func<Vector3, Vector3> rotate = d => useMatrices ? cx * d.x + cy * d.y + cz * d.z : d;
				int start = v.Count, count = m.verts.Length;
				foreach (Vector3 p in m.verts) v.Add(useMatrices ? mat.MultiplyPoint3x4(p) : p);
				for (int i = 0; i < count; i++) {
					n.Add(i < m.norms.Length ? rotate(m.norms[i]) : Vector3.zero);
					Vector4 t = i < m.tans.Length ? m.tans[i] : new Vector4(0f, 0f, 0f, 0f);
					Vector3 tr = rotate(new Vector3(t.x, t.y, t.z));
					tan.Add(new Vector4(tr.x, tr.y, tr.z, t.w));
					u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
					col.Add(i < m.cols.Length ? m.cols[i] : Color.white);
				}
				int[] src = c.subMeshIndex < m.subMeshes.Count ? m.subMeshes[Math.Max(c.subMeshIndex, 0)] : new int[0];
				var tri = new int[src.Length];
				for (int i = 0; i < src.Length; i++) tri[i] = src[i] + start;
				if (mergeSubMeshes) merged.AddRange(tri);
				else subs.Add(tri);
			}
			Clear();
			verts = v.ToArray();
			vertexBounds = BoundsOf(verts);
			if (parts.Exists(c => c.mesh.norms.Length > 0)) norms = n.ToArray();
			if (parts.Exists(c => c.mesh.tans.Length > 0)) tans = tan.ToArray();
			if (parts.Exists(c => c.mesh.uvs.Length > 0)) uvs = u.ToArray();
			if (parts.Exists(c => c.mesh.cols.Length > 0)) cols = col.ToArray();
			subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
			if (subMeshes.Count == 0) subMeshes.Add(new int[0]);
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Unity's mesh getter hands the filter its own copy of the shared mesh on first use. Here
		/// both properties are the same shared mesh, so edits reach every user of it.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}
