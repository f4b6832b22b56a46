/*
 * Holds the runtime state of one population: its available biospheres, living animals, tree
 * counter and spawn timing. Changes to biospheres are passed on to every animal, and CanSpawn
 * gates spawning on trees, elapsed time and the cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalPopulationInstance {
	
	public AnimalPopulation MasterPopulation;
	public List<BioSphere> AvailableBioSpheres;
	public List<AnimalObjectInstance> Animals;
	private float lastSpawnTime;
	
	public bool HasBeenActivated;
	public int TreeCount;
	private int treeLimit;
	public float LastFavTime = -9999;
	
	public AnimalPopulationInstance (AnimalPopulation masterPopulation)
	{
		MasterPopulation = masterPopulation;
		AvailableBioSpheres = new List<BioSphere>();
		Animals = new List<AnimalObjectInstance>();
		
	}
	public void RemoveBioSphere (BioSphere bioSphere)
	{			
		// The sphere is removed before the animals are notified, so their closest-sphere search
		// cannot pick it again.
		AvailableBioSpheres.Remove(bioSphere);	
		foreach (AnimalObjectInstance instance in Animals)
		{
			instance.OnBioSphereRemoved(bioSphere);
		}
	}

	public void AddBioSphere (BioSphere bioSphere)
	{		
		AvailableBioSpheres.Add(bioSphere);		
		foreach (AnimalObjectInstance instance in Animals)
		{
			instance.OnBioSphereAdded(bioSphere);
		}
	}
	
	
	public bool CanSpawn()
	{
		// Needs more trees than TreeDelayBase + Animals.Count * TreeDelayMultiplier. For example,
		// with base 1, multiplier 1 and 3 animals, TreeCount must reach 5.
		if (TreeCount <= MasterPopulation.TreeDelayBase + Animals.Count * MasterPopulation.TreeDelayMultiplier)
		{
			return false;
		}
		if (Time.time - lastSpawnTime <= MasterPopulation.MinimumSpawnDelay)
		{	
			return false;
		}
		if (Animals.Count >= MasterPopulation.MaxPopulation)
		{
			return false;
		}
		return true;
	}
	
	public void OnSpawn()
	{
		lastSpawnTime = Time.time;
		// Resets the tree counter, so each spawn needs fresh trees.
		TreeCount = 0;
	}
	
	public BioSphere FindClosestBioAvalibleBioSphere(Vector2 pos)
	{
		// Compares squared distances, so only spheres closer than about 316 units (the square root
		// of 99999) can be found; it returns null otherwise or when the list is empty.
		float r = 99999;
		BioSphere found = null;
		foreach (BioSphere sphere in AvailableBioSpheres)
		{
			float d = (sphere.Position - pos).sqrMagnitude;
			if (d < r)
			{
				found = sphere;
				r = d;
			}
		}
		return found;
	}

}
