using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every living animal: spawns them for a population inside a habitat sphere, keeps their
/// collision handles, answers area and collision queries and switches them between the overview
/// and zoom versions. Also holds the art and timings the animals share.
/// </summary>
public class AnimalController : SingleBehaviour<AnimalController>
{
	public const float ANIMAL_SPAWN_RADIUS = 0.5f;

	public delegate void AnimalSpawnedHandler(AnimalCategory animal);
	public event AnimalSpawnedHandler OnAnimalSpawned;

	public AnimationCurve GrowCurve;
	public float GrowDuration = 1f;
	public AnimationCurve FullGrowCurve;
	public float FullGrowDuration = 0.5f;

	/// <summary>
	/// Seconds after the population last ate its loved food before its young animals feel hungry.
	/// </summary>
	public float HungerTime = 30f;

	public Shader AnimalShader;
	public Shader FadeAnimalShader;

	public Texture2D MushroomTexture;
	public Texture2D AcornTexture;
	public Texture2D BlueBerryTexture;
	public Texture2D RedBerryTexture;
	public Texture2D FishTexture;
	public Texture2D SurpriseTexture;
	public Mesh ThoughtModel;

	public GameObject TrailPrefab;

	const float TRAIL_DURATION = 0.8f;
	const int SPAWN_TRIES = 10;
	/// <summary>
	/// A new animal gets free ground within this distance of the spot that asked for it.
	/// </summary>
	const float SPAWN_DISTANCE = 4f;

	private List<AnimalObjectInstance> animals = new List<AnimalObjectInstance>();
	private NatureLib.CollisionConfig animalConfig;
	private NatureController nc;
	private Transform trans;

	void Start()
	{
		trans = transform;
		nc = NatureController.Instance;
		animalConfig = new NatureLib.CollisionConfig();
		animalConfig.mask = CollisionMask.Animal;
	}

	/// <summary>
	/// Spawns one animal of the population on free land within the sphere, near mapPos. Returns
	/// null when the sphere is full or no free spot is found.
	/// </summary>
	public AnimalObjectInstance SpawnAnimal(AnimalPopulationInstance population, BioSphere sphere, Vector3 mapPos)
	{
		AnimalPopulation master = population.MasterPopulation;
		int inSphere = 0, selfInSphere = 0;
		foreach (var a in GetAnimalsInArea(sphere.Position, sphere.Radius))
		{
			inSphere++;
			if (a.PopulationInstance == population)
			{
				selfInSphere++;
			}
		}
		if (inSphere >= master.MaxPopulationDensity || selfInSphere >= master.MaxSelfPopulationDensity)
		{
			return null;
		}

		Vector2 pos;
		if (!FindSpawnPosition(sphere, new Vector2(mapPos.x, mapPos.z), out pos))
		{
			return null;
		}

		IntPtr collisionPtr;
		NatureLib.PlaceCollision(pos, ANIMAL_SPAWN_RADIUS, out collisionPtr, ref animalConfig);

		float depth = NatureLib.GetDepth(pos);
		Vector3 position = new Vector3(pos.x, depth, pos.y);
		AnimalGameObject prefab = master.GetRandomAnimal();
		GameObject go = (GameObject)Instantiate(prefab.gameObject, position, Quaternion.identity);
		go.transform.parent = trans;
		AnimalGameObject animal = go.GetComponent<AnimalGameObject>();

		var instance = new AnimalObjectInstance(animal, population, sphere, collisionPtr, pos);
		animals.Add(instance);

		// Snowy ground gives the polar coat; otherwise a population may roll for its variant.
		if (master.CanBePolar && depth > nc.MountainLevel)
		{
			instance.MakePolar();
		}
		else if (master.UsesVariant && UnityEngine.Random.Range(0f, 1f) < master.VariantChance)
		{
			instance.MakeVariant();
		}

		// The first animal of a population marks its arrival with a boom.
		if (!population.HasBeenActivated)
		{
			population.HasBeenActivated = true;
			HabitatBoom.Instance.Fire(position);
		}
		AnimalTrail.MakeTrails(mapPos, position, TRAIL_DURATION);
		BoomEffect.Instance.Fire(position, TRAIL_DURATION);

		if (OnAnimalSpawned != null)
		{
			OnAnimalSpawned(animal.AnimalCategory);
		}
		return instance;
	}

	bool FindSpawnPosition(BioSphere sphere, Vector2 near, out Vector2 pos)
	{
		int mask = CollisionMask.TreeStem | CollisionMask.Animal | CollisionMask.SolidSubFoilage | CollisionMask.Nest;
		for (int i = 0; i < SPAWN_TRIES; i++)
		{
			pos = near + Vec2.RandomRangeDonut(SPAWN_DISTANCE, 0);
			if (!sphere.HitTest(pos) || !nc.IsSafePos(pos, ANIMAL_SPAWN_RADIUS))
			{
				continue;
			}
			if (NatureLib.GetDepth(pos) >= nc.WaterLevel && !NatureLib.TestCollisionMasked(pos, ANIMAL_SPAWN_RADIUS, mask))
			{
				return true;
			}
		}
		pos = Vector2.zero;
		return false;
	}

	public void RemoveAnimal(AnimalObjectInstance animal)
	{
		animals.Remove(animal);
		animal.Destroy();
	}

	public List<AnimalObjectInstance> GetAnimalsInArea(Vector2 position, float radius)
	{
		var result = new List<AnimalObjectInstance>();
		float r2 = radius * radius;
		foreach (var a in animals)
		{
			if ((a.CollisionPosition - position).sqrMagnitude <= r2)
			{
				result.Add(a);
			}
		}
		return result;
	}

	/// <summary>
	/// Walkers bump into stems, solid plants, nests and other animals; flyers pass over everything.
	/// </summary>
	public int GetCollsionFilter(bool isFlying)
	{
		return isFlying ? 0 : CollisionMask.TreeStem | CollisionMask.Animal | CollisionMask.SolidSubFoilage | CollisionMask.Nest;
	}

	public int TestAllCollisions(Vector2 position, float radius, bool isFlying)
	{
		return NatureLib.TestAllCollisionsMasked(position, radius, GetCollsionFilter(isFlying));
	}

	public void ShowOverViewAnimals()
	{
		foreach (var a in animals)
		{
			a.ShowOverViewVersion();
		}
	}

	public void ShowZoomViewAnimals()
	{
		foreach (var a in animals)
		{
			a.ShowZoomViewVersion();
		}
	}
}
