// Stand-in for the Unity engine: EngineHost, the host's side (scenes, prefabs, the frame loop, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		internal struct Invocation {
			public MonoBehaviour owner;
			public MethodInfo method;
			public double at;
			public int frame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static double fixedTime;

		internal static readonly string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static float FrameTime { get; set; } = 1f / 30f;
		public static string ActiveScene { get; private set; }

		public static IEnumerable<GameObject> AllObjects {
			get { return objects.Where(g => !g.destroyed && !g.InPrefab).ToArray(); }
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		internal static bool HasScene(string name) { return name != null && scenes.ContainsKey(name); }

		// Destroys every existing GameObject (prefabs of the old scene too), then builds the scene.
		public static void LoadScene(string name) {
			Action build;
			if (name == null || !scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene registered as '" + name + "'.");
			DestroyAll();
			ActiveScene = name;
			// As when a scene file loads: the objects are made and set up first; then the assets wake,
			// then Awake/OnEnable run for the scene's active objects in the order they were made.
			loading = true;
			try { build(); } finally { loading = false; }
			foreach (ScriptableObject so in loadedAssets.ToArray()) ScriptableObject.Wake(so);
			loadedAssets.Clear();
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform.parentInternal == null) GameObject.ActivityChanged(g, false);
		}

		// True while a scene builder runs: nothing is active yet, and assets made then wake after it.
		internal static bool loading;
		internal static readonly List<ScriptableObject> loadedAssets = new List<ScriptableObject>();

		// Keeps go out of the loop: it is never active, so it gets no Awake or Update; Instantiate of it
		// gives an active copy. Best called before adding its components.
		public static void MakePrefab(GameObject go) {
			bool was = go.activeInHierarchy;
			go.prefab = true;
			GameObject.ActivityChanged(go, was);
		}

		public static void Step() {
			Time.Advance(FrameTime);
			Graphics.BeginFrame();
			GUI.BeginFrame();
			RunLoads();
			RunStarts();
			fixedTime = Math.Min(fixedTime + Time.deltaTime, 1.0 / 3.0);
			while (Time.fixedDeltaTime > 0f && fixedTime >= Time.fixedDeltaTime - 1e-6) {
				fixedTime -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try { CallAll(Msg.FixedUpdate); } finally { Time.inFixedStep = false; }
			}
			CallAll(Msg.Update);
			RunCoroutines(false);
			RunInvokes();
			Tick();
			CallAll(Msg.LateUpdate);
			CallAll(Msg.OnGUI);
			RunCoroutines(true);
			RunDestroys();
			Compact();
			Input.EndFrame();
		}

		// Frames of FrameTime until that much time has passed.
		public static void Run(float seconds) {
			for (double t = 0; t < seconds - 1e-6; t += FrameTime) Step();
		}

		public static void Reset() {
			DestroyAll();
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			invokes.Clear();
			loads.Clear();
			destroys.Clear();
			loadedAssets.Clear();
			loading = false;
			scenes.Clear();
			ActiveScene = null;
			fixedTime = 0;
			FrameTime = 1f / 30f;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			SystemInfo.Reset();
			QualitySettings.Reset();
			Application.Reset();
			Messages.Reset();
			Graphics.BeginFrame();
			GUI.BeginFrame();
		}

		internal static void AddBehaviour(MonoBehaviour mb) {
			behaviours.Add(mb);
			pendingStart.Add(mb);
		}

		internal static void ScheduleDestroy(Object obj, float delay) {
			destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
		}

		static void DestroyAll() {
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform.parentInternal == null) Object.DestroyNow(g);
			destroys.Clear();
			Compact();
		}

		// A scene load requested by LoadLevelAsync: progress to 0.9, then the switch once allowed.
		static void RunLoads() {
			foreach (AsyncOperation op in loads.ToArray()) {
				if (op.progress >= 0.9f && op.allowSceneActivation) {
					loads.Remove(op);
					LoadScene(op.scene);
					op.progress = 1f;
					op.isDone = true;
				} else {
					op.frames++;
					op.progress = Math.Min(0.9f, op.frames * 0.3f);
				}
			}
		}

		// Start, once, for every behaviour that is enabled and not started yet (also those made by a Start).
		static void RunStarts() {
			for (int round = 0; round < 100 && pendingStart.Count > 0; round++) {
				bool any = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray()) {
					if (mb.destroyed) { pendingStart.Remove(mb); continue; }
					if (!mb.live || mb.started) continue;
					pendingStart.Remove(mb);
					mb.started = true;
					any = true;
					IEnumerator routine = Messages.Call(mb, Msg.Start) as IEnumerator;
					if (routine != null && !mb.destroyed && mb.go.activeInHierarchy) mb.StartCoroutine(routine);
				}
				if (!any) break;
			}
		}

		static void CallAll(Msg msg) {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.live && !mb.destroyed) Messages.Call(mb, msg);
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed) { c.Stop(); continue; }
				if (endOfFrame ? c.endOfFrame : c.Ready) c.Run();
			}
		}

		static void RunInvokes() {
			if (invokes.Count == 0) return;
			double now = Time.timeAsDouble;
			foreach (Invocation inv in invokes.ToArray()) {
				if (inv.at > now + 1e-7 || inv.frame >= Time.frameCount) continue;
				invokes.Remove(inv);
				if (!inv.owner.destroyed) Messages.Invoke(inv.owner, inv.method);
			}
		}

		static void Tick() {
			float dt = Time.deltaTime;
			foreach (GameObject g in objects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) {
					if (c.destroyed) continue;
					Behaviour b = c as Behaviour;
					if (b != null && !b._enabled) continue;
					try { c.EngineTick(dt); }
					catch (Exception e) { Messages.LogException(e, c.GetType().Name + " (engine)"); }
				}
			}
		}

		static void RunDestroys() {
			if (destroys.Count == 0) return;
			double now = Time.timeAsDouble;
			List<Object> due = new List<Object>();
			destroys.RemoveAll(d => {
				if (d.Value > now + 1e-7) return false;
				due.Add(d.Key);
				return true;
			});
			foreach (Object o in due) Object.DestroyNow(o);
		}

		static void Compact() {
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			if (invokes.Count > 0) invokes.RemoveAll(i => i.owner.destroyed);
		}
	}
}
