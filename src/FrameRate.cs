/*
 * Asks the engine to target 60 frames per second once this object wakes.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour {
	void Awake () {
		Application.targetFrameRate = 60;
	}
}
