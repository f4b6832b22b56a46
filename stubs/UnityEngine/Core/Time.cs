// Stand-in for the Unity engine: Time (advanced by EngineHost's frame loop).
using System;

namespace UnityEngine {
	public static class Time {
		static double now;
		static float frameDelta;
		internal static bool inFixedStep;

		public static float time { get { return (float)now; } }
		internal static double timeAsDouble { get { return now; } }
		// During FixedUpdate this is the fixed step, as in the engine.
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get; set; }
		public static int frameCount { get; private set; }

		static float scale = 1f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

		static Time() { Reset(); }

		internal static void Advance(float dt) {
			frameDelta = dt * scale;
			now += frameDelta;
			frameCount++;
		}

		internal static void Reset() {
			now = 0;
			frameDelta = 0f;
			frameCount = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}
}
