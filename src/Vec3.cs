/*
 * Static Vector3 helpers. FromTo and Distance ignore height, while FromAngle and RandomRangeDonut
 * return points on the y = 0 plane.
 */
using System;
using UnityEngine;

public static class Vec3
{
	public static Vector3 New(Vector2 v, float z = 0f)
	{
		return new Vector3 (v.x, v.y, z);
	}

	public static Vector3 New(Vector3 v, float z)
	{
		return new Vector3 (v.x, v.y, z);
	}

	public static Vector3 Uniform(float v)
	{
		return new Vector3 (v, v, v);
	}

	public static Vector3 AddToZ(Vector3 v, float z)
	{
		return new Vector3 (v.x, v.y, v.z + z);
	}

	public static Vector3 AddToY(Vector3 v, float y)
	{
		return new Vector3 (v.x, v.y + y, v.z);
	}

	/// <summary>
	/// Gives a flattened, unnormalized direction: from (0,5,0) to (3,1,4) the result is (3,0,4).
	/// </summary>
	public static Vector3 FromTo (Vector3 from, Vector3 to)
	{
		Vector3 dir = to - from;
		dir.y = 0;
		return dir;
	}

	/// <summary>
	/// Component-wise product: (1,2,3) and (4,5,6) give (4,10,18).
	/// </summary>
	public static Vector3 UnitaryMul(Vector3 v, Vector3 w)
	{
		return new Vector3 (v.x * w.x, v.y * w.y, v.z * w.z);
	}

	public static Vector2 XZ(this Vector3 a)
	{
		return new Vector2 (a.x, a.z);
	}

	/// <summary>
	/// Measures horizontal distance only, so (0,0,0) to (3,10,4) is 5.
	/// </summary>
	public static float Distance(Vector3 a, Vector3 b)
	{
		var diff = b - a;
		diff.y = 0f;
		return diff.magnitude;
	}

	/// <summary>
	/// Angle is in degrees from +z toward +x: 0 gives (0,0,1) and 90 gives (1,0,0).
	/// </summary>
	public static Vector3 FromAngle(float angle)
	{
		float angle1 = (Mathf.Deg2Rad * angle);
		return new Vector3 (Mathf.Sin (angle1), 0f, Mathf.Cos (angle1));
	}

	public static Vector3 RandomRange(float a, float b)
	{
		return new Vector3 (UnityEngine.Random.Range (a, b), UnityEngine.Random.Range (a, b), UnityEngine.Random.Range (a, b));
	}

	/// <summary>
	/// Unity's int Range excludes the max, so RandomRange(0, 3) yields components of 0, 1 or 2.
	/// </summary>
	public static Vector3 RandomRange(int a, int b)
	{
		return new Vector3 (UnityEngine.Random.Range (a, b), UnityEngine.Random.Range (a, b), UnityEngine.Random.Range (a, b));
	}

	public static Vector3 RandomRangeDonut(float range, float minDist)
	{
		// Distance is uniform over [minDist, range], so points cluster toward the inner edge
		// rather than spreading evenly by area.
		float dist = UnityEngine.Random.Range (minDist, range);
		float angle = UnityEngine.Random.Range (0f, 2 * Mathf.PI);
		return new Vector3 (Mathf.Sin (angle) * dist, 0f, Mathf.Cos (angle) * dist);
	}

	public static void Print(Vector3[] vectors)
	{
		string s = "Vector3 Length: " + vectors.Length + "\n";
		foreach (Vector3 v in vectors)
		{
			s += "( " + v.x + " , " + v.y + " , " + v.z + " ) ";
		}
		Debug.Log(s);
	}
}
