/*
 * Holds the tree set and tuning values for one planting brush; GetRandomTree picks uniformly from
 * Trees, which must be non-empty.
 */
using UnityEngine;

public class TreeBrush : ScriptableObject
{
	public string Name;

	public TreeCategory BrushId;

	public NatureObject[] Trees;

	public AnimalPopulation animalPopulation;

	public float BrushRadius = 4f;

	public float BrushDelay = 0.1f;

	public float TreesMaxMaxGrowth = 1.1f;

	public float TreesMinMaxGrowth = 0.9f;

	public NatureObject GetRandomTree()
	{
		return Trees[Random.Range(0, Trees.Length)];
	}
}
