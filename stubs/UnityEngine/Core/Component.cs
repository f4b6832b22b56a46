// Stand-in for the Unity engine: Component and Behaviour.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public Component() { go = GameObject.constructing; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.transform; } }

		internal override string GetName() { return (object)go == null ? base.GetName() : go.name; }
		internal override void SetName(string value) { if ((object)go == null) base.SetName(value); else go.name = value; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		// The old shortcuts the game still calls.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// Called once a frame (after Update and coroutines, before LateUpdate) while the GameObject is
		// active (and, for a Behaviour, enabled).
		internal virtual void EngineTick(float deltaTime) {}
	}

	public class Behaviour : Component {
		internal bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged() {}

	}
}
