using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The island: the NatureController with its textures, device filters, materials and tile prefab, the
/// TreeController with one brush per tree kind, and the cameras (overview, zoom view, photo).
/// </summary>
public static partial class MainScene {

	/// <summary>The scene's camera controller; the GUI part sets its guiCamera.</summary>
	internal static CameraController Cameras;

	/// <summary>The water shows on tiles whose ground dips under this level.</summary>
	public const float WaterLevel = 0f;

	static partial void BuildWorld() {
		// Looked at from the -z side: map x runs to the right and z up the screen.
		var camerasGo = new GameObject("Cameras");
		camerasGo.AddComponent<CameraRotation>().Rotation = Mathf.PI;
		Cameras = camerasGo.AddComponent<CameraController>();

		var overview = WorldCamera("OverviewCamera");
		var overviewController = overview.AddComponent<OverViewCameraController>();
		overviewController.Dist = 80;
		overviewController.Angle = 1.25f;
		overviewController.ZoomDuration = 0.8f;

		var zoom = WorldCamera("ZoomCamera").AddComponent<ZoomViewCameraController>();
		zoom.AnimalLayer = 1 << AnimalLayer;
		zoom.FoodLayer = 1 << FoodLayer;
		zoom.Dist = 8;
		zoom.Angle = 0.6f;
		zoom.ScrollFactor = 0.05f;
		zoom.MinCamGroundDist = 2;
		// The cutscenes: in from 30 units out with a narrow view, and back out there on the way to the overview.
		var ease = AnimationCurve.EaseInOut(0, 0, 1, 1);
		zoom.CutsceneInDist = zoom.CutsceneDist = 30;
		zoom.CutsceneInAngle = zoom.CutsceneAngle = overviewController.Angle;
		zoom.CutsceneFov = 30;
		zoom.CutsceneInCurve = zoom.CutsceneDistCurve = zoom.CutsceneAimCurve = zoom.CutsceneFovCurve = ease;

		Cameras.overviewCamera = overviewController;
		Cameras.zoomviewCamera = zoom;

		var shot = new GameObject("ScreenShotCamera");
		var shotCamera = shot.AddComponent<Camera>();
		shotCamera.enabled = false;
		shotCamera.cullingMask = ~(1 << GuiLayer);
		shot.AddComponent<ScreenShotCameraController>();

		// An island 100 units wide in 10 x 10 tiles: land around 3.5 units up, hills to 14 with snow from
		// 7, sand up to half a unit above the water, the sea floor at -4 along the border.
		var natureGo = new GameObject("Nature");
		var nature = natureGo.AddComponent<NatureController>();
		nature.Size = 100;
		nature.Segments = 10;
		nature.SubSegments = 1;
		nature.WaterLevel = WaterLevel;
		nature.MountainLevel = 7;
		nature.BeachOffset = 0.5f;
		nature.MinY = -4;
		nature.MaxY = 14;
		nature.EdgeMinY = -4;
		nature.MaxDiff = 1.5f;
		nature.RandomScale = 0.035f;
		nature.RandomOctaves = 3;
		nature.RandomPersistence = 0.5f;
		nature.RandomResolution = 2;
		nature.RandomStartFactor = 3.5f;
		nature.RandomMaxFactor = 12;
		nature.WaterDepth = 1.2f;
		nature.HighWaterLayers = 4;
		nature.LowWaterLayers = 2;
		// More water layers with a gigabyte of memory.
		var memory = ScriptableObject.CreateInstance<DeviceLockAndroidMemory>();
		memory.minimumRamRequired = 1024;
		nature.HighResWater = Filter("HighResWater", memory);
		nature.WaterMaterial = WorldMaterial("Water");
		nature.WaterEdgeMaterial = WorldMaterial("WaterEdge");

		var water = new GameObject("Water");
		EngineHost.MakePrefab(water);
		water.AddComponent<MeshFilter>();
		water.AddComponent<MeshRenderer>().sharedMaterial = nature.WaterMaterial;
		water.AddComponent<SegmentWater>().EdgeMaterial = nature.WaterEdgeMaterial;

		var segment = new GameObject("Segment");
		EngineHost.MakePrefab(segment);
		var tile = segment.AddComponent<NatureSegment>();
		tile.ShadowMaterial = WorldMaterial("Shadow");
		tile.WaterPrefab = water;
		// LOD meshes always in the overview; in the zoom view only on small screens.
		tile.UseLODOverview = Filter("LODOverView");
		tile.UseLODZoomview = Filter("LODZoomView", ScriptableObject.CreateInstance<DeviceLockAndroidSmallScreen>());
		nature.NatureSegmentPrefab = segment;

		// The texture sizes follow the largest texture the device takes (files under Resources/Textures).
		var textures = natureGo.AddComponent<TextureController>();
		textures.HighResTextureLock = Filter("HighResTexture", TextureSize(2048));
		textures.HighResSkyboxTextureLock = Filter("HighResSkyboxTexture", TextureSize(4096));
		textures.SuperHighResTextureLock = Filter("SuperHighResTexture", TextureSize(4096));
		textures.TreeMaterial = WorldMaterial("Tree");
		textures.FadeTreeMaterial = WorldMaterial("TreeFade");
		textures.EdgeMaterial = WorldMaterial("Edge");
		textures.SubFoilageMaterial = WorldMaterial("SubFoilage");
		textures.GroundMaterial = WorldMaterial("Ground");
		textures.GroundSand = WorldMaterial("GroundSand");
		textures.GroundSnow = WorldMaterial("GroundSnow");
		textures.GroundSnowSand = WorldMaterial("GroundSnowSand");
		// One sky per light set of the day (day, dusk, night, dawn).
		textures.SkyboxTextures = new[] { "skyDay", "skyDusk", "skyNight", "skyDawn" };

		// Six first forests of six to twelve trees, half of them dense.
		var trees = new GameObject("TreeController").AddComponent<TreeController>();
		trees.InitialForests = 6;
		trees.DenseForestPercentage = 0.5f;
		trees.ForestTreesInnerSpread = 3;
		trees.ForestIterations = 5;
		trees.ForestSpread = 1;
		trees.ForestsTreeRange = new Vector2(6, 12);
		trees.TreeDensityRadius = 10;
		var models = new GameObject("TreeModels");
		EngineHost.MakePrefab(models);
		trees.treeBrushes = new[] {
			Brush(TreeCategory.Pine, models, 1f, 0.8f, 5f),
			Brush(TreeCategory.Birch, models, 1f, 0.7f, 4f),
			Brush(TreeCategory.Spruce, models, 1.2f, 1f, 6f),
			Brush(TreeCategory.Alder, models, 1f, 0.9f, 3.5f),
			Brush(TreeCategory.Oak, models, 1.5f, 1.6f, 4.5f),
		};
	}

