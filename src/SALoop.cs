/*
 * Looping sound settings with fade-in and fade-out times in seconds.
 */
using System;
using UnityEngine;

public class SALoop : SABase {
	[Range(0.001f, 10)]
	public float LoopFallOff = 0.2f;
	[Range(0.001f, 10)]
	public float LoopFallIn = 0.2f;
}
