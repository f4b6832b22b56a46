using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The GUI and the tools: the GUI camera (with the photo flash), the tool bar (raise, dig, tree, axe,
/// magnifier), the tree-kind bar with its close button, the back and camera buttons of the zoom view,
/// the photo preview, the tools with the tool controller, touch, sound and tween, the sound assets and
/// the ambience, and the effects the tools fire.
/// </summary>
public static partial class MainScene {

	/// <summary>The GUI; the animals part hands it the food bar.</summary>
	internal static GuiController Gui;

	// The GUI camera shows 10 units of height (76.8 px a unit on 1024 x 768); world y 0 is the bottom row.
	static readonly Vector3 GuiCameraPosition = new Vector3(0, 4, -10);

	static partial void BuildGui() {
		// Touch first: the buttons' one-frame states are read by the bars later in the same frame.
		var touch = new GameObject("SimplyTouch").AddComponent<SimplyTouch>();
		var audio = new GameObject("SimplyAudio").AddComponent<SimplyAudio>();
		audio.LoopSrcCount = 8;
		new GameObject("SimplyTween").AddComponent<SimplyTween>();
		BuildAudioHub();
		var ambience = new GameObject("Ambience").AddComponent<Ambience>();
		ambience.OverViewLoop = Loop("AmbienceOverView");
		ambience.ZoomViewLoop = Loop("AmbienceZoomView");

		Material material = new Material(Shader.Find("Nature/Gui"));
		var camera = new GameObject("GuiCamera").AddComponent<Camera>();
		camera.transform.position = GuiCameraPosition;
		camera.orthographic = true;
		camera.orthographicSize = 5;
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 20;
		camera.cullingMask = 1 << GuiLayer;
		camera.depth = 10;
		var flash = GuiObject("Flash", camera.transform, new Vector3(0, 0, 1), new Vector3(14, 10, 0.01f), material);
		camera.gameObject.AddComponent<CameraFade>().FadeRenderer = flash.GetComponent<Renderer>();
		Cameras.guiCamera = camera;
		touch.MainCamera = camera;

		var tools = new GameObject("ToolController");
		var toolController = tools.AddComponent<ToolController>();
		var raise = Tool<RaiseTool>(tools, "RaiseTool");
		raise.Radiance = 5;
		raise.Strength = 3;
		var dig = Tool<DigTool>(tools, "DigTool");
		dig.Radiance = 5;
		dig.Strength = -3;
		var tree = Tool<TreeTool>(tools, "TreeTool");
		tree.SmallScreenFilter = Filter("SmallScreen", ScriptableObject.CreateInstance<DeviceLockAndroidSmallScreen>());
		var axe = Tool<RemoveTreeTool>(tools, "AxeTool");
		axe.RadianSize = 3;
		var zoom = Tool<ZoomTool>(tools, "ZoomTool");
		var photo = Tool<CameraTool>(tools, "CameraTool");
		photo.AnimalMask = 1 << AnimalLayer;

		var gui = new GameObject("GuiController");
		Gui = gui.AddComponent<GuiController>();
		Gui.GuiCamera = camera;
		Gui.buttonIntroCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Gui.buttonOutroCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Gui.treeTool = tree;

		// The tool bar along the bottom; each tool may also be dragged out of its button.
		var bar = Bar("ToolBar", gui.transform, Vector3.zero);
		var toolBar = bar.AddComponent<ToolBar>();
		toolBar.guiElem = bar.GetComponent<GuiElement>();
		string[] names = { "RaiseButton", "DigButton", "TreeButton", "AxeButton", "MagnifierButton" };
		toolBar.Tools = new NatureTool[] { raise, dig, tree, axe, zoom };
		toolBar.Buttons = names.Select((name, i) => GuiButton<Button>(name, bar.transform, new Vector3((i - 2) * 2, 0, 0), true, material)).ToArray();
		Gui.toolBar = toolBar;

		var magnifier = GuiObject("Magnifier", gui.transform, new Vector3(4, 0, -0.5f), new Vector3(1.2f, 1.2f, 0.1f), material);
		Gui.magnifyingGlass = magnifier.AddComponent<MagnifyingGlass>();
		Gui.magnifyingGlass.Home = toolBar.Buttons[4].transform;

		// The tree kinds, one button per brush of the tree controller, above the tool bar.
		var treeBar = Bar("TreeBar", gui.transform, new Vector3(0, 1.8f, 0));
		Gui.treeBar = treeBar.GetComponent<GuiElement>();
		TreeController treeController = EngineHost.AllObjects.Select(o => o.GetComponent<TreeController>()).First(t => t != null);
		Gui.treeKinds = treeController.treeBrushes.Select(b => b.BrushId).ToArray();
		Gui.treeButtons = Gui.treeKinds.Select((kind, i) => GuiButton<Button>("Tree_" + kind, treeBar.transform, new Vector3((i - (Gui.treeKinds.Length - 1) * 0.5f) * 2, 0, 0), false, material)).ToArray();
		Gui.closeButton = Single<CloseButton>("CloseButton", gui.transform, new Vector3(5.8f, 1.8f, 0), material);
		Gui.closeButton.guiElem = Gui.closeButton.GetComponent<GuiElement>();

		// The zoom view: back at the top left, the camera bottom right (the food bar takes the middle).
		Gui.backButton = Single<BackButton>("BackButton", gui.transform, new Vector3(-5.8f, 8, 0), material);
		Gui.backButton.guiElem = Gui.backButton.GetComponent<GuiElement>();
		var cameraBar = new GameObject("CameraBar");
		cameraBar.transform.SetParent(gui.transform, false);
		Gui.cameraButton = Single<CameraButton>("CameraButton", cameraBar.transform, new Vector3(5.6f, 0, 0), material);
		Gui.cameraButton.guiElem = Gui.cameraButton.GetComponent<GuiElement>();
		var cameraToolBar = cameraBar.AddComponent<ToolBar>();
		cameraToolBar.Buttons = new Button[] { Gui.cameraButton };
		cameraToolBar.Tools = new NatureTool[] { photo };

		// The shutter the camera tool shows while it is selected.
		var shutter = new GameObject("Shutter");
		EngineHost.MakePrefab(shutter);
		BuildButton<Button>(shutter, GuiCameraPosition + new Vector3(5.6f, -2.2f, 10), false, material);
		photo.CameraIndicatorPrefab = shutter;

		var preview = GuiObject("PhotoPreview", gui.transform, new Vector3(0, 4.5f, 0.5f), new Vector3(8, 6, 0.01f), material);
		Gui.photoPreview = preview.GetComponent<Renderer>();

		BuildToolEffects();
	}

	static T Tool<T>(GameObject parent, string name) where T : NatureTool {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	static GameObject Bar(string name, Transform parent, Vector3 position) {
		var go = new GameObject(name);
		go.layer = GuiLayer;
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		go.AddComponent<GuiElement>();
		return go;
	}

	/// <summary>A button that shows and hides on its own (its GuiElement on itself).</summary>
	static T Single<T>(string name, Transform parent, Vector3 position, Material material) where T : Button {
		var button = GuiButton<T>(name, parent, position, false, material);
		button.gameObject.AddComponent<GuiElement>();
		return button;
	}

	static T GuiButton<T>(string name, Transform parent, Vector3 position, bool dragOut, Material material) where T : Button {
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return BuildButton<T>(go, position, dragOut, material);
	}

	/// <summary>A Button with its touch area (a box collider on the GUI layer) and a ButtonView child that animates.</summary>
	static T BuildButton<T>(GameObject go, Vector3 position, bool dragOut, Material material) where T : Button {
		go.layer = GuiLayer;
		go.transform.localPosition = position;
		go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1);
		var touch = go.AddComponent<STColliderButton>();
		touch.Priority = (int)TouchPriority.GUI;
		touch.AllowMouseout = dragOut;
		var button = go.AddComponent<T>();
		button.TouchButton = touch;
		var view = GuiObject(go.name + "View", go.transform, Vector3.zero, new Vector3(1.4f, 1.4f, 0.2f), material);
		view.AddComponent<ButtonView>().HidePosition = 2;
		return button;
	}

	static GameObject GuiObject(string name, Transform parent, Vector3 position, Vector3 size, Material material) {
		var go = new GameObject(name);
		go.layer = GuiLayer;
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		go.AddComponent<MeshFilter>().sharedMesh = Placeholders.Box(size);
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return go;
	}

	/// <summary>Every sound slot gets its own asset with a blank clip, named as the slot.</summary>
	static void BuildAudioHub() {
		var hub = new GameObject("AudioHub").AddComponent<AudioHub>();
		foreach(var field in typeof(AudioHub).GetFields().Where(f => typeof(SABase).IsAssignableFrom(f.FieldType))) {
			field.SetValue(hub, field.FieldType == typeof(SALoop) ? Loop(field.Name) : Effect(field.Name));
		}
	}

	static SAEffect Effect(string name) {
		var effect = ScriptableObject.CreateInstance<SAEffect>();
		effect.name = name;
		effect.Clips = new[] { Placeholders.Sound(name, 0.5f) };
		return effect;
	}

	static SALoop Loop(string name) {
		var loop = ScriptableObject.CreateInstance<SALoop>();
		loop.name = name;
		loop.Clips = new[] { Placeholders.Sound(name, 2f) };
		return loop;
	}

	/// <summary>The tools' markers: dirt where the ground moves, splashes on water, leaves where trees grow, the axe's trail and chips.</summary>
	static void BuildToolEffects() {
		var dirt = new GameObject("DirtMarker").AddComponent<DirtMarker>();
		dirt.p1 = Particles("Dirt", dirt.transform);
		dirt.p2 = Particles("Dust", dirt.transform);
		Particles("Splash", new GameObject("WaterMarker").AddComponent<WaterMarker>().transform);
		Particles("Leaves", new GameObject("GrowMarker").AddComponent<GrowMarker>().transform);
		var trail = new GameObject("CutTrail");
		trail.AddComponent<TrailRenderer>().enabled = false;
		trail.AddComponent<CutTrail>();
		var cut = new GameObject("CutEffect");
		cut.AddComponent<ParticleSystem>().enableEmission = false;
		cut.AddComponent<CutEffect>().Holder = cut.transform;
		var surface = new GameObject("WaterSurcfaceEffect");
		surface.AddComponent<ParticleSystem>().enableEmission = false;
		surface.AddComponent<WaterSurcfaceEffect>();
	}

	/// <summary>A particle system that emits only while a marker turns it on (ten particles a frame).</summary>
	static ParticleSystem Particles(string name, Transform parent) {
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		var particles = go.AddComponent<ParticleSystem>();
		particles.enableEmission = false;
		particles.emissionRate = 300;
		particles.startLifetime = 1;
		return particles;
	}

	static partial void ShowGui(TextWriter w) {
		var gui = GuiController.Instance;
		if(gui == null) {
			return;
		}
		var buttons = EngineHost.AllObjects.Select(o => o.GetComponent<Button>())
			.Where(b => b != null && b.gameObject.activeInHierarchy && b.TouchButton != null && b.TouchButton.enabled)
			.Select(b => {
				Vector3 p = gui.GuiCamera.WorldToScreenPoint(b.GetComponent<Collider>().bounds.center);
				return string.Format("{0}{1} ({2}, {3})", b.name, b.Selected ? "*" : "", Commands.F(p.x), Commands.F(p.y));
			});
		w.WriteLine("buttons: {0}", string.Join(", ", buttons));
		NatureTool tool = ToolController.Instance.currentTool;
		w.WriteLine("tool: {0}", tool == null ? "none" : tool.name + (tool is TreeTool ? " (" + ((TreeTool)tool).SelectedBrush + ")" : ""));
		w.WriteLine("open bar: {0}", gui.treeBar.Showing ? "tree kinds" : "none");
		if(gui.magnifyingGlass.MagnifierOut) {
			Vector2 m = gui.magnifyingGlass.ScreenCoordCenterMagnifier();
			w.WriteLine("magnifier: out at ({0}, {1})", Commands.F(m.x), Commands.F(m.y));
		}
		Texture photo = gui.photoPreview.material.mainTexture;
		w.WriteLine("photo preview: {0}", !gui.PreviewPhotoIsShowing ? "none" : photo == null ? "showing" : string.Format("showing {0} {1}x{2}", photo.name, photo.width, photo.height));
	}
}