	static GameObject WorldCamera(string name) {
		var go = new GameObject(name);
		var cam = go.AddComponent<Camera>();
		cam.cullingMask = ~(1 << GuiLayer);
		cam.farClipPlane = 500;
		go.AddComponent<CullableCamera>();
		return go;
	}

	static Material WorldMaterial(string name) {
		var material = new Material(Shader.Find("Nature/" + name));
		material.name = name;
		return material;
	}

	static DeviceLockAndroidTexture TextureSize(int size) {
		var check = ScriptableObject.CreateInstance<DeviceLockAndroidTexture>();
		check.minimumTextureSizeSupport = size;
		return check;
	}

	/// <summary>A brush of one tree: a trunk of that width and height with a lower LOD trunk, a
	/// shadow quad and two bird perches in the crown (children of the prefab holder).</summary>
	static TreeBrush Brush(TreeCategory kind, GameObject models, float radius, float width, float height) {
		var tree = ScriptableObject.CreateInstance<NatureObject>();
		tree.name = kind.ToString();
		tree.Category = NatureObjectCategory.Tree;
		tree.Radius = radius;
		tree.SharedMesh = Trunk(kind + "Tree", width, height);
		tree.SharedLODMesh = Trunk(kind + "TreeLOD", width, height);
		tree.SharedShadowMesh = Placeholders.Quad();
		tree.StemLength = height * 0.3f;
		tree.StemRadius = 0.3f;
		var perches = new Transform[2];
		for (int i = 0; i < perches.Length; i++) {
			perches[i] = new GameObject(kind + "Perch" + i).transform;
			perches[i].SetParent(models.transform, false);
			perches[i].localPosition = new Vector3(i == 0 ? width * 0.5f : -width * 0.5f, height * 0.8f, 0);
		}
		tree.BirdPlacements = perches;

		var brush = ScriptableObject.CreateInstance<TreeBrush>();
		brush.name = brush.Name = kind.ToString();
		brush.BrushId = kind;
		brush.Trees = new[] { tree };
		return brush;
	}

