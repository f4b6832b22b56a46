using System;
using UnityEngine;

/// <summary>
/// One placed small plant. Once spawned it stands on the ground and is merged into its segment's
/// plant mesh.
/// </summary>
public class SubFoilageInstance : NatureObjectInstance
{
	public SubFoilageObject MasterObject;

	public SubFoilageInstance(SubFoilageObject obj, SubFoilageHabitat habitat, Vector3 position, Vector3 scale, float radius, Quaternion rotation, IntPtr collisionRefPtr)
		: base(position, scale, rotation, collisionRefPtr, radius)
	{
		MasterObject = obj;
	}

	/// <summary>
	/// Must run after the instance is added to its segment.
	/// </summary>
	public void Spawn()
	{
		UpdateDepth();
		if (Segment != null)
		{
			Segment.FrezzSubFoilage(this);
		}
	}

	/// <summary>
	/// Puts the plant back on the ground after the height map changed.
	/// </summary>
	public void UpdateDepth()
	{
		Positions.y = NatureLib._GetDepth(Positions.x, Positions.z);
		UpdateTransform();
		Mesh mesh = MasterObject.SharedMesh;
		Vector3 size = mesh != null ? Vec3.UnitaryMul(mesh.bounds.size, Scale) : Scale;
		CullingBounds = new Bounds(Positions + Vector3.up * size.y * 0.5f, size);
	}

	public override void Destroy()
	{
		if (Segment != null)
		{
			Segment.UnfrezzSubFoilage(this);
			Segment.RemoveSubFoilage(this);
		}
		base.Destroy();
	}
}
