// Stand-in for the Unity engine: MonoBehaviour (message life cycle, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, live;
		internal List<Coroutine> coroutines;
		internal MethodInfo[] messages;

		public MonoBehaviour() {}

		// The GameObject is (now) active in the hierarchy: Awake the first time, then OnEnable if enabled.
		internal void Activate() {
			if (destroyed || !go.activeInHierarchy) return;
			if (!awoken) {
				awoken = true;
				EngineHost.AddBehaviour(this);
				Messages.Call(this, Msg.Awake);
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (_enabled && !live) {
				live = true;
				Messages.Call(this, Msg.OnEnable);
			}
		}

		internal void Deactivate() {
			if (!live) return;
			live = false;
			Messages.Call(this, Msg.OnDisable);
		}

		internal override void EnabledChanged() {
			if (_enabled) { if (awoken) Activate(); }
			else Deactivate();
		}

		// Destroying the component alone.
		internal void Teardown() {
			Deactivate();
			StopAllCoroutines();
			if (awoken) { awoken = false; Messages.Call(this, Msg.OnDestroy); }
		}

		// Runs the enumerator at once up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new ArgumentNullException("routine");
			if (destroyed || !go.activeInHierarchy) {
				Messages.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			if (coroutines == null) coroutines = new List<Coroutine>();
			else coroutines.RemoveAll(x => x.done);
			coroutines.Add(c);
			EngineHost.coroutines.Add(c);
			c.Run();
			return c;
		}

		public void StopAllCoroutines() {
			if (coroutines == null) return;
			foreach (Coroutine c in coroutines) c.Stop();
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) {
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) {
				Messages.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = m, at = Time.timeAsDouble + time, frame = Time.frameCount });
		}
	}
}
