// Stand-in for the Unity engine: Material, MaterialPropertyBlock, Shader and the texture types (state only).
using System.Collections.Generic;

namespace UnityEngine {
	// Named values keyed by Shader.PropertyToID ids.
	internal class PropertySheet {
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		internal PropertySheet() {}
		internal PropertySheet(PropertySheet source) { values = new Dictionary<int, object>(source.values); }
		internal void Set(int id, object value) { values[id] = value; }
		internal T Get<T>(int id) { object v; return values.TryGetValue(id, out v) ? (T)v : default(T); }
		internal void Clear() { values.Clear(); }
	}

	public class Material : Object {
		readonly PropertySheet props;
		int queue = -1;
		internal Renderer owner;	// the renderer whose own copy this is

		public Material(Shader shader) { this.shader = shader; props = new PropertySheet(); }
		public Material(Material source) {
			shader = source.shader;
			queue = source.queue;
			name = source.name;
			props = new PropertySheet(source.props);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		// The shaders' own queue is taken as 2000 (geometry); -1 goes back to it.
		public int renderQueue { get { return queue >= 0 ? queue : 2000; } set { queue = value; } }

		public void SetColor(int id, Color value) { props.Set(id, value); }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public Color GetColor(int id) { return props.Get<Color>(id); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public void SetFloat(int id, float value) { props.Set(id, value); }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { props.Set(id, value); }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public Texture GetTexture(int id) { return props.Get<Texture>(id); }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
	}

	public class MaterialPropertyBlock {
		readonly PropertySheet props = new PropertySheet();
		public void AddFloat(int id, float value) { props.Set(id, value); }
		public void Clear() { props.Clear(); }
	}

	public class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly PropertySheet globals = new PropertySheet();

		Shader() {}

		// Every name gives a shader: the same one each time while it lives.
		public static Shader Find(string name) {
			// Unity gives null for a shader it cannot find, but here an unknown name makes a new
			// shader, so a misspelt name goes unnoticed.
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}

		public static int PropertyToID(string name) {
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		/// <summary>
		/// Does nothing here, while Unity loads every shader.
		/// </summary>
		public static void WarmupAllShaders() {}

		public static void SetGlobalColor(int id, Color value) { globals.Set(id, value); }
		public static void SetGlobalFloat(int id, float value) { globals.Set(id, value); }
		public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
		public static void SetGlobalVector(int id, Vector4 value) { globals.Set(id, value); }
	}

	public class Texture : Object {
		protected Texture(int width, int height) { this.width = width; this.height = height; }
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	// Blank: no pixels are kept.
	public class Texture2D : Texture {
		public Texture2D(int width, int height) : base(width, height) {}
		// Reads from RenderTexture.active, which is blank as every render is.
		public void ReadPixels(Rect source, int destX, int destY) {}
		public void Apply() {}
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) : base(width, height) { this.depth = depth; }
		public int depth { get; set; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// Frees nothing here, since no texture memory is held; Unity releases the texture's
		/// hardware resources.
		/// </summary>
		public void Release() {}
	}
}
