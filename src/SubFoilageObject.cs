using UnityEngine;

/// <summary>
/// Shared settings for one kind of small plant: solid ones keep animals off, water plants grow only
/// between WaterDepth.x and WaterDepth.y below the water level.
/// </summary>
public class SubFoilageObject : NatureObject
{
	public bool Solid;

	public bool VisibleInOverView = true;

	public bool WaterFoilage;

	public Vector2 WaterDepth;

	/// <summary>
	/// The LOD mesh when asked for and present, otherwise the full one.
	/// </summary>
	public Mesh GetMesh(bool lod)
	{
		return lod && SharedLODMesh != null ? SharedLODMesh : SharedMesh;
	}
}
