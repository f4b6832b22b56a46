// Stand-in for the Unity engine: Resources.Load (files under EngineHost.ResourcesRoot; blank placeholder assets).
using System;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		// Null when no file has that path (without its extension), as the engine gives.
		public static Object Load(string path, Type systemTypeInstance) {
			string file = Find(path);
			if (file == null) return null;
			string name = Path.GetFileNameWithoutExtension(file);
			Type t = systemTypeInstance ?? typeof(Object);
			Object asset;
			// Only the file's name is used: each asset is a blank placeholder, where Unity loads
			// the file's contents.
			if (t == typeof(Texture2D) || t == typeof(Texture)) asset = new Texture2D(4, 4);
			else if (t == typeof(AudioClip)) asset = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (t == typeof(Material)) asset = new Material((Shader)null);
			else if (typeof(ScriptableObject).IsAssignableFrom(t)) asset = ScriptableObject.CreateInstance(t);
			else asset = (Object)Activator.CreateInstance(t, true);
			asset.name = name;
			return asset;
		}

		static string Find(string path) {
			string root = EngineHost.ResourcesRoot;
			if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root)) return null;
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir)) {
				if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
				string n = Path.GetFileName(f);
				if (n == stem || Path.GetFileNameWithoutExtension(n) == stem) return f;
			}
			return null;
		}
	}
}
