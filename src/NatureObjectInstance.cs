/*
 * Places one nature object and registers its collision through the base class at the XZ of its
 * position. It keeps a CombineInstance whose matrix UpdateTransform builds from position, rotation
 * and scale.
 */
using System;
using UnityEngine;

public class NatureObjectInstance : CollisionRefObject
{
	public Vector3 Positions;

	public Quaternion Rotation;

	public Vector3 Scale;

	public CombineInstance MeshCombineInstance;

	public NatureSegment Segment;

	public bool HasFrozzen;

	public Bounds CullingBounds;

	public NatureObjectInstance(Vector3 positions, Vector3 scale, Quaternion rotation, IntPtr collsionRefPtr, float radius)
		: base(collsionRefPtr, radius, Vec2.XZ(positions))
	{
		Positions = positions;
		Rotation = rotation;
		Scale = scale;
		MeshCombineInstance = default(CombineInstance);
		UpdateTransform();
	}

	public virtual void UpdateTransform()
	{
		// Call again after changing Positions, Rotation or Scale, because nothing else refreshes
		// this matrix.
		MeshCombineInstance.transform = Matrix4x4.TRS(Positions, Rotation, Scale);
	}

	public virtual bool Update()
	{
		return true;
	}

	public virtual void Destroy()
	{
		MeshCombineInstance.mesh = null;
		base.Destroy();
	}
}
