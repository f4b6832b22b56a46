// Stand-in for the Unity engine: GameObject (components, activation, hierarchy destruction).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public sealed class GameObject : Object {
		// The GameObject whose component is being constructed, so that constructors already see it.
		[ThreadStatic] internal static GameObject constructing;

		internal readonly List<Component> components = new List<Component>();
		readonly Transform _transform;
		internal bool _activeSelf = true;
		internal bool prefab;

		public int layer { get; set; }
		public string tag { get; set; }
		public bool isStatic { get; set; }

		public GameObject(string name) {
			this.name = name;
			tag = "Untagged";
			_transform = (Transform)CreateComponent(typeof(Transform));
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }

		internal GameObject ParentObject {
			get { Transform p = _transform.parentInternal; return (object)p == null ? null : p.go; }
		}

		public bool activeInHierarchy {
			get {
				if (destroyed || EngineHost.loading) return false;
				for (GameObject g = this; g != null; g = g.ParentObject)
					if (!g._activeSelf || g.prefab) return false;
				return true;
			}
		}

		// Active flags up the chain, prefab or not (what GetComponentsInChildren looks at).
		internal bool ActiveChain {
			get {
				for (GameObject g = this; g != null; g = g.ParentObject) if (!g._activeSelf) return false;
				return true;
			}
		}

		internal bool InPrefab {
			get {
				for (GameObject g = this; g != null; g = g.ParentObject) if (g.prefab) return true;
				return false;
			}
		}

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			ActivityChanged(this, was);
		}

		// Runs Awake/OnEnable or OnDisable over the subtree when its activeInHierarchy changed.
		internal static void ActivityChanged(GameObject root, bool was) {
			bool now = root.activeInHierarchy;
			if (was == now) return;
			List<GameObject> list = new List<GameObject>();
			Collect(root, list, true);
			foreach (GameObject g in list) {
				foreach (Component c in g.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (now) mb.Activate();
					else { mb.Deactivate(); mb.StopAllCoroutines(); }
				}
			}
		}

		// root, then its descendants depth first (only the active-self ones when activeOnly).
		internal static void Collect(GameObject root, List<GameObject> list, bool activeOnly) {
			list.Add(root);
			foreach (Transform child in root._transform.children)
				if (!activeOnly || child.go._activeSelf) Collect(child.go, list, activeOnly);
		}

		internal static void DestroyHierarchy(GameObject go) {
			List<GameObject> all = new List<GameObject>();
			Collect(go, all, false);
			foreach (GameObject g in all) {
				foreach (Component c in g.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) { mb.Deactivate(); mb.StopAllCoroutines(); }
				}
			}
			foreach (GameObject g in all) {
				foreach (Component c in g.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed) { mb.awoken = false; Messages.Call(mb, Msg.OnDestroy); }
				}
			}
			foreach (GameObject g in all) {
				if (g.destroyed) continue;
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			Transform p = go._transform.parentInternal;
			if ((object)p != null) { p.children.Remove(go._transform); go._transform.parentInternal = null; }
		}

		internal Component CreateComponent(Type type) {
			GameObject prev = constructing;
			constructing = this;
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				throw;
			} finally {
				constructing = prev;
			}
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) {
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent: not a component type: " + componentType);
			if (componentType == typeof(Transform)) return _transform;
			// Only the first type a RequireComponent names is added here, while Unity also adds
			// its second and third types.
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			// Unity refuses a second copy of a type marked DisallowMultipleComponent; this stub
			// adds another copy each time.
			Component c = CreateComponent(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) mb.Activate();
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T && !c.destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			if (includeInactive || ActiveChain) {
				List<GameObject> objs = new List<GameObject>();
				Collect(this, objs, !includeInactive);
				foreach (GameObject g in objs)
					foreach (Component c in g.components) if (c is T && !c.destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
