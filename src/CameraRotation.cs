using UnityEngine;

/// <summary>
/// The side the cameras look at the island from, shared by the overview and the zoom view: a camera
/// stands at (sin Rotation, cos Rotation) times its distance from the point it looks at, in the
/// ground plane. 0 puts the cameras on the +z side looking towards -z.
/// </summary>
public class CameraRotation : SingleBehaviour<CameraRotation>
{
	/// <summary>Radians.</summary>
	public float Rotation;
}
