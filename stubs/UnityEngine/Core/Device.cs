// Stand-in for the Unity engine: Screen, SystemInfo and QualitySettings (a fixed desktop machine).
using System;

namespace UnityEngine {
	public static class Screen {
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static float dpi { get; private set; }

		static Screen() { Reset(); }

		internal static void Reset() { width = 1024; height = 768; dpi = 160f; }
	}

	public static class SystemInfo {
		public static DeviceType deviceType { get; internal set; }
		public static string deviceModel { get; internal set; }
		public static string graphicsDeviceName { get; internal set; }
		public static int graphicsMemorySize { get; internal set; }
		public static int maxTextureSize { get; internal set; }
		public static int processorCount { get; internal set; }
		public static int systemMemorySize { get; internal set; }

		static SystemInfo() { Reset(); }

		internal static void Reset() {
			deviceType = DeviceType.Desktop;
			deviceModel = "Stand-in PC";
			graphicsDeviceName = "Stand-in GPU";
			graphicsMemorySize = 2048;
			maxTextureSize = 8192;
			processorCount = 4;
			systemMemorySize = 8192;
		}
	}

	public sealed class QualitySettings : Object {
		const int Levels = 6;
		static int level = Levels - 1;

		QualitySettings() {}

		public static int GetQualityLevel() { return level; }
		/// <summary>
		/// applyExpensiveChanges is ignored, and the index is clamped into a fixed six levels, 0 to
		/// 5. In Unity the number of levels comes from the project's quality settings.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(Levels - 1, index)); }

		internal static void Reset() { level = Levels - 1; }
	}
}