	static Mesh Trunk(string name, float width, float height) {
		var mesh = Placeholders.Box(new Vector3(width, height, width));
		mesh.name = name;
		mesh.vertices = mesh.vertices.Select(v => v + new Vector3(0, height * 0.5f, 0)).ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>The trees standing on the map's tiles.</summary>
	internal static List<TreeObjectInstance> Trees() {
		var field = typeof(NatureSegment).GetField("trees", BindingFlags.Instance | BindingFlags.NonPublic);
		return NatureController.Instance.GetComponentsInChildren<NatureSegment>()
			.SelectMany(s => (List<TreeObjectInstance>)field.GetValue(s) ?? new List<TreeObjectInstance>()).ToList();
	}

	/// <summary>Where the camera's line of sight meets the ground or the water.</summary>
	internal static Vector3 LookPoint(Camera cam) {
		var ray = new Ray(cam.transform.position, cam.transform.forward);
		Vector3 ground = NatureLib.GetPointByRay(ray, 0.01f, 20);
		float enter;
		if((ground == Vector3.zero || ground.y < WaterLevel) && NatureController.Instance.WaterPlane.Raycast(ray, out enter)) {
			return ray.GetPoint(enter);
		}
		return ground;
	}

	static partial void ShowWorld(TextWriter w) {
		var nc = NatureController.Instance;
		if(nc == null) {
			return;
		}
		w.WriteLine("view: {0}", nc.ViewMode);
		var tiles = nc.GetComponentsInChildren<NatureSegment>();
		if(tiles.Length > 0) {
			int water = tiles.Count(t => t.GetComponentsInChildren<SegmentWater>().Length > 0);
			var field = typeof(NatureSegment).GetField("ActiveGroundMaterial", BindingFlags.Instance | BindingFlags.NonPublic);
			var ground = tiles.Select(t => (Material)field.GetValue(t)).ToList();
			var textures = TextureController.Instance;
			int beach = ground.Count(m => m == textures.GroundSand || m == textures.GroundSnowSand);
			int snow = ground.Count(m => m == textures.GroundSnow || m == textures.GroundSnowSand);
			w.WriteLine("ground: {0} to {1}, water at {2}", Commands.F(tiles.Min(t => t.MinY)), Commands.F(tiles.Max(t => t.MaxY)), Commands.F(nc.WaterLevel));
			w.WriteLine("tiles: {0}, {1} with water, {2} with beach, {3} with snow", tiles.Length, water, beach, snow);
		}
		var kinds = Trees().GroupBy(t => t.OriginTreeBrush.BrushId).OrderBy(g => g.Key).Select(g => g.Count() + " " + g.Key).ToList();
		w.WriteLine("trees: {0}", kinds.Count > 0 ? string.Join(", ", kinds) : "none");
		if(nc.ViewMode == NatureViewMode.ZoomView && Cameras != null) {
			Camera cam = Cameras.zoomviewCamera.GetCamera();
			Vector3 p = cam.transform.position, at = LookPoint(cam);
			w.WriteLine("zoom camera: at ({0}, {1}, {2}) looking at map {3} {4}", Commands.F(p.x), Commands.F(p.y), Commands.F(p.z), Commands.F(at.x), Commands.F(at.z));
		}
	}
}
