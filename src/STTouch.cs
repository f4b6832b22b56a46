/*
 * Holds one pointer's state, which the proxies mutate in place and reuse. It also converts the
 * screen Position into density-independent units or world points, and every world helper except
 * the one taking a Camera uses SimplyTouch's MainCamera.
 */
using System;
using UnityEngine;

public class STTouch
{
	public int Index;
	public Vector2 Position;
	public Vector2 StartPosition;
	public STTouchState State;
	public int FramesDown;
	public bool Used;
	public int HolderLayer;

	public STTouch()
	{
		Index = 0;
		Position = Vector2.zero;
		// Starting at Release lets the mouse proxy turn the first button-down into a Press.
		State = STTouchState.Release;
		Used = false;
	}

	public Vector2 DIPos()
	{
		if (Screen.dpi == 0)
		{
			return Position;
		}

		// 160 dpi counts as one unit, so at 320 dpi (400, 200) becomes (200, 100).
		float pixelsPerUnit = Screen.dpi/160f;
		return new Vector2(Position.x/pixelsPerUnit, Position.y/pixelsPerUnit);
	}

	public Vector3 ScreenPositionAtDepth(Camera camera, float depth)
	{
		return camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, depth));
	}

	public Vector3 ScreenPositionAtDepth(float depth)
	{
		return SimplyTouch.Instance.MainCamera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, depth));
	}

	public Ray ToRay()
	{
		return SimplyTouch.Instance.MainCamera.ScreenPointToRay(Position);
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float depth)
	{
		// This plane faces +z through world z = depth, whereas ScreenPositionAtDepth treats depth
		// as distance from the camera.
		Plane plane = new Plane(Vector3.forward, new Vector3(0f, 0f, depth));
		
		Ray ray = SimplyTouch.Instance.MainCamera.ScreenPointToRay(Position);
		
		float rayDistance;
		plane.Raycast(ray, out rayDistance);
		
		return ray.GetPoint(rayDistance);		
	}

    public Vector3 ScreenPositionOnPlane(Plane plane)
    {
        Ray ray = SimplyTouch.Instance.MainCamera.ScreenPointToRay(Position);

        float rayDistance;
        plane.Raycast(ray, out rayDistance);

        return ray.GetPoint(rayDistance);
    }
}
