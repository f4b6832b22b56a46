/*
 * Keeps a per-frame snapshot of the camera's position, forward vector and frustum planes, and
 * tests bounds, planes and circles against that snapshot. Start caches the Camera and Transform
 * and Update refreshes the snapshot, so the tests only work after the first Update.
 */
using UnityEngine;

public class CullableCamera : MonoBehaviour
{
	private Camera cam;

	private Plane[] frustumPlanes;

	private Transform trans;

	private Vector3 forward;

	public Vector3 Position;

	public bool CullRayEnable;

	public Ray CullRay;

	public float CullRayLength;

	private void Start()
	{
		cam = camera;
		trans = transform;
	}

	private void Update()
	{
		Position = trans.position;
		frustumPlanes = GeometryUtility.CalculateFrustumPlanes(cam);
		forward = trans.forward;
	}

	public bool CullTestBounds(ref Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);
	}

	public bool CullTestBounds(Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);
	}

	public bool CullTestPlane(ref Vector3 normal)
	{
		if (Vector3.Dot(forward, normal) < 0f)
		{
			return true;
		}
		return false;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawFrustum(Vector3.zero, camera.fieldOfView, camera.farClipPlane, camera.nearClipPlane, camera.aspect);
	}

	public bool CullCircle(Vector2 Position, float Radius)
	{
		// The 2D point maps to x and z at the camera's own height. The circle is culled only when
		// its center lies more than Radius behind some plane; for example, with Radius 2 a plane
		// distance of -3 returns false.
		Vector3 center = new Vector3(Position.x, trans.position.y, Position.y);
		foreach (Plane plane in frustumPlanes)
		{
			if (plane.GetDistanceToPoint(center) < -Radius && !plane.GetSide(center))
			{
				return false;
			}
		}
		return true;
	}
}
