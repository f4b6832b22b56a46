using UnityEngine;

/// <summary>
/// A plant habitat: where its HabitatSO mix fits, a BioSphere grows PlantsPerSphere of these plants
/// and lets their food grow beside them.
/// </summary>
public class SubFoilageHabitat : HabitatSO
{
	public SubFoilageObject[] Plants;

	public FoodGameObject[] Food;

	public int PlantsPerSphere = 3;

	public Vector2 ScaleRange = Vector2.one;
}
