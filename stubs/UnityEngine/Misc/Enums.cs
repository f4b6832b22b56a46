// Stand-in for the Unity engine: the enums the game and the start use.
using System;

namespace UnityEngine {
	public enum DeviceType { Handheld, Desktop }

	[Flags]
	public enum HideFlags {
		HideAndDontSave = 61
	}

	/// <summary>A handful of keys, with the engine's numbers.</summary>
	public enum KeyCode {
		Escape = 27,
		LeftAlt = 308
	}

	public enum LightShadows { None, Soft }

	public enum SpriteAlignment {
		Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom
	}

	public enum TextAnchor {
		UpperLeft, UpperRight
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum AudioRolloffMode { Logarithmic }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	/// <summary>The iOS device enum of Unity 3/4: only the type is named, none of its values.</summary>
	public enum iPhoneGeneration {
	}
}
