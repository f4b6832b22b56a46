// Stand-in for the Unity engine: the enums the game and the start use.
using System;

namespace UnityEngine {
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	[Flags]
	public enum HideFlags {
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	/// <summary>A handful of keys, with the engine's numbers.</summary>
	public enum KeyCode {
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum LightShadows { None, Hard, Soft }

	public enum SpriteAlignment {
		Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom
	}

	public enum TextAnchor {
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	/// <summary>The iOS device list of Unity 3/4.</summary>
	public enum iPhoneGeneration {
		Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4,
		iPodTouch4Gen, iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen, iPhone5C,
		iPhone5S, iPad5Gen, iPadMini2Gen, iPhoneUnknown, iPadUnknown, iPodTouchUnknown
	}
}
