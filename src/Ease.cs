/*
 * Each function maps elapsed time t of a tween lasting d to a value that starts at b and moves by
 * c, reaching b + c at t = d.
 */
using UnityEngine;

/// <summary>
/// Easing functions of the EaseDelegate shape: time t, start b, change c and duration d.
/// </summary>
public static class Ease {

	const float BACK_OVERSHOOT = 1.70158f;

	/// <summary>
	/// Dips below b before rising: at t = 0.5 of d it gives c * 0.25 * (1.351 - 1.702), about
	/// -0.088c.
	/// </summary>
	public static float BackEaseIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t * ((BACK_OVERSHOOT + 1) * t - BACK_OVERSHOOT) + b;
	}

	public static float BackEaseOut(float t, float b, float c, float d) {
		t = t / d - 1;
		return c * (t * t * ((BACK_OVERSHOOT + 1) * t + BACK_OVERSHOOT) + 1) + b;
	}

	/// <summary>
	/// t must stay within 0..d, or the square root gets a negative argument.
	/// </summary>
	public static float CircEaseIn(float t, float b, float c, float d) {
		t /= d;
		return -c * (Mathf.Sqrt(1 - t * t) - 1) + b;
	}

	public static float CircEaseOut(float t, float b, float c, float d) {
		t = t / d - 1;
		return c * Mathf.Sqrt(1 - t * t) + b;
	}

	/// <summary>
	/// At t = d the power term would still be c * 2^-10 short, so that case returns b + c exactly.
	/// </summary>
	public static float ExpoEaseOut(float t, float b, float c, float d) {
		return t >= d ? b + c : c * (1 - Mathf.Pow(2, -10 * t / d)) + b;
	}

	public static float QuadEaseOut(float t, float b, float c, float d) {
		t /= d;
		return -c * t * (t - 2) + b;
	}

	public static float QuintEaseIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t * t * t * t + b;
	}

	public static float QuintEaseOut(float t, float b, float c, float d) {
		t = t / d - 1;
		return c * (t * t * t * t * t + 1) + b;
	}

	public static float SineEaseIn(float t, float b, float c, float d) {
		return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b;
	}

	public static float SineEaseOut(float t, float b, float c, float d) {
		return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b;
	}
}
