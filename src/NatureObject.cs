/*
 * Asset describing one nature object kind: category, radius, meshes, stem size and bird
 * placements.
 */
using UnityEngine;

public class NatureObject : ScriptableObject
{
	public NatureObjectCategory Category;

	public float Radius = 1f;

	public Mesh SharedMesh;

	public Mesh SharedLODMesh;

	public Mesh SharedShadowMesh;

	public float StemLength;

	public float StemRadius = 1f;

	public Transform[] BirdPlacements;
}
