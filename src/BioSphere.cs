using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One habitat circle of the BioGrid. Evaluate measures the ground and trees inside it and offers
/// the circle to every population and plant habitat whose HabitatSO it fits; each percentage there
/// is the least share the habitat needs (0 needs nothing) and GeneralTreeDensity bounds the mean
/// tree density.
/// </summary>
public class BioSphere
{
	/// <summary>
	/// Ground samples per side of the square around the circle; only those inside the circle and
	/// the map count.
	/// </summary>
	const int SAMPLES = 8;
	const int PLACE_TRIES = 4;

	public Vector2 Position;
	public float Radius;

	int maxFood;
	bool interior;
	NatureController nc;

	float water, mid, mountain, withTrees, empty, meanDensity;
	float[] treeShares = new float[5];

	Dictionary<SubFoilageHabitat, List<SubFoilageInstance>> plants;
	List<FoodGameObject> food;

	public BioSphere(Vector2 position, float radius, int maxFood, bool interior)
	{
		Position = position;
		Radius = radius;
		this.maxFood = maxFood;
		this.interior = interior;
	}

	public void Start()
	{
		nc = NatureController.Instance;
		plants = new Dictionary<SubFoilageHabitat, List<SubFoilageInstance>>();
		food = new List<FoodGameObject>();
	}

	public bool HitTest(Vector2 pos)
	{
		return (pos - Position).sqrMagnitude <= Radius * Radius;
	}

	/// <summary>
	/// Only spheres inside the map border spawn, and only for populations that live here.
	/// </summary>
	public void SpawnAnimals(AnimalPopulationInstance population, Vector3 mapPos)
	{
		if (!interior || !population.AvailableBioSpheres.Contains(this) || !population.CanSpawn())
		{
			return;
		}
		if (AnimalController.Instance.SpawnAnimal(population, this, mapPos) != null)
		{
			population.OnSpawn();
		}
	}

	public void Evaluate(ref AnimalPopulationInstance[] populations, ref SubFoilageHabitat[] habitats)
	{
		Measure();

		foreach (var population in populations)
		{
			bool fits = Fits(population.MasterPopulation);
			bool listed = population.AvailableBioSpheres.Contains(this);
			if (fits && !listed)
			{
				population.AddBioSphere(this);
			}
			else if (!fits && listed)
			{
				population.RemoveBioSphere(this);
			}
		}

		food.RemoveAll(f => f == null || f.Dying);
		foreach (var habitat in habitats)
		{
			List<SubFoilageInstance> grown;
			if (!plants.TryGetValue(habitat, out grown))
			{
				grown = new List<SubFoilageInstance>();
				plants[habitat] = grown;
			}
			if (Fits(habitat))
			{
				Grow(habitat, grown);
			}
			else
			{
				foreach (var plant in grown)
				{
					SubFoilageController.Instance.Remove(plant);
				}
				grown.Clear();
			}
		}
	}

	/// <summary>
	/// Tops the habitat's plants up to PlantsPerSphere and its food up to the sphere's maxFood,
	/// food growing beside one of the plants.
	/// </summary>
	void Grow(SubFoilageHabitat habitat, List<SubFoilageInstance> grown)
	{
		var controller = SubFoilageController.Instance;
		if (habitat.Plants.Length > 0)
		{
			for (int i = 0; i < PLACE_TRIES && grown.Count < habitat.PlantsPerSphere; i++)
			{
				var obj = habitat.Plants[Random.Range(0, habitat.Plants.Length)];
				var plant = controller.SpawnSubFoilage(habitat, obj, RandomPoint(), Random.Range(habitat.ScaleRange.x, habitat.ScaleRange.y));
				if (plant != null)
				{
					grown.Add(plant);
				}
			}
		}
		if (habitat.Food.Length == 0)
		{
			return;
		}
		for (int i = 0; i < PLACE_TRIES && food.Count < maxFood; i++)
		{
			var prefab = habitat.Food[Random.Range(0, habitat.Food.Length)];
			Vector2 pos = RandomPoint();
			if (grown.Count > 0)
			{
				var plant = grown[Random.Range(0, grown.Count)];
				pos = plant.CollisionPosition + Vec2.Unit(Random.Range(0f, Mathf.PI * 2), plant.CollisionRadius + prefab.Radius + 0.1f);
			}
			var f = controller.SpawnFood(prefab, pos, this, habitat);
			if (f != null)
			{
				food.Add(f);
			}
		}
	}

	Vector2 RandomPoint()
	{
		return Position + Vec2.RandomRangeDonut(Radius, 0);
	}

	bool Fits(HabitatSO h)
	{
		return water >= h.WaterPercent && mid >= h.MidPercent && mountain >= h.MountainPercent
			&& treeShares[(int)TreeCategory.Birch] >= h.BirchPercent && treeShares[(int)TreeCategory.Pine] >= h.PinePercent
			&& treeShares[(int)TreeCategory.Spruce] >= h.SprucePercent && treeShares[(int)TreeCategory.Alder] >= h.AlderPercent
			&& treeShares[(int)TreeCategory.Oak] >= h.OakPercent
			&& withTrees >= h.TreePercent && empty >= h.EmptyPercent
			&& meanDensity >= h.GeneralTreeDensity.x && meanDensity <= h.GeneralTreeDensity.y;
	}

	/// <summary>
	/// Shares of the sampled ground: under the water level, over the mountain level, between, under
	/// a tree crown and dry without one; then the share of each tree kind among the trees in the
	/// circle and their mean Density.
	/// </summary>
	void Measure()
	{
		int total = 0, w = 0, m = 0, t = 0, e = 0;
		float step = Radius * 2 / SAMPLES;
		for (int y = 0; y < SAMPLES; y++)
		{
			for (int x = 0; x < SAMPLES; x++)
			{
				var p = new Vector2(Position.x - Radius + (x + 0.5f) * step, Position.y - Radius + (y + 0.5f) * step);
				if (!HitTest(p) || !nc.IsSafePos(p))
				{
					continue;
				}
				total++;
				float depth = NatureLib.GetDepth(p);
				bool underTree = NatureLib.TestCollisionMasked(p, 0.01f, CollisionMask.Tree);
				if (depth < nc.WaterLevel)
				{
					w++;
				}
				else if (depth > nc.MountainLevel)
				{
					m++;
				}
				if (underTree)
				{
					t++;
				}
				else if (depth >= nc.WaterLevel)
				{
					e++;
				}
			}
		}
		float n = Mathf.Max(total, 1);
		water = w / n;
		mountain = m / n;
		mid = (total - w - m) / n;
		withTrees = t / n;
		empty = e / n;

		for (int i = 0; i < treeShares.Length; i++)
		{
			treeShares[i] = 0;
		}
		int trees = 0, density = 0;
		int count = NatureLib.TestAllCollisionsMasked(Position, Radius, CollisionMask.Tree);
		if (count > 0)
		{
			NatureLib.GetCollisionRegister();
			for (int i = 0; i < count; i++)
			{
				var tree = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance;
				if (tree == null || tree.OriginTreeBrush == null || tree.OriginTreeBrush.BrushId == TreeCategory.None)
				{
					continue;
				}
				trees++;
				density += tree.Density;
				treeShares[(int)tree.OriginTreeBrush.BrushId]++;
			}
		}
		for (int i = 0; i < treeShares.Length; i++)
		{
			treeShares[i] /= Mathf.Max(trees, 1);
		}
		meanDensity = trees > 0 ? (float)density / trees : 0;
	}
}
