/*
 * Three touch phases; Press is zero, though a new STTouch starts at Release.
 */
using UnityEngine;

public enum STTouchState {
	Press, Hold, Release
}
