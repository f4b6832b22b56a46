// Stand-in for the Unity engine: Instantiate's deep copy of a GameObject hierarchy and its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Cloner {
		static readonly Assembly engine = typeof(Object).Assembly;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		const int MaxDepth = 10;

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation) {
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			Component srcComp = original as Component;
			if (src == null && srcComp != null) src = srcComp.go;
			// Unity's Instantiate also copies assets such as a Material or a ScriptableObject.
			// Here anything that is neither a GameObject nor a Component throws.
			if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject copy = CopyTree(src, null, map, sources);
			copy.name = src.name + "(Clone)";
			// A copy of anything in a prefab gets activeSelf true here even when the source's was
			// false, whereas Unity keeps the original's activeSelf on the clone.
			if (src.InPrefab) copy._activeSelf = true;
			Transform t = copy.transform;
			t.localPosition = placed ? position : src.transform.position;
			t.localRotation = placed ? rotation : src.transform.rotation;

			foreach (Component c in sources) CopyFields(c, (Component)map[c], map);
			if (copy.activeInHierarchy) GameObject.ActivityChanged(copy, false);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources) {
			GameObject g = new GameObject(src.name);
			g._activeSelf = src._activeSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			g.isStatic = src.isStatic;
			g.hideFlags = src.hideFlags;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			if ((object)parent != null) {
				g.transform.parentInternal = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				map[c] = g.CreateComponent(c.GetType());
				sources.Add(c);
			}
			foreach (Transform child in src.transform.children) CopyTree(child.go, g.transform, map, sources);
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			Type k = src.GetType();
			// The game's part: its serialized fields.
			for (; k != null && k.Assembly != engine; k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if (IsSerialized(f)) f.SetValue(dst, CopySerialized(f.GetValue(src), f.FieldType, map, 0));
			// The engine's part: every field but the links kept by Component and MonoBehaviour, and those
			// marked [NonSerialized] (per-instance state such as a renderer's own material copies).
			Dictionary<object, object> memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			for (; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, CopyEngine(f.GetValue(src), map, memo));
			Behaviour b = src as Behaviour;
			if (b != null) ((Behaviour)dst)._enabled = b._enabled;
		}

		static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializable(f.FieldType, true);
		}

		// The kinds of field the engine serializes (what Instantiate copies on game types).
		static bool IsSerializable(Type t, bool allowCollection) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || t.Assembly == engine) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (IsList(t)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			return IsCustomSerializable(t);
		}

		static bool IsCustomSerializable(Type t) {
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.ContainsGenericParameters
				&& t.Assembly != engine && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopySerialized(object v, Type fieldType, Dictionary<Object, Object> map, int depth) {
			if (v == null) {
				// A serialized array or list is never null after loading.
				if (fieldType.IsArray) return Array.CreateInstance(fieldType.GetElementType(), 0);
				if (IsList(fieldType)) return Activator.CreateInstance(fieldType);
				// Unity's serializer never leaves a field of a custom serializable class null and
				// creates an instance for it instead. Here such a null field stays null in the
				// copy.
				return null;
			}
			Object o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type vt = v.GetType();
			if (vt.IsArray) {
				Type et = vt.GetElementType();
				Array a = (Array)v, n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopySerialized(a.GetValue(i), et, map, depth + 1), i);
				return n;
			}
			if (IsList(vt)) {
				Type et = vt.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) n.Add(CopySerialized(e, et, map, depth + 1));
				return n;
			}
			if (depth > MaxDepth || !IsCustomSerializable(vt)) return v;
			// The copy takes the value's runtime type, so a derived object held in a base-typed
			// field stays derived. Unity's default serializer stores it as the field's declared
			// type.
			object c = vt.IsValueType ? Activator.CreateInstance(vt) : NewObject(vt);
			for (Type k = vt; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if (IsSerialized(f)) f.SetValue(c, CopySerialized(f.GetValue(v), f.FieldType, map, depth + 1));
			return c;
		}

		static object NewObject(Type t) {
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Engine-side fields: collections and engine helper classes are copied; objects inside the copied
		// hierarchy are replaced by their copies; anything else is shared.
		static object CopyEngine(object v, Dictionary<Object, Object> map, Dictionary<object, object> memo) {
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || vt == typeof(string) || v is Delegate || v is MemberInfo) return v;
			object done;
			if (memo.TryGetValue(v, out done)) return done;
			if (vt.IsArray && vt.GetArrayRank() == 1) {
				Array a = (Array)v, n = Array.CreateInstance(vt.GetElementType(), a.Length);
				memo[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyEngine(a.GetValue(i), map, memo), i);
				return n;
			}
			if (vt.IsGenericType) {
				Type def = vt.GetGenericTypeDefinition();
				if (def == typeof(List<>)) {
					IList n = (IList)Activator.CreateInstance(vt);
					memo[v] = n;
					foreach (object e in (IList)v) n.Add(CopyEngine(e, map, memo));
					return n;
				}
				if (def == typeof(Dictionary<,>)) {
					IDictionary n = (IDictionary)Activator.CreateInstance(vt);
					memo[v] = n;
					foreach (DictionaryEntry e in (IDictionary)v) n[CopyEngine(e.Key, map, memo)] = CopyEngine(e.Value, map, memo);
					return n;
				}
			}
			if (vt.Assembly != engine || vt.IsValueType) return v;
			object c = RuntimeHelpers.GetUninitializedObject(vt);
			memo[v] = c;
			for (Type k = vt; k != null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if (!f.IsLiteral) f.SetValue(c, CopyEngine(f.GetValue(v), map, memo));
			return c;
		}
	}
}
