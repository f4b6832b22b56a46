/*
 * Builds a grid of BioSphere regions over the nature area and keeps re-evaluating them against the
 * shared animal population instances and sub-foliage habitats. Start lays out the spheres, wraps
 * each AnimalPopulation asset in a runtime instance, starts every sphere and schedules one full
 * evaluation pass after 0.2 seconds. Update then evaluates one random sphere per interval.
 * SpawnAnimals routes a spawn at a map position to the matching population instance and to the
 * spheres whose hit test accepts that position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BioGrid : SingleBehaviour<BioGrid>
{
    public int SphereCount = 10;
    public int MaxFoodPerSphere = 2;
    public float evaluateInterval = 0.01f;

    public AnimalPopulation[] AnimalPopulations;
    public SubFoilageHabitat[] SubFoilageHabitats;

    private AnimalPopulationInstance[] Populations;


    private BioSphere[] spheres;

    private float evaluateTimer;

    private List<BioSphere> bioSpheres,activeList,inactiveList;

    void Start () {
        // Spheres sit on a lattice of SphereCount points per side spanning the whole Size, plus
        // one at the centre of each cell; with Size 90 and SphereCount 10, dist is 10, offset is 5
        // and the array holds 100 + 81 = 181 spheres.
        float dist = NatureController.Instance.Size/(SphereCount-1);
        float offset = dist*0.5f;

        int max = SphereCount - 1;
        int index = 0;

        spheres = new BioSphere[max * max + SphereCount * SphereCount];

        Vector2 pos = Vector2.zero;
        for (int y = 0; y < SphereCount; y++)
        {
            pos.y = y * dist;

            bool vSide = y != 0 && y != max;

            for (int x = 0; x < SphereCount; x++)
            {
                pos.x = x*dist;

                // The last flag is false only for lattice spheres on the outer border; every
                // cell-centre sphere in the second loop gets true.
                spheres[index++] = new BioSphere(pos, offset, MaxFoodPerSphere, x != 0 && x != max && vSide);
            }
        }

        for (int y = 0; y < max; y++)
        {
            pos.y = offset+y * dist;

            for (int x = 0; x < max; x++)
            {
                pos.x = offset+x * dist;

                spheres[index++] = new BioSphere(pos, offset, MaxFoodPerSphere, true);
            }
        }

        bioSpheres = new List<BioSphere>(spheres);
        activeList = new List<BioSphere>(spheres);
        inactiveList = new List<BioSphere> ();

		Populations = new AnimalPopulationInstance[AnimalPopulations.Length];
		for (int i = 0; i < AnimalPopulations.Length; i ++) {
			Populations [i] = new AnimalPopulationInstance (AnimalPopulations [i]);
		}

		// Starting the timer at the interval makes the first Update evaluate a sphere at once.
		evaluateTimer = evaluateInterval;

        foreach(BioSphere sphere in spheres){
            sphere.Start();
        }

        StartCoroutine(FirstEval());
    }

    IEnumerator FirstEval () {

        yield return new WaitForSeconds (0.2f);

        foreach (BioSphere bs in bioSpheres) {
            bs.Evaluate (ref Populations, ref SubFoilageHabitats);
        }
    }
	
	void Update () {
        evaluateTimer += Time.deltaTime;

        if (evaluateTimer >= evaluateInterval) {
            evaluateTimer = 0;
            // Each evaluated sphere moves to inactiveList, and once activeList empties the two
            // lists swap, so every sphere is evaluated once per round, in random order, before any
            // repeats.
            int index = UnityEngine.Random.Range(0, activeList.Count);

            BioSphere sphere = activeList[index];

            sphere.Evaluate (ref Populations, ref SubFoilageHabitats);

            Debug.DrawLine(new Vector3(sphere.Position.x, 0, sphere.Position.y), new Vector3(sphere.Position.x, 20, sphere.Position.y), Color.red, 0.2f);

            activeList.RemoveAt (index);
            inactiveList.Add (sphere);

            if (activeList.Count == 0) {
                var temp = activeList;
                activeList = inactiveList;
                inactiveList = temp;
            }
        }   
	}

	internal void SpawnAnimals (Vector3 mapPos, AnimalPopulation animalPopulation){

		AnimalPopulationInstance apInstance = null;
		// Only the first instance built from the given asset is counted and used; an asset with no
		// instance spawns nothing.
		foreach (AnimalPopulationInstance api in Populations) {
			if (api.MasterPopulation == animalPopulation) {
				apInstance = api;
				api.TreeCount ++;
				break;
			}
		}

		if (apInstance == null) {
			return;
		}
			
		Vector2 pos = new Vector2 (mapPos.x, mapPos.z);
		foreach (var sphere in bioSpheres) {
			if (sphere.HitTest (pos)) {
				sphere.SpawnAnimals (apInstance,mapPos);
			}
		}
	}
}
