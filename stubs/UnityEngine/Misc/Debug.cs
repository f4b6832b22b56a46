// Stand-in for the Unity engine: Debug (log lines go to standard error; the debug drawing does nothing).
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }

		static void Write(string prefix, object message) {
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(prefix + text.Replace("\r", "").Replace('\n', ' '));
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) {}
	}
}
