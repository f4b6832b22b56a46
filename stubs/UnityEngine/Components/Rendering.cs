// Stand-in for the Unity engine: renderers and Light (state only), Graphics and GUI (they record what a frame drew).
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		Material[] shared = new Material[0];

		public Material sharedMaterial {
			get { return shared.Length > 0 ? shared[0] : null; }
			set {
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value == null ? new Material[0] : (Material[])value.Clone(); } }

		// This renderer's own copies of the shared materials, made on first use (a new material when there is none).
		public Material[] materials {
			get {
				if (shared.Length == 0) shared = new Material[1];
				for (int i = 0; i < shared.Length; i++) {
					Material s = shared[i];
					if (s != null && s.owner == this) continue;
					shared[i] = s != null ? new Material(s) { name = s.name + " (Instance)" } : new Material(Shader.Find("Diffuse"));
					shared[i].owner = this;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }

		internal virtual Mesh BoundsMesh {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}

		// The world box around the mesh; an empty box at the position when there is none.
		public Bounds bounds {
			get {
				Mesh m = BoundsMesh;
				return m != null ? Collider.WorldBounds(transform, m.bounds) : new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public class TrailRenderer : Renderer {}

	public class Light : Behaviour {
		public Color color = Color.white;
		public LightShadows shadows = LightShadows.None;
		public float shadowStrength = 1f;
		public float shadowBias = 0.05f;
	}

	public struct DrawRecord {
		public Mesh mesh;
		public Matrix4x4 matrix;
		public Material material;
		public int layer;
		public Camera camera;
	}

	public static class Graphics {
		static readonly List<DrawRecord> drawn = new List<DrawRecord>();
		public static IReadOnlyList<DrawRecord> Drawn { get { return drawn; } }
		internal static void BeginFrame() { drawn.Clear(); }

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) {
			DrawMesh(mesh, matrix, material, layer, null, 0, null);
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) {
			// Unlike Unity, nothing is drawn here. The call only adds a record to Drawn, and
			// submeshIndex and properties are dropped.
			drawn.Add(new DrawRecord { mesh = mesh, matrix = matrix, material = material, layer = layer, camera = camera });
		}
	}

	public struct LabelRecord {
		public Rect rect;
		public string text;
	}

	public static class GUI {
		static readonly List<LabelRecord> labels = new List<LabelRecord>();
		public static IReadOnlyList<LabelRecord> Labels { get { return labels; } }
		internal static void BeginFrame() { labels.Clear(); }

		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) { labels.Add(new LabelRecord { rect = position, text = text }); }
		/// <summary>
		/// The style is ignored here, so its alignment and text colour leave no trace in Labels,
		/// while Unity lays out and colours the text with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
	}

	public class GUIStyle {
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIStyleState {
		public Color textColor { get; set; }
	}
}
