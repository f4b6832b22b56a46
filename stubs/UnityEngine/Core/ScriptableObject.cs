// Stand-in for the Unity engine: ScriptableObject (data assets made in code).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public ScriptableObject() {}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		// As after loading an asset: serialized arrays and lists start empty, then Awake and OnEnable run.
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			for (Type k = type; k != null && k != typeof(ScriptableObject); k = k.BaseType) {
				foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.GetValue(so) != null) continue;
					Type t = f.FieldType;
					if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(so, Array.CreateInstance(t.GetElementType(), 0));
					else if (Cloner.IsList(t)) f.SetValue(so, Activator.CreateInstance(t));
				}
			}
			if (EngineHost.loading) EngineHost.loadedAssets.Add(so);
			else Wake(so);
			return so;
		}

		internal static void Wake(ScriptableObject so) {
			Messages.Call(so, Msg.Awake);
			Messages.Call(so, Msg.OnEnable);
		}
	}
}
