// Stand-in for the Unity engine: Application (running player, scene loading through EngineHost).
using System;

namespace UnityEngine {
	public static class Application {
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }

		static Application() { Reset(); }
		internal static void Reset() { targetFrameRate = -1; }

		// Progress climbs to 0.9 over a few frames and waits there for allowSceneActivation; the frame
		// after that, the scene is switched and the operation is done.
		public static AsyncOperation LoadLevelAsync(string name) {
			if (!EngineHost.HasScene(name)) {
				Messages.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.scene = name;
			EngineHost.loads.Add(op);
			return op;
		}
	}
}
