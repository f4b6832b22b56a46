// Stand-in for the Unity engine: Input (mouse and keys, set by the host between frames).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static Vector3 mouse;
		static readonly bool[] buttons = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static readonly Touch[] noTouches = new Touch[0];

		public static Vector3 mousePosition { get { return mouse; } }

		static bool Button(bool[] set, int b) { return b >= 0 && b < set.Length && set[b]; }
		public static bool GetMouseButton(int button) { return Button(buttons, button); }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }

		// A desktop has no touches.
		public static Touch[] touches { get { return noTouches; } }

		internal static void SetMousePosition(Vector3 position) { mouse = position; }
		internal static void SetMouseButton(int button, bool down) { if (button >= 0 && button < buttons.Length) buttons[button] = down; }
		internal static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		// End of a frame: this frame's state becomes the previous one.
		internal static void EndFrame() {
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
		}

		internal static void Reset() {
			mouse = Vector3.zero;
			Array.Clear(buttons, 0, buttons.Length);
			keys.Clear();
			lastKeys.Clear();
		}
	}
}
