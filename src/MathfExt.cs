/// <summary>
/// Holds TAU, a full turn in radians, for angle math.
/// </summary>
public struct MathfExt {

	public static float TAU = 6.28318f;

}
