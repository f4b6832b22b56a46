/*
 * Builds the animal side of the scene: the animal controller, one prefab per AnimalCategory, a
 * population for each tree brush found plus a wolf population handed to the raise tools, one food
 * prefab per FoodCategory, and the BioGrid holding the populations and plant habitats, followed by
 * the plant controller, food stock, popup pool and effect objects. Tree brushes and raise tools
 * are looked up among existing objects, so only those already built receive populations. The food
 * bar and animal icons are parented under Gui, which must exist first. ShowAnimals reads the built
 * state back for the show command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Animals, their habitats, plants and food, and feeding: one animal prefab per AnimalCategory, a
/// population per tree brush and one for the raise tool, the plant habitats with their plants and
/// food, the BioGrid, the food stock and the food bar, and the effects animals and food fire.
/// </summary>
public static partial class MainScene {

	/// <summary>The layer of the animals' colliders (tapped in the zoom view).</summary>
	public const int AnimalLayer = 9;
	/// <summary>The layer of the food colliders (tapped in the zoom view).</summary>
	public const int FoodLayer = 10;

	/// <summary>The food bar; the GUI shows it in the zoom view.</summary>
	internal static FoodBar Food;

	static partial void BuildAnimals() {
		Shader animalShader = Shader.Find("Nature/Animal");
		var controller = new GameObject("AnimalController").AddComponent<AnimalController>();
		controller.AnimalShader = animalShader;
		controller.FadeAnimalShader = Shader.Find("Nature/AnimalFade");
		controller.GrowCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// FullGrowCurve rises from 0 to 1 at the midpoint and falls back to 0 at the end, unlike
		// the straight GrowCurve.
		controller.FullGrowCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		// The thought textures are blank 64 by 64 textures told apart only by name.
		controller.MushroomTexture = new Texture2D(64, 64) { name = "ThinkMushroom" };
		controller.AcornTexture = new Texture2D(64, 64) { name = "ThinkAcorn" };
		controller.BlueBerryTexture = new Texture2D(64, 64) { name = "ThinkBlueBerry" };
		controller.RedBerryTexture = new Texture2D(64, 64) { name = "ThinkRedBerry" };
		controller.FishTexture = new Texture2D(64, 64) { name = "ThinkFish" };
		controller.SurpriseTexture = new Texture2D(64, 64) { name = "Surprise" };
		controller.ThoughtModel = Placeholders.Quad();
		controller.TrailPrefab = Prefab(new GameObject("AnimalTrail"), go => {
			go.AddComponent<AnimalTrail>().curve = AnimationCurve.Linear(0, 0, 1, 1);
			go.AddComponent<TrailRenderer>();
		});

		var animals = new Dictionary<AnimalCategory, AnimalGameObject>();
		// Every enum value gets a prefab, and AnimalPrefab looks its size up in Kinds, so a kind
		// without a Kinds entry throws KeyNotFoundException here.
		foreach(AnimalCategory kind in Enum.GetValues(typeof(AnimalCategory))) {
			animals[kind] = AnimalPrefab(kind, animalShader);
		}

		// A population per tree brush, living where that kind of tree makes up a third of the trees.
		var populations = new List<AnimalPopulation>();
		// Without a TreeController no brush populations are made, and the grid ends up with the
		// wolves alone.
		var trees = EngineHost.AllObjects.Select(o => o.GetComponent<TreeController>()).FirstOrDefault(c => c != null);
		foreach(var brush in trees != null ? trees.treeBrushes : new TreeBrush[0]) {
			AnimalPopulation p;
			// Each brush gets its own population needing a 0.3 share of that brush's tree; a brush
			// id not listed here falls to the default and becomes deer needing oak.
			switch(brush.BrushId) {
			case TreeCategory.Pine:
				p = Population("Birds", 1, animals[AnimalCategory.Bird]);
				p.PinePercent = 0.3f;
				break;
			case TreeCategory.Birch:
				p = Population("Hares", 1, animals[AnimalCategory.Hare]);
				p.BirchPercent = 0.3f;
				break;
			case TreeCategory.Spruce:
				p = Population("Foxes and bears", 1, animals[AnimalCategory.Fox], animals[AnimalCategory.Bear]);
				p.SprucePercent = 0.3f;
				break;
			case TreeCategory.Alder:
				// Beavers need water beside their alders.
				p = Population("Beavers", 1, animals[AnimalCategory.Beaver]);
				p.AlderPercent = 0.3f;
				p.WaterPercent = 0.1f;
				break;
			default:
				p = Population("Deer", 1, animals[AnimalCategory.Deer]);
				p.OakPercent = 0.3f;
				break;
			}
			// The brush and the grid hold the same population object, so changes through either
			// are seen by both.
			brush.animalPopulation = p;
			populations.Add(p);
		}
		// Wolves come to mountains; every raise stroke counts, so they need many.
		var wolves = Population("Wolves", 30, animals[AnimalCategory.Wolf]);
		wolves.MountainPercent = 0.15f;
		// Set after Population, which puts the multiplier at 1, so the wolves alone get 10
		// together with a base delay of 30.
		wolves.TreeDelayMultiplier = 10;
		populations.Add(wolves);
		// Any RaiseTool that is a DigTool is skipped; every other raise tool found gets the
		// wolves.
		foreach(var raise in EngineHost.AllObjects.SelectMany(o => o.GetComponents<RaiseTool>()).Where(t => !(t is DigTool))) {
			raise.AnimalPopulation = wolves;
		}

		var foods = new Dictionary<FoodCategory, FoodGameObject>();
		foreach(FoodCategory kind in Enum.GetValues(typeof(FoodCategory))) {
			// FoodPrefab indexes FoodColors by the enum value, so the colour table must list the
			// kinds in enum order.
			foods[kind] = FoodPrefab(kind);
		}

		var grid = new GameObject("BioGrid").AddComponent<BioGrid>();
		grid.SphereCount = 6;
		grid.MaxFoodPerSphere = 1;
		grid.AnimalPopulations = populations.ToArray();
		// Each habitat's lambda sets its required mix before the plant and food are added: the
		// forest floor needs a 0.1 tree share, the meadow 0.6 mid plus 0.4 empty ground, and the
		// lake's reed is the only water plant, with fish as its food.
		grid.SubFoilageHabitats = new[] {
			Habitat("Forest floor", h => h.TreePercent = 0.1f, Plant("Fern", 0.5f, false, false), foods[FoodCategory.Mushroom], foods[FoodCategory.BlueBerry]),
			Habitat("Meadow", h => { h.MidPercent = 0.6f; h.EmptyPercent = 0.4f; }, Plant("Bush", 0.6f, true, false), foods[FoodCategory.RedBerry]),
			Habitat("Oak grove", h => h.OakPercent = 0.3f, Plant("Sapling", 0.4f, false, false), foods[FoodCategory.Acorn]),
			Habitat("Lake", h => h.WaterPercent = 0.3f, Plant("Reed", 0.4f, false, true), foods[FoodCategory.Fish]),
		};

		var subFoilage = new GameObject("SubFoilageController").AddComponent<SubFoilageController>();
		// The plant controller gets every food prefab, taken from the dictionary's values.
		subFoilage.FoodPrefabs = foods.Values.ToArray();
		subFoilage.EateCurve = AnimationCurve.Linear(0, 0, 1, 1);
		var stock = new GameObject("FoodInventoryController").AddComponent<FoodInventoryController>();
		stock.StartCount = 5;

		var popup = Prefab(new GameObject("Popup"), go => {
			go.AddComponent<MeshFilter>().sharedMesh = Placeholders.Quad();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Nature/Popup"));
			var p = go.AddComponent<Popup>();
			p.PopInCurve = AnimationCurve.Linear(0, 0, 1, 1);
			p.PopOutCurve = AnimationCurve.Linear(0, 0, 1, 1);
		});
		var pool = new GameObject("PopupPool").AddComponent<PopupPool>();
		pool.PopupPrefab = popup;
		pool.MaxPopups = 10;

		// One scene object per effect type, each carrying its own particle system.
		Effects(typeof(AnimalGlow), typeof(BoomEffect), typeof(HabitatBoom), typeof(WaterDripleBubbles), typeof(WaterBackTrail),
			typeof(BubblesEffect), typeof(WaterDiveSplash), typeof(SnoreEffect), typeof(SnoreEndEffect), typeof(SleepEffect),
			typeof(DropFoodEffect), typeof(PickFoodEffect), typeof(PickWaterFoodEffect), typeof(FoodGlow), typeof(EatEffect),
			typeof(EatIntenceEffect), typeof(WaterRingEffect), typeof(FoodBoxDust));

		BuildFoodBar();
		BuildAnimalIcons();
	}

	/// <summary>
	/// Runs the build step on the given object, then registers it as a prefab, and returns the same
	/// object.
	/// </summary>
	static GameObject Prefab(GameObject go, Action<GameObject> build) {
		build(go);
		EngineHost.MakePrefab(go);
		return go;
	}

	static void Effects(params Type[] types) {
		foreach(var type in types) {
			var go = new GameObject(type.Name);
			// The particle system is added before the effect component, so it is already on the
			// object when the component is added; it neither plays on awake nor loops and lives
			// one second.
			var particles = go.AddComponent<ParticleSystem>();
			particles.playOnAwake = false;
			particles.loop = false;
			particles.startLifetime = 1f;
			go.AddComponent(type);
		}
	}

	/// <summary>
	/// Settings every population shares; only the name, animals and tree delay differ per call, and
	/// callers may override fields afterwards.
	/// </summary>
	static AnimalPopulation Population(string name, int treeDelay, params AnimalGameObject[] animals) {
		var p = ScriptableObject.CreateInstance<AnimalPopulation>();
		p.name = p.Name = name;
		p.Animals = animals;
		p.MaxPopulation = 5;
		p.MaxSelfPopulationDensity = 3;
		p.MaxPopulationDensity = 6;
		p.MinimumSpawnDelay = 1;
		p.TreeDelayBase = treeDelay;
		p.TreeDelayMultiplier = 1;
		return p;
	}

	/// <summary>
	/// The one box mesh, two radii wide on every side, serves as both full and LOD mesh, so GetMesh
	/// returns it whichever is asked for; water plants grow between 0.2 and 3 below the water
	/// level.
	/// </summary>
	static SubFoilageObject Plant(string name, float radius, bool solid, bool water) {
		var o = ScriptableObject.CreateInstance<SubFoilageObject>();
		o.name = name;
		o.Category = NatureObjectCategory.SubFoilage;
		o.Radius = radius;
		o.Solid = solid;
		o.WaterFoilage = water;
		o.WaterDepth = new Vector2(0.2f, 3f);
		o.SharedMesh = Placeholders.Box(new Vector3(radius * 2, radius * 2, radius * 2));
		o.SharedLODMesh = o.SharedMesh;
		o.BirdPlacements = new Transform[0];
		return o;
	}

	static SubFoilageHabitat Habitat(string name, Action<SubFoilageHabitat> needs, SubFoilageObject plant, params FoodGameObject[] food) {
		var h = ScriptableObject.CreateInstance<SubFoilageHabitat>();
		h.name = name;
		// needs runs on the fresh habitat, so each caller sets only the mix fractions it cares
		// about.
		needs(h);
		h.Plants = new[] { plant };
		h.Food = food;
		h.PlantsPerSphere = 3;
		h.ScaleRange = new Vector2(0.8f, 1.2f);
		return h;
	}

	static FoodGameObject FoodPrefab(FoodCategory kind) {
		var go = new GameObject(kind.ToString());
		// The food layer lets zoom-view taps hit the collider, whose radius of 0.5 is larger than
		// the food's own Radius of 0.3.
		go.layer = FoodLayer;
		var food = go.AddComponent<FoodGameObject>();
		food.FoodCategory = kind;
		food.Radius = 0.3f;
		food.WaterFood = kind == FoodCategory.Fish;
		food.MinWaterDepth = 0.5f;
		food.EatOffset = Vector3.zero;
		// The colour is indexed by the enum value, so a FoodCategory value of five or more would
		// throw IndexOutOfRangeException.
		food.EatColor = FoodColors[(int)kind];
		go.AddComponent<SphereCollider>().radius = 0.5f;
		go.AddComponent<MeshFilter>().sharedMesh = Placeholders.Box(Vector3.one * 0.6f);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Nature/Food"));
		EngineHost.MakePrefab(go);
		return food;
	}

	/// <summary>The crumbs of each food kind, by FoodCategory.</summary>
	static readonly Color[] FoodColors = { new Color(0.6f, 0.45f, 0.3f), new Color(0.7f, 0.55f, 0.2f), new Color(0.2f, 0.3f, 0.8f), new Color(0.85f, 0.15f, 0.15f), new Color(0.75f, 0.8f, 0.85f) };

	/// <summary>Size of each kind in world units, and the food it loves.</summary>
	static readonly Dictionary<AnimalCategory, KeyValuePair<float, FoodCategory>> Kinds = new Dictionary<AnimalCategory, KeyValuePair<float, FoodCategory>> {
		{ AnimalCategory.Bird, new KeyValuePair<float, FoodCategory>(0.3f, FoodCategory.BlueBerry) },
		{ AnimalCategory.Hare, new KeyValuePair<float, FoodCategory>(0.5f, FoodCategory.BlueBerry) },
		{ AnimalCategory.Bear, new KeyValuePair<float, FoodCategory>(1.2f, FoodCategory.Fish) },
		{ AnimalCategory.Fox, new KeyValuePair<float, FoodCategory>(0.6f, FoodCategory.RedBerry) },
		{ AnimalCategory.Deer, new KeyValuePair<float, FoodCategory>(1f, FoodCategory.Acorn) },
		{ AnimalCategory.Beaver, new KeyValuePair<float, FoodCategory>(0.6f, FoodCategory.Mushroom) },
		{ AnimalCategory.Wolf, new KeyValuePair<float, FoodCategory>(0.8f, FoodCategory.RedBerry) },
	};

	/// <summary>
	/// An animal: the root with its collider, behaviour, movement and fade, and two rigs (zoom and
	/// overview) each with an Animation holding every clip the behaviours play, a body and its bones.
	/// </summary>
	static AnimalGameObject AnimalPrefab(AnimalCategory kind, Shader shader) {
		// Size sets the collider: a bear of 1.2 gets radius max(0.6, 0.4) = 0.6 centred 0.6 up,
		// while a bird of 0.3 is widened to 0.4 but centred only 0.15 up.
		float size = Kinds[kind].Key;
		bool bird = kind == AnimalCategory.Bird;
		var root = new GameObject(kind.ToString());
		root.layer = AnimalLayer;
		var collider = root.AddComponent<SphereCollider>();
		collider.radius = Mathf.Max(size * 0.5f, 0.4f);
		collider.center = Vector3.up * size * 0.5f;
		var animal = root.AddComponent<AnimalGameObject>();
		// Movement starts before the behaviour, which sends it on its way in its own Start.
		var movement = root.AddComponent<Movement>();
		// Birds fly, beavers and wolves get their own behaviours, and every other kind is
		// terrestrial.
		AnimalBehaviour behaviour = bird ? root.AddComponent<FlyerBehaviour>()
			: kind == AnimalCategory.Beaver ? root.AddComponent<BeaverBehaviour>()
			: kind == AnimalCategory.Wolf ? root.AddComponent<WolfBehaviour>()
			: (AnimalBehaviour)root.AddComponent<TerrestrialBehaviour>();
		var fade = root.AddComponent<AnimalFade>();

		var clips = new Dictionary<string, AnimationClip>();
		// Each clip is stored by name as it is made, so every clip assigned below also ends up in
		// both rigs' Animation components.
		Func<string, float, bool, AnimationClip> clip = (name, length, loop) =>
			clips[name] = Placeholders.Clip(name, length, loop ? WrapMode.Loop : WrapMode.Once);
		behaviour.idleAnimation = clip("idle", 1, true);
		behaviour.walkAnimation = clip("walk", 1, true);
		behaviour.runAnimation = clip("run", 0.6f, true);
		behaviour.lookAroundAnimation = clip("lookAround", 1.5f, false);
		behaviour.sleepAnimation = clip("sleep", 2, true);
		behaviour.goToSleepAnimation = clip("goToSleep", 1, false);
		behaviour.wakeUpAnimation = clip("wakeUp", 1, false);

		var terrestrial = behaviour as TerrestrialBehaviour;
		if(terrestrial != null) {
			terrestrial.SwimAnimation = clip("swim", 1, true);
			terrestrial.IdleSwimingAnimation = clip("idleSwim", 1, true);
			terrestrial.EatHappyAnimation = clip("eatHappy", 1.5f, false);
			terrestrial.EatVeryHappyAnimation = clip("eatVeryHappy", 2, false);
			terrestrial.EatSadAnimation = clip("eatSad", 1, false);
			terrestrial.EatHappyChewRange = new Vector2(0.3f, 1.2f);
			terrestrial.EatVeryHappyChewRange = new Vector2(0.3f, 1.6f);
			terrestrial.EatSadReactionTime = 0.5f;
			terrestrial.EatPeriodRange = new Vector2(2, 4);
			terrestrial.MovementDurationRange = new Vector2(5, 10);
			terrestrial.MovementPeriodRange = new Vector2(5, 10);
			terrestrial.ChaseDurationRange = new Vector2(3, 5);
			terrestrial.ChasePeriodRange = new Vector2(5, 10);
			terrestrial.PlayPeriodRange = new Vector2(10, 20);
			terrestrial.PlayDurationRange = new Vector2(2, 4);
			terrestrial.PlayProbability = 0;
			// LovedFood is a bit mask with the single bit of the kind's loved food from Kinds; a
			// food whose enum value is 3 gives 8.
			terrestrial.LovedFood = 1 << (int)Kinds[kind].Value;
		}
		var beaver = behaviour as BeaverBehaviour;
		if(beaver != null) {
			beaver.DiveAnimation = clip("dive", 1, false);
			// Reads terrestrial from the block above, so the beaver case depends on that block
			// having run for the same behaviour.
			beaver.IdleSwimAnimation = terrestrial.IdleSwimingAnimation;
			beaver.TimeBellowWaterInterval = new Vector2(2, 4);
			beaver.TimeOverWaterInterval = new Vector2(3, 6);
		}
		var flyer = behaviour as FlyerBehaviour;
		if(flyer != null) {
			flyer.PeckAnimations = new[] { clip("peck", 0.5f, false) };
			flyer.GlideAnimation = clip("glide", 1, false);
			flyer.FlyOffAnimation = clip("flyOff", 0.5f, false);
			flyer.PeckInterval = new Vector2(1, 3);
			flyer.GlideInterval = new Vector2(2, 4);
			flyer.FlyingHeightInterval = new Vector2(3, 5);
			flyer.FlyToTreeProbability = 0.8f;
		}
		behaviour.movement = movement;
		behaviour.MaxTimeOutHome = 10;
		behaviour.MaxOutHomeDistance = 1.5f;
		// A bit mask with only the night bit set.
		behaviour.SleepTimes = 1 << (int)DayTime.Night;

		// Birds walk at 3 to 4 and run at 6 to 8; every other kind walks at 1 to 1.5 and runs at 3
		// to 4.
		movement.WalkSpeedRange = bird ? new Vector2(3, 4) : new Vector2(1, 1.5f);
		movement.RunSpeedRange = bird ? new Vector2(6, 8) : new Vector2(3, 4);
		movement.RotationWalkSpeedRange = new Vector2(180, 240);
		movement.RotationRunSpeedRange = new Vector2(360, 480);
		movement.SwimSpeed = 1.5f;

		animal.AnimalCategory = kind;
		animal.Radius = size * 0.5f;
		// Animals are drawn three times larger in the overview than in the zoom view.
		animal.OverViewScale = 3;
		animal.ZoomViewScale = 1;
		animal.OverallScaleRange = new Vector2(0.9f, 1.1f);
		// The chained assignment gives all five body-part ranges exactly one, so only the overall
		// scale varies between animals.
		animal.HeadScaleRange = animal.TailScaleRange = animal.LegsScaleRange = animal.NeckScaleRange = animal.EarScaleRange = Vector2.one;
		animal.AnimalTintColor = new Gradient();
		animal.AnimalTintColor.SetKeys(new[] { new GradientColorKey(new Color(0.6f, 0.45f, 0.3f), 0), new GradientColorKey(new Color(0.75f, 0.6f, 0.45f), 1) },
			new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		animal.AnimalAudioHub = AnimalSounds(kind);
		animal.AnimalFade = fade;
		// The animal and its fade point at each other.
		fade.animalGameObject = animal;
		fade.FadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// The fade-out starts at 0.99 and falls to 0, while the fade-in rises from 0 to 1.
		fade.FadeOutCurve = AnimationCurve.Linear(0, 0.99f, 1, 0);

		// Both rigs are built from the same clip set; the out parameters fill the animal's object
		// and renderer and the behaviour's animation component for each rig.
		animal.Bones = Rig(root, "Zoom", size, shader, clips.Values, behaviour, movement, out animal.AnimalGO, out animal.AnimalRender, out behaviour.AnimationComponent);
		animal.LODBones = Rig(root, "LOD", size, shader, clips.Values, behaviour, movement, out animal.LODAnimalGO, out animal.LODAnimalRender, out behaviour.LODAnimationComponent);
		EngineHost.MakePrefab(root);
		return animal;
	}

	static Bones Rig(GameObject root, string name, float size, Shader shader, IEnumerable<AnimationClip> clips, AnimalBehaviour behaviour, Movement movement,
			out GameObject rig, out SkinnedMeshRenderer body, out Animation animation) {
		rig = new GameObject(name);
		rig.layer = AnimalLayer;
		rig.transform.SetParent(root.transform, false);
		animation = rig.AddComponent<Animation>();
		foreach(var c in clips) {
			animation.AddClip(c, c.name);
		}
		var bodyObject = new GameObject("Body");
		bodyObject.transform.SetParent(rig.transform, false);
		body = bodyObject.AddComponent<SkinnedMeshRenderer>();
		body.sharedMesh = Placeholders.Box(new Vector3(size * 0.6f, size * 0.6f, size));
		body.sharedMaterial = new Material(shader);

		Func<string, Transform, Vector3, Transform> bone = (n, parent, at) => {
			var t = new GameObject(n).transform;
			t.SetParent(parent, false);
			// Bone positions are fractions of the size: a head at (0, 0.6, 0.5) on a bear of 1.2
			// sits at (0, 0.72, 0.6).
			t.localPosition = at * size;
			return t;
		};
		var bones = rig.AddComponent<Bones>();
		bones.HeadBone = bone("Head", rig.transform, new Vector3(0, 0.6f, 0.5f));
		bones.TopHeadBone = bone("TopHead", bones.HeadBone, new Vector3(0, 0.2f, 0));
		bones.MouthBone = bone("Mouth", bones.HeadBone, new Vector3(0, -0.1f, 0.2f));
		bones.NoseBone = bone("Nose", bones.HeadBone, new Vector3(0, 0, 0.25f));
		bones.ThinkBubbleBone = bone("ThinkBubble", rig.transform, new Vector3(0, 1.5f, 0));
		bones.TailBone = bone("Tail", rig.transform, new Vector3(0, 0.4f, -0.5f));
		bones.extremities = new[] {
			bone("LegFL", rig.transform, new Vector3(-0.2f, 0.2f, 0.3f)), bone("LegFR", rig.transform, new Vector3(0.2f, 0.2f, 0.3f)),
			bone("LegBL", rig.transform, new Vector3(-0.2f, 0.2f, -0.3f)), bone("LegBR", rig.transform, new Vector3(0.2f, 0.2f, -0.3f)),
		};
		// The rigs have no paws; the four leg bones are the extremities.
		bones.Paws = new Transform[0];
		bones.terrestrial = behaviour as TerrestrialBehaviour;
		bones.movement = movement;
		bones.meshRenderer = body;
		// Birds have no terrestrial behaviour to adapt their bones to.
		bones.enabled = bones.terrestrial != null;
		return bones;
	}

	static AnimalAudioHub AnimalSounds(AnimalCategory kind) {
		var hub = ScriptableObject.CreateInstance<AnimalAudioHub>();
		// Sound names join the kind and a suffix, e.g. "BearEat" or "WolfAmbient".
		Func<string, SAEffect> effect = n => Effect(kind + n);
		hub.Eat = effect("Eat");
		hub.EatIntense = effect("EatIntense");
		hub.EatSniff = effect("EatSniff");
		hub.Appear = effect("Appear");
		hub.AmbientSounds = effect("Ambient");
		hub.FlyOff = effect("FlyOff");
		return hub;
	}

	/// <summary>
	/// The food bar, a box per food kind in the middle of the bottom row (the tool bar's place in the
	/// zoom view), handed to the GUI, which shows it in the zoom view.
	/// </summary>
	static void BuildFoodBar() {
		// This FoodTool is the one ShowAnimals checks to call food "in hand".
		var foodTool = new GameObject("FoodTool").AddComponent<FoodTool>();
		var bar = new GameObject("FoodBar");
		bar.layer = GuiLayer;
		// The bar lives under the GUI root on the GUI layer, so the GUI camera draws it.
		bar.transform.SetParent(Gui.transform, false);
		Food = bar.AddComponent<FoodBar>();
		Food.foodTool = foodTool;
		var view = new GameObject("FoodBarView");
		view.layer = GuiLayer;
		view.transform.SetParent(bar.transform, false);
		Food.view = view.AddComponent<FoodBarView>();
		var material = new Material(Shader.Find("Nature/Gui"));
		// Buttons are made in enum order and then fetched back by (int) kind, which matches only
		// while FoodCategory values run 0, 1, 2 and so on without gaps.
		FoodButton[] buttons = Enum.GetValues(typeof(FoodCategory)).Cast<FoodCategory>().Select((kind, i) => FoodButton(view.transform, kind, i, material)).ToArray();
		Food.view.MushroomToolButton = buttons[(int)FoodCategory.Mushroom];
		Food.view.AcornToolButton = buttons[(int)FoodCategory.Acorn];
		Food.view.BlueBerryToolButton = buttons[(int)FoodCategory.BlueBerry];
		Food.view.RedBerryToolButton = buttons[(int)FoodCategory.RedBerry];
		Food.view.FishToolButton = buttons[(int)FoodCategory.Fish];
		Gui.foodBar = Food;
	}

	/// <summary>The height of the animal icons in the GUI, when at rest.</summary>
	const float IconY = 8.5f;

	/// <summary>A row of icons at the top right of the GUI, one per animal kind; each lifts when one of its kind arrives.</summary>
	static void BuildAnimalIcons() {
		var material = new Material(Shader.Find("Nature/Gui"));
		var kinds = Enum.GetValues(typeof(AnimalCategory)).Cast<AnimalCategory>().ToArray();
		for(int i = 0; i < kinds.Length; i++) {
			// The last icon sits at x 6 and each earlier one 0.8 further left; with seven kinds
			// the first lands at 1.2.
			var icon = GuiObject(kinds[i] + "Icon", Gui.transform, new Vector3(6 - (kinds.Length - 1 - i) * 0.8f, IconY, 0), Vector3.one * 0.6f, material);
			icon.AddComponent<AnimalIcon>().Animal = kinds[i];
		}
	}

	/// <summary>A food box: the button (dragged out of) with its box, which holds one item a unit of stock.</summary>
	static FoodButton FoodButton(Transform bar, FoodCategory kind, int i, Material material) {
		var go = new GameObject(kind + "Button");
		go.transform.SetParent(bar, false);
		// x = (i - 2) * 1.8 centres five boxes at -3.6, -1.8, 0, 1.8 and 3.6.
		var button = BuildButton<FoodButton>(go, new Vector3((i - 2) * 1.8f, 0, 0), true, material);
		button.FoodCategory = kind;
		button.MovableBox = new GameObject(kind + "MovableBox").transform;
		// The movable box hangs under the button's ButtonView child, so it moves with the button's
		// view.
		button.MovableBox.SetParent(button.GetComponentInChildren<ButtonView>().transform, false);
		button.FoodBox = GuiObject(kind + "Box", button.MovableBox, new Vector3(0, 0, -0.2f), new Vector3(1.2f, 0.6f, 0.2f), material).transform;
		button.FoodIndicators = new List<Transform>();
		// Five item markers at x -0.4 to 0.4 in steps of 0.2 along the top of the box.
		for(int n = 0; n < 5; n++) {
			button.FoodIndicators.Add(GuiObject(kind + "Item" + n, button.FoodBox, new Vector3((n - 2) * 0.2f, 0.3f, -0.1f), Vector3.one * 0.18f, material).transform);
		}
		return button;
	}

	static partial void ShowAnimals(TextWriter w) {
		// Only animals that already have an AnimalInstance are counted.
		var animals = EngineHost.AllObjects.Select(o => o.GetComponent<AnimalGameObject>()).Where(a => a != null && a.AnimalInstance != null).ToList();
		w.WriteLine("animals: {0}{1}", animals.Count, animals.Count == 0 ? "" : " - " + string.Join(", ", animals.Select(AnimalState)));
		var nc = NatureController.Instance;
		if(nc != null) {
			var plants = new List<string>();
			// A square query the size of the map, centred on its middle and masked to small
			// plants; the hits are then read from the collision register, and entries that are not
			// SubFoilageInstances are skipped.
			int count = NatureLib.TestAllCollisionsMasked(new Vector2(nc.Size * 0.5f, nc.Size * 0.5f), nc.Size, CollisionMask.SubFoilage);
			if(count > 0) {
				NatureLib.GetCollisionRegister();
				for(int i = 0; i < count; i++) {
					var plant = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as SubFoilageInstance;
					if(plant != null) {
						plants.Add(plant.MasterObject.name);
					}
				}
			}
			w.WriteLine("plants: {0}", Counted(plants));
		}
		var food = EngineHost.AllObjects.Select(o => o.GetComponent<FoodGameObject>()).Where(f => f != null)
			.Select(f => f.FoodCategory + " " + (f.Dying ? "dying" : f.IsDroped() ? "dropped" : f.Feedable ? "ripe" : Food != null && Food.foodTool.dragFood == f ? "in hand" : "growing")).ToList();
		w.WriteLine("food on the map: {0}", Counted(food));
		var stock = FoodInventoryController.Instance;
		if(stock != null) {
			w.WriteLine("food stock: {0}", string.Join(", ", Enum.GetValues(typeof(FoodCategory)).Cast<FoodCategory>().Select(k => k + " " + stock.Count(k))));
		}
		// An icon counts as lifted once its local height is more than 0.001 above the rest height
		// IconY.
		var lifted = EngineHost.AllObjects.Select(o => o.GetComponent<AnimalIcon>()).Where(i => i != null && i.transform.localPosition.y > IconY + 0.001f);
		w.WriteLine("animal icons lifted: {0}", Counted(lifted.Select(i => i.Animal.ToString()).ToList()));
	}

	static string AnimalState(AnimalGameObject a) {
		var b = a.animalBehaviour;
		// No behaviour yet reads as appearing, sleep as sleeping, and any other state as its
		// lowercased enum name.
		string state = b == null ? "appearing" : b.state == AnimalBehaviour.AnimationState.SLEEP ? "sleeping" : b.state.ToString().ToLowerInvariant();
		var t = b as TerrestrialBehaviour;
		// For awake terrestrial animals, eating beats going to eat, which beats swimming; a moving
		// animal then shows its terrestrial state, otherwise the general state stays.
		if(t != null && t.terrestrialBehaviour != null && b.state != AnimalBehaviour.AnimationState.SLEEP) {
			state = t.eating ? "eating" : t.terrestrialState == TerrestrialBehaviour.TerrestrialState.EAT ? "going to eat" : t.swiming ? "swimming"
				: b.state == AnimalBehaviour.AnimationState.MOVE ? t.terrestrialState.ToString().ToLowerInvariant() : state;
		}
		var f = b as FlyerBehaviour;
		// Flyers that are neither dying nor emigrating report only perched while pecking, or
		// flying.
		if(f != null && b.state != AnimalBehaviour.AnimationState.DIE && b.state != AnimalBehaviour.AnimationState.EMIGRATE) {
			state = f.flyingState == FlyingState.PECKING ? "perched" : "flying";
		}
		Vector3 p = a.transform.position;
		return string.Format("{0} {1} {2} at ({3}, {4})", a.AnimalCategory, a.Growth.ToString().ToLowerInvariant(), state, Commands.F(p.x), Commands.F(p.z));
	}

	static string Counted(List<string> items) {
		if(items.Count == 0) {
			return "none";
		}
		// Duplicates are grouped in first-seen order: Fern, Fern, Reed gives "2 Fern, 1 Reed".
		return string.Join(", ", items.GroupBy(s => s).Select(g => g.Count() + " " + g.Key));
	}
}
