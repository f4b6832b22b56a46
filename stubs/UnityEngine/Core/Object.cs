// Stand-in for the Unity engine: Object, the base of every engine object (identity, null-on-destroy, Destroy, Instantiate).
using System;

namespace UnityEngine {
	public class Object {
		static int lastId;
		readonly int instanceId = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public HideFlags hideFlags { get; set; }

		// As in the engine: a destroyed object equals null; live objects compare by reference.
		static bool Same(Object a, Object b) {
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return a.destroyed;
			if (aNull) return b.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !Same(o, null); }

		public override bool Equals(object other) {
			if (other != null && !(other is Object)) return false;
			return Same(this, (Object)other);
		}
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the current frame (or the next one, when called between frames).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if ((object)obj == null || obj.destroyed) return;
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			if ((object)obj == null) return;
			DestroyNow(obj);
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, true, position, rotation);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { GameObject.DestroyHierarchy(go); return; }
			if (obj is Transform) { Messages.LogError("Destroying the transform component is not allowed: " + obj.name); return; }
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb != null) mb.Teardown();
			ScriptableObject so = obj as ScriptableObject;
			if (so != null) {
				Messages.Call(so, Msg.OnDisable);
				Messages.Call(so, Msg.OnDestroy);
			}
			obj.destroyed = true;
			Component c = obj as Component;
			if (c != null && (object)c.go != null) c.go.components.Remove(c);
		}
	}
}
