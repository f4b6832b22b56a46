/*
 * Static helpers for 2D vectors: converting to and from Vector3, building them from angles in
 * radians or random ranges, and component-wise math.
 */
using System;
using UnityEngine;

public static class Vec2 {

	public static Vector2 New(Vector3 v) {
		return(new Vector2(v.x, v.y));
	}
	
	/// <summary>
	/// Angle zero points along +y, with sine on x and cosine on y; e.g. r = PI/2 gives (1, 0).
	/// </summary>
	public static Vector2 Unit(float r) {
		return(new Vector2(Mathf.Sin(r), Mathf.Cos(r)));
	}
	
	public static Vector2 Unit(float r, float m) {
		return(new Vector2(Mathf.Sin(r)*m, Mathf.Cos(r)*m));
	}
	
	public static Vector2 Unit(float r, float x, float y) {
		return(new Vector2(Mathf.Sin(r)*x, Mathf.Cos(r)*y));
	}
	
	/// <summary>
	/// Measured from +x by Atan2, whereas Unit measures from +y, so Angle(Unit(r)) is PI/2 minus r.
	/// </summary>
	public static float Angle(Vector2 v) {
		return( Mathf.Atan2(v.y, v.x) );
	}
	
	public static Vector2 RandomRange(float a, float b) {
		return( new Vector2(UnityEngine.Random.Range(a,b),UnityEngine.Random.Range(a,b)) );
	}
	
	/// <summary>
	/// Uses Unity's integer Range, so b is excluded and components are whole numbers.
	/// </summary>
	public static Vector2 RandomRange(int a, int b) {
		return( new Vector2(UnityEngine.Random.Range(a,b),UnityEngine.Random.Range(a,b)) );
	}
	
	public static Vector2 Mul(Vector2 a, Vector2 b) {
		return(new Vector2(a.x*b.x, a.y*b.y));
	}
	
	public static Vector2 Swap(Vector2 v) {
		return(new Vector2(v.y, v.x));
	}
	
	public static Vector2 RandomRangeDonut(float range, float minDist) {
		float dist = UnityEngine.Random.Range(minDist,range);
		float ang = UnityEngine.Random.Range(0f, Mathf.PI*2);
		return new Vector2(Mathf.Sin(ang)*dist,Mathf.Cos(ang)*dist);
	}
	
	public static Vector2 XZ(Vector3 v) {
		return( new Vector2(v.x, v.z) );
	}
	
	public static Vector3 XYZ(this Vector2 v) {
		return( new Vector3(v.x,0, v.y) );
	}
}
