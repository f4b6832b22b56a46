/*
 * Tests of animals, plants and food. Some are played through the start's commands on a seeded
 * island; others call BioSphere.Evaluate and SpawnAnimals directly on a sphere they set up.
 * Helpers clear land with the axe, enter the zoom view by dragging the magnifier, and build
 * one-off populations from the island's hare prefab or plant habitats from a placeholder plant.
 * Plants are counted by querying the nature library's collision register and keeping the hits
 * whose object is a SubFoilageInstance of the wanted plant.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("Engine")]
public class AnimalTests {

	static void Cut(Vector2 p) {
		// The axe is tapped only when it is not already the current tool, because tapping the
		// current tool's button again deselects it (see GuiTests).
		if(!(ToolController.Instance.currentTool is RemoveTreeTool)) {
			Run("tap AxeButton");
		}
		// dz runs -9, -6.5, -4, -1.5, 1, 3.5, 6 and 8.5. That gives eight 20-unit horizontal drags
		// covering about 18 units across the spot.
		for(float dz = -9; dz <= 9; dz += 2.5f) {
			Run(Line("drag map {0} {1} map {2} {1} 1", p.x - 10, p.y + dz, p.x + 10));
		}
	}

	static void ZoomTo(Vector2 p) {
		// The magnifier is the tool bar's fifth button. Its GUI-world position is turned into a
		// screen point for the drag.
		var magnifier = GuiController.Instance.GuiCamera.WorldToScreenPoint(GuiController.Instance.toolBar.Buttons[4].transform.position);
		// A one-second drag is long enough to zoom, and the two-second wait lets the camera
		// settle.
		Run(Line("drag {0} {1} map {2} {3} 1", magnifier.x, magnifier.y, p.x, p.y), "wait 2");
		Assert.Equal(NatureViewMode.ZoomView, NatureController.Instance.ViewMode);
	}

	[Fact]
	public void AnimalsAppearAfterTreesOfABrushAreGrownInAFittingPlace() {
		LoadMain(71, 0.5f);
		Vector2 spot = FreeLand();
		Assert.Empty(Animals(AnimalCategory.Hare));

		var hare = GrowHares(spot);

		Assert.NotNull(hare);
		Assert.Contains("Hare", Run("show").Split('\n').Single(l => l.StartsWith("animals:")));
		// A fresh hare is either inside its own sphere or still walking.
		Assert.True(hare.AnimalInstance.BioSphere.HitTest(Vec3.XZ(hare.transform.position)) || hare.animalBehaviour.state == AnimalBehaviour.AnimationState.MOVE);

		// Planting on brings more; an arrival lifts the icon of its kind for a moment.
		bool arrived = false;
		// The |= keeps the flag set once a hare arrives, even if other kinds arrive after it.
		AnimalController.Instance.OnAnimalSpawned += kind => arrived |= kind == AnimalCategory.Hare;
		// The press is held while up to 300 frames run, so planting goes on until a hare is
		// spawned.
		Run(Line("press map {0} {1}", spot.x, spot.y));
		for(int f = 0; f < 300 && !arrived; f++) {
			EngineHost.Step();
		}
		// The screen is read one frame later, while the press still holds, and only then released.
		Assert.Contains("animal icons lifted: 1 Hare", Run("frames 1", "show", "release"));

		// The first hare has faded in: its renderer shows, back on the normal shader.
		Run("wait 1");
		Assert.True(hare.ActiveMeshRenderer.enabled);
		Assert.Same(AnimalController.Instance.AnimalShader, hare.ActiveMeshRenderer.material.shader);
	}

	[Fact]
	public void AnAnimalWhoseHabitatGoesEmigratesAndDiesWhenNoneIsLeft() {
		// An island whose first forests have no birches, so the hares live only where the test plants them.
		for(int seed = 72; seed == 72 || MainScene.Trees().Any(t => t.OriginTreeBrush.BrushId == TreeCategory.Birch); seed++) {
			LoadMain(seed, 0.5f);
		}
		Vector2 a = FreeLand(), b = FreeLand(a);
		var hare = GrowHares(a);
		Assert.NotNull(GrowHares(b));
		// The population is kept apart because the hare object may be destroyed during the test.
		var population = hare.AnimalInstance.PopulationInstance;

		var seen = new HashSet<AnimalBehaviour.AnimationState>();
		Cut(a);
		// Hare != null turns false once the hare is destroyed, so states are recorded each frame
		// until it goes or 150 frames pass.
		for(int f = 0; f < 150 && hare != null; f++) {
			EngineHost.Step();
			if(hare != null) {
				seen.Add(hare.animalBehaviour.state);
			}
		}
		// With b still standing, losing a's habitat makes the hare emigrate.
		Assert.Contains(AnimalBehaviour.AnimationState.EMIGRATE, seen);

		// Once b is cut too, no sphere is left, so every hare of the population must be dying.
		// After 25 more seconds none remain.
		Cut(b);
		Run("wait 4");
		Assert.Empty(population.AvailableBioSpheres);
		Assert.All(population.Animals, h => Assert.Equal(AnimalBehaviour.AnimationState.DIE, h.animalGameObject.animalBehaviour.state));
		Run("wait 25");
		Assert.Empty(population.Animals);
		Assert.Empty(Animals(AnimalCategory.Hare));
	}

	[Fact]
	public void PlantsAndFoodGrowWhereTheirHabitatsFit() {
		LoadMain(72, 0.5f);
		Run("wait 3");
		var nc = NatureController.Instance;
		// The query returns the number of hits. GetCollisionRegister then fills CollisionRegister,
		// and only its first count entries belong to this query.
		int count = NatureLib.TestAllCollisionsMasked(new Vector2(50, 50), 100, CollisionMask.SubFoilage);
		NatureLib.GetCollisionRegister();
		var plants = NatureLib.CollisionRegister.Take(count).Select(h => CollisionRefObject.GetByPtr(h) as SubFoilageInstance).Where(s => s != null).ToList();
		Assert.Contains(plants, s => s.MasterObject.name == "Reed");
		Assert.Contains(plants, s => s.MasterObject.name == "Bush");
		// Water plants must stand below the water level, and all others at or above it.
		Assert.All(plants.Where(s => s.MasterObject.WaterFoilage), s => Assert.True(s.Positions.y < nc.WaterLevel));
		Assert.All(plants.Where(s => !s.MasterObject.WaterFoilage), s => Assert.True(s.Positions.y >= nc.WaterLevel));
		var food = EngineHost.AllObjects.Select(o => o.GetComponent<FoodGameObject>()).Where(f => f != null).ToList();
		Assert.Contains(food, f => f.FoodCategory == FoodCategory.Fish);
		Assert.Contains(food, f => f.FoodCategory == FoodCategory.RedBerry);

		// Food is hidden in the overview; in the zoom view it ripens.
		ZoomTo(FreeLand());
		Assert.Contains(" ripe", Run("wait 1", "show"));
	}

	[Fact]
	public void FeedingTakesOneFromTheStockAndAHungryAnimalComesToEatIt() {
		LoadMain(73, 0.5f);
		Vector2 spot = FreeLand();
		var hare = GrowHares(spot);
		ZoomTo(Vec3.XZ(hare.transform.position));
		var stock = FoodInventoryController.Instance;
		Vector2 at = Vec3.XZ(hare.transform.position) + new Vector2(1.5f, 0);
		Vector3 box = GuiController.Instance.GuiCamera.WorldToScreenPoint(MainScene.Food.view.BlueBerryToolButton.transform.position);
		System.Func<int> berries = () => EngineHost.AllObjects.Count(o => o.GetComponent<FoodGameObject>() != null && o.GetComponent<FoodGameObject>().FoodCategory == FoodCategory.BlueBerry);
		// The number of blueberry objects before feeding: each one drawn out of the box adds one.
		int growing = berries();

		// Food brought back over its box goes back into it.
		Run(Line("press {0} {1}", box.x, box.y), Line("move {0} {1}", box.x, box.y + 250), "frames 5");
		Assert.Equal(4, stock.Count(FoodCategory.BlueBerry));
		Assert.Equal(growing + 1, berries());
		// Moving back over the box before the release returns the berry, restoring both counts.
		Run(Line("move {0} {1}", box.x, box.y), "release", "wait 1");
		Assert.Equal(5, stock.Count(FoodCategory.BlueBerry));
		Assert.Equal(growing, berries());

		// The berry is dropped 1.5 units beside the hare, and the screen text serves as the
		// failure message below.
		string screen = Run(Line("drag {0} {1} map {2} {3} 1", box.x, box.y, at.x, at.y), "wait 1", "show");

		Assert.True(stock.Count(FoodCategory.BlueBerry) == 4, screen);
		// Single requires exactly one dropped blueberry.
		var berry = EngineHost.AllObjects.Select(o => o.GetComponent<FoodGameObject>()).Single(f => f != null && f.FoodCategory == FoodCategory.BlueBerry && f.IsDroped());
		Assert.True((Vec3.XZ(berry.transform.position) - at).magnitude < 1.5f);
		// Gives the hares up to 20 seconds to eat the berry; once eaten, the object is destroyed
		// and compares as null.
		for(int s = 0; s < 20 && berry != null; s++) {
			Run("wait 1");
		}
		Assert.True(berry == null);
		Assert.Contains(Animals(AnimalCategory.Hare), h => h.GetComponent<TerrestrialBehaviour>().numberTimesAteFavouriteFood > 0);

		// A candidate that can no longer be eaten does not take the place of the food the hare goes to.
		var eater = hare.GetComponent<TerrestrialBehaviour>();
		// Two ripe pieces of food with no eater. The second is then killed and set as the
		// candidate while the first stays the target.
		var ripe = EngineHost.AllObjects.Select(o => o.GetComponent<FoodGameObject>()).Where(f => f != null && f.Feedable && f.Eater == null).Take(2).ToList();
		ripe[1].KillMe();
		eater.terrestrialState = TerrestrialBehaviour.TerrestrialState.NONE;
		eater.foodTarget = ripe[0];
		eater.candidateFood = ripe[1];
		// GoEat must succeed, keep the first piece as the target, and leave the killed one without
		// an eater.
		Assert.True(eater.GoEat());
		Assert.Same(ripe[0], eater.foodTarget);
		Assert.Null(ripe[1].Eater);

		// A thought shown for less than its pop-in still scales out.
		var thought = new Texture2D(1, 1);
		PopupPool.Instance.Pop(hare.transform, Vector3.up, thought, 0, 0.1f, 0.5f, 1);
		Run("wait 1");
		// After one second the popup no longer shows the texture.
		Assert.False(PopupPool.Instance.AnyShowsTexture(thought));
	}

	[Fact]
	public void TappingAnAnimalInTheZoomViewMakesTheCameraFollowIt() {
		LoadMain(74, 0.5f);
		var hare = GrowHares(FreeLand());
		ZoomTo(Vec3.XZ(hare.transform.position));
		var zoom = MainScene.Cameras.zoomviewCamera;
		Vector3 p = zoom.GetCamera().WorldToScreenPoint(hare.GetComponent<Collider>().bounds.center);

		Run(Line("press {0} {1}", p.x, p.y), "release", "wait 3");

		Transform target = zoom.GetTarget();
		// The camera's target may be a child of the hare, so the test climbs the parents until it
		// reaches the hare or runs out.
		while(target != null && target != hare.transform) {
			target = target.parent;
		}
		Assert.True(target == hare.transform);
		Vector3 look = MainScene.LookPoint(zoom.GetCamera());
		// The camera must look at a point within 2 units of the hare on the ground plane.
		Assert.True((Vec3.XZ(look) - Vec3.XZ(hare.transform.position)).magnitude < 2, "camera looks at " + look + ", hare at " + hare.transform.position);
	}

	static AnimalPopulationInstance Needing(System.Action<AnimalPopulation> needs) {
		var p = ScriptableObject.CreateInstance<AnimalPopulation>();
		// The hare prefab is the population's only animal. The caller's lambda then sets the needs
		// before the instance is made.
		p.Animals = new[] { HarePrefab() };
		needs(p);
		return new AnimalPopulationInstance(p);
	}

	static AnimalGameObject HarePrefab() {
		// First throws if the island has no population named "Hares".
		return BioGrid.Instance.AnimalPopulations.First(p => p.Name == "Hares").Animals[0];
	}

	/// <summary>A started interior sphere on free land of the seeded island.</summary>
	static BioSphere Sphere(int seed, float radius) {
		LoadMain(seed, 0.5f);
		var sphere = new BioSphere(FreeLand(), radius, 2, true);
		sphere.Start();
		return sphere;
	}

	[Fact]
	public void EvaluateOffersASphereToEveryHabitatItFitsAndWithdrawsItWhenItNoLongerFits() {
		var sphere = Sphere(75, 6);
		// Any has no needs; wet needs 0.5 water, mid needs 0.8 mid and wooded needs a tree density
		// of (1, 100).
		AnimalPopulationInstance any = Needing(p => { }), wet = Needing(p => p.WaterPercent = 0.5f),
			mid = Needing(p => p.MidPercent = 0.8f), wooded = Needing(p => p.GeneralTreeDensity = new Vector2(1, 100));
		var populations = new[] { any, wet, mid, wooded };
		var habitats = new SubFoilageHabitat[0];

		sphere.Evaluate(ref populations, ref habitats);

		// The first pass offers the sphere to any and mid only.
		Assert.Equal(new[] { true, false, true, false }, populations.Select(p => p.AvailableBioSpheres.Contains(sphere)));
		// Raising mid's need to 1.5 and dropping wet's to 0 swap the result: the sphere now fits
		// any and wet, and is withdrawn from mid.
		mid.MasterPopulation.MidPercent = 1.5f;
		wet.MasterPopulation.WaterPercent = 0;
		sphere.Evaluate(ref populations, ref habitats);
		Assert.Equal(new[] { true, true, false, false }, populations.Select(p => p.AvailableBioSpheres.Contains(sphere)));
	}

	static SubFoilageHabitat PlantHabitat(System.Action<SubFoilageHabitat> needs) {
		var h = ScriptableObject.CreateInstance<SubFoilageHabitat>();
		var plant = ScriptableObject.CreateInstance<SubFoilageObject>();
		plant.SharedMesh = Placeholders.Quad();
		h.Plants = new[] { plant };
		// The food is borrowed from the island's first habitat, and the habitat allows three
		// plants per sphere, the upper bound checked later.
		h.Food = BioGrid.Instance.SubFoilageHabitats[0].Food;
		h.PlantsPerSphere = 3;
		needs(h);
		return h;
	}

	static int PlantsOf(SubFoilageHabitat h, Vector2 at) {
		// Looks within 7 units of the point and counts only instances of this habitat's one plant.
		int count = NatureLib.TestAllCollisionsMasked(at, 7, CollisionMask.SubFoilage);
		NatureLib.GetCollisionRegister();
		return NatureLib.CollisionRegister.Take(count).Count(p => CollisionRefObject.GetByPtr(p) is SubFoilageInstance s && s.MasterObject == h.Plants[0]);
	}

	[Fact]
	public void EvaluateGrowsThePlantsAndFoodOfTheHabitatsItFitsAndRemovesThemWhenItNoLongerFits() {
		var sphere = Sphere(77, 6);
		var populations = new AnimalPopulationInstance[0];
		SubFoilageHabitat dry = PlantHabitat(h => { }), wet = PlantHabitat(h => h.WaterPercent = 0.5f);
		var habitats = new[] { dry, wet };

		sphere.Evaluate(ref populations, ref habitats);
		sphere.Evaluate(ref populations, ref habitats);

		// The dry habitat fits and grows one to three plants with food; the wet one grows none.
		// Raising MidPercent to 1.5 then removes the dry plants.
		Assert.InRange(PlantsOf(dry, sphere.Position), 1, 3);
		Assert.Equal(0, PlantsOf(wet, sphere.Position));
		var food = EngineHost.AllObjects.Select(o => o.GetComponent<FoodGameObject>()).Where(f => f != null && f.OriginHabitat == dry).ToList();
		Assert.InRange(food.Count, 1, 2);
		dry.MidPercent = 1.5f;
		sphere.Evaluate(ref populations, ref habitats);
		Assert.Equal(0, PlantsOf(dry, sphere.Position));
	}

	[Fact]
	public void SpawningWaitsForTreesForTheDelayAndStopsAtTheMaximumPopulation() {
		var sphere = Sphere(76, 8);
		// The delay settings are base 2, multiplier 1 and minimum spawn delay 1 second, with at
		// most two animals.
		var hares = Needing(p => { p.TreeDelayBase = 2; p.TreeDelayMultiplier = 1; p.MinimumSpawnDelay = 1; p.MaxPopulation = 2; });
		Run("wait 1");
		var populations = new[] { hares };
		var habitats = new SubFoilageHabitat[0];
		sphere.Evaluate(ref populations, ref habitats);
		Vector3 at = new Vector3(sphere.Position.x, 0, sphere.Position.y);

		hares.TreeCount = 2;
		// With no animals yet, 2 trees are not enough.
		sphere.SpawnAnimals(hares, at);
		Assert.Empty(hares.Animals);

		hares.TreeCount = 3;
		// 3 trees are enough: one hare spawns and the tree count resets to 0.
		sphere.SpawnAnimals(hares, at);
		Assert.Single(hares.Animals);
		Assert.Equal(0, hares.TreeCount);

		hares.TreeCount = 10;
		// 10 trees spawn nothing straight away, because the minimum spawn delay has not passed.
		sphere.SpawnAnimals(hares, at);
		Assert.Single(hares.Animals);

		Run("wait 1.2");
		// After 1.2 seconds the delay has passed, so the second hare spawns. After 1.2 more
		// seconds, even 10 trees add none, because MaxPopulation 2 is reached.
		sphere.SpawnAnimals(hares, at);
		Assert.Equal(2, hares.Animals.Count);
		Run("wait 1.2");
		hares.TreeCount = 10;
		sphere.SpawnAnimals(hares, at);
		Assert.Equal(2, hares.Animals.Count);
	}
}
