/*
 * Holds designer settings for one species population: its prefabs, population and density caps,
 * spawn timing, tree requirements and variant options.
 */
using UnityEngine;

public class AnimalPopulation : HabitatSO {
	public string Name;
	public AnimalGameObject[] Animals;
	public int MaxPopulation = 10;
	public int MaxSelfPopulationDensity = 10;
	public int MaxPopulationDensity = 10;
	public float MinimumSpawnDelay = 1;
	
	public bool CanBePolar;
	public bool UsesVariant;
	[PercentRange(0,1)]
	public float VariantChance;
	public int TreeDelayBase = 1;
	public int TreeDelayMultiplier = 1;
	
	public AnimalGameObject GetRandomAnimal()
	{
		// Integer Random.Range excludes the upper bound, so every array index can be chosen with
		// equal odds.
		return Animals[Random.Range(0,Animals.Length)];
	}
}
