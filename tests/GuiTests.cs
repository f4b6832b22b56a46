/*
 * Tests of the tool bar, the terrain tools, tree planting and felling, the magnifier's zoom view
 * and the photo preview, each played through TestGame's text commands on a freshly loaded island.
 * DryTile picks a map point on a high tile clear of the edge, the forests and the bars. Tool
 * effects are then measured by reading the ground height there, or the tile holding it, before and
 * after a command. Screen points of GUI buttons come from Commands.ObjectToScreen, and map points
 * are passed as "map x z".
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The tool bar and the tools, the zoom view and the photo, played through the start's commands.</summary>
[Collection("Engine")]
public class GuiTests {

	static GuiController Gui { get { return GuiController.Instance; } }
	/// <summary>
	/// Null when no tool is selected.
	/// </summary>
	static NatureTool Tool { get { return ToolController.Instance.currentTool; } }

	/// <summary>Drags the magnifier from its button onto the map point (50, 50).</summary>
	static void DragMagnifier(float seconds) {
		Vector3 from = Commands.ObjectToScreen("MagnifierButton");
		// The drag goes from the button's screen point to map point (50, 50) over the given
		// seconds. At 0.2 seconds it does not zoom (see ShortMagnifierDragDoesNotZoom).
		Run(Line("drag {0} {1} map 50 50 {2}", from.x, from.y, seconds));
	}

	/// <summary>The middle of a tile whose ground is well above the water, away from the border and the forests,
	/// on screen above the bars (a press under the open tree bar hits its buttons).</summary>
	static Vector3 DryTile() {
		// Keeps tiles whose lowest ground is more than 0.5 above the water, with centres between
		// 20 and 80 in x and z, above the bars and with no tree within 8 units. First throws if
		// none qualifies.
		var tile = NatureController.Instance.GetComponentsInChildren<NatureSegment>()
			.Where(s => s.MinY > MainScene.WaterLevel + 0.5f)
			.Select(s => s.GetComponent<Collider>().bounds.center)
			.First(c => c.x > 20 && c.x < 80 && c.z > 20 && c.z < 80 && AboveBars(c.x, c.z)
				&& !NatureLib.TestCollisionMasked(new Vector2(c.x, c.z), 8, CollisionMask.Tree));
		// Only x and z are used by the callers, so y is set to 0.
		return new Vector3(tile.x, 0, tile.z);
	}

	static NatureSegment TileAt(Vector3 p) {
		return NatureController.Instance.GetComponentsInChildren<NatureSegment>().First(s => {
			Bounds b = s.GetComponent<Collider>().bounds;
			// Bounds are half-open, so a point on an edge shared by two tiles belongs to one tile
			// only. First throws when the point lies on no tile.
			return p.x >= b.min.x && p.x < b.max.x && p.z >= b.min.z && p.z < b.max.z;
		});
	}

	static float Height(Vector3 p) { return NatureLib.GetDepth(new Vector2(p.x, p.z)); }

	[Fact]
	public void RaiseToolLiftsTheGroundUnderTheDrag() {
		LoadMain(21, 1f);
		Vector3 p = DryTile();
		float before = Height(p);
		// Drags 6 units across the point over one second with the raise tool.
		Run("tap RaiseButton", Line("drag map {0} {1} map {2} {1} 1", p.x - 3, p.z, p.x + 3));
		Assert.IsType<RaiseTool>(Tool);
		Assert.True(Height(p) > before + 0.5f, "height " + before + " -> " + Height(p));
	}

	[Fact]
	public void DigToolLowersTheGroundAndTheTileGetsWater() {
		LoadMain(22, 1f);
		Vector3 p = DryTile();
		NatureSegment tile = TileAt(p);
		// Passing true includes inactive children, so the tile's water object is found while still
		// hidden.
		var water = tile.GetComponentsInChildren<SegmentWater>(true)[0];
		float before = Height(p);
		Assert.False(water.gameObject.activeSelf);
		Run("tap DigButton");
		// Digs up to six times, stopping as soon as the tile's water appears.
		for(int i = 0; i < 6 && !water.gameObject.activeSelf; i++) {
			Run(Line("drag map {0} {1} map {2} {1} 1", p.x - 3, p.z, p.x + 3));
		}
		Assert.True(Height(p) < before - 1, "height " + before + " -> " + Height(p));
		Assert.True(tile.MinY < MainScene.WaterLevel);
		Assert.True(water.gameObject.activeSelf);
	}

	[Fact]
	public void TreeToolPlantsTheChosenKindAndHoldingGrowsThem() {
		LoadMain(23, 1f);
		Vector3 p = DryTile();
		Run("tap TreeButton");
		Assert.True(Gui.treeBar.Showing);
		Run("tap Tree_Oak");
		Assert.Equal(TreeCategory.Oak, ((TreeTool)Tool).SelectedBrush);

		// Holding the press for 1.5 seconds grows the trees. Pressing the map also closes the tree
		// bar.
		Run(Line("press map {0} {1}", p.x, p.z), "wait 1.5");
		Assert.False(Gui.treeBar.Showing);
		// Oaks within 6 units of the press are gathered before the release, and at least one must
		// be fully grown.
		var planted = MainScene.Trees().Where(t => t.OriginTreeBrush.BrushId == TreeCategory.Oak
			&& Vector2.Distance(new Vector2(t.Positions.x, t.Positions.z), new Vector2(p.x, p.z)) < 6).ToList();
		Run("release");
		Assert.NotEmpty(planted);
		Assert.Contains(planted, t => t.Growth >= t.MaxGrowth);
	}

	[Fact]
	public void AxeFellsTheTreesUnderItAndTheyAreRemoved() {
		LoadMain(24, 1f);
		Vector3 p = DryTile();
		Run("tap TreeButton", "tap Tree_Pine", Line("press map {0} {1}", p.x, p.z), "wait 1", "release");
		// The first tree within 5 units is the one felled. Its position and height are recorded
		// for the checks after the axe.
		TreeObjectInstance tree = MainScene.Trees().First(t => Vector2.Distance(new Vector2(t.Positions.x, t.Positions.z), new Vector2(p.x, p.z)) < 5);
		Vector3 at = tree.Positions;
		float size = tree.Scale.y;

		// Three frames after a half-second axe drag the tree must be shrinking in height, that is,
		// falling.
		Run("tap AxeButton", Line("drag map {0} {1} map {2} {1} 0.5", at.x - 3, at.z, at.x + 3), "frames 3");
		Assert.True(tree.Scale.y < size, "the tree falls");
		Run("wait 3");
		Assert.DoesNotContain(tree, MainScene.Trees());
	}

	[Fact]
	public void MagnifierDraggedOntoTheMapZoomsThereAndBackReturns() {
		LoadMain(25, 1f);
		TextWriter stderr = Console.Error;
		var log = new StringWriter();
		// The stub Debug writes to standard error, so it is captured here to check for logged
		// exceptions. The finally puts the real stream back even when an assert fails.
		Console.SetError(log);
		try {
			DragMagnifier(1);
			// The zoom camera comes in from far out and takes no drag meanwhile.
			Assert.Equal(NatureViewMode.ZoomView, NatureController.Instance.ViewMode);
			Transform zoom = CameraController.Instance.MainCamera.transform;
			// The point the zoom aims at: the ground at (50, 50) or the water surface, whichever
			// is higher.
			var point = new Vector3(50, Mathf.Max(NatureLib.GetDepth(50, 50), MainScene.WaterLevel), 50);
			Assert.True(Vector3.Distance(zoom.position, point) > 25, "at " + zoom.position);
			Run("drag 300 400 700 400 0.3", "wait 1");
			Vector3 look = MainScene.LookPoint(CameraController.Instance.MainCamera);
			Assert.True(Vector2.Distance(new Vector2(look.x, look.z), new Vector2(50, 50)) < 5, "looking at " + look);
			// Once settled, the camera looks within 5 units of (50, 50) and sits 5 to 15 units
			// from the point.
			Assert.InRange(Vector3.Distance(zoom.position, point), 5, 15);
			string screen = Run("show");
			// In the zoom view the bar offers Back and Camera but no Raise.
			Assert.Contains("BackButton", screen);
			Assert.Contains("CameraButton", screen);
			Assert.DoesNotContain("RaiseButton", screen);

			// Back: the way out first, then the overview.
			Run("tap BackButton", "wait 0.5");
			Assert.Equal(NatureViewMode.ZoomView, NatureController.Instance.ViewMode);
			Assert.True(Vector3.Distance(zoom.position, point) > 20, "on the way out at " + zoom.position);
			Run("wait 0.6");
			Assert.Equal(NatureViewMode.OverView, NatureController.Instance.ViewMode);
			Assert.Contains("RaiseButton", Run("show"));
		} finally {
			Console.SetError(stderr);
		}
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void ShortMagnifierDragDoesNotZoom() {
		LoadMain(26, 1f);
		DragMagnifier(0.2f);
		Run("wait 1");
		Assert.Equal(NatureViewMode.OverView, NatureController.Instance.ViewMode);
	}

	[Fact]
	public void PhotoIsTakenShownAndClosedByBack() {
		LoadMain(27, 1f);
		DragMagnifier(1);
		Run("wait 1.5", "tap CameraButton");
		Assert.IsType<CameraTool>(Tool);
		Run("tap Shutter(Clone)", "wait 1.5");
		Assert.True(Gui.PreviewPhotoIsShowing);
		Assert.Contains("photo preview: showing Photo", Run("show"));

		// Back first closes only the preview, so the view stays zoomed. Escape then leaves the
		// zoom view.
		Run("tap BackButton");
		Assert.False(Gui.PreviewPhotoIsShowing);
		Assert.Equal(NatureViewMode.ZoomView, NatureController.Instance.ViewMode);
		Run("key escape", "wait 1");
		Assert.Equal(NatureViewMode.OverView, NatureController.Instance.ViewMode);
	}

	[Fact]
	public void ToolBarSelectsReselectsTogglesAndDragsOut() {
		LoadMain(28, 1f);
		Run("tap RaiseButton");
		Assert.IsType<RaiseTool>(Tool);
		Run("tap DigButton");
		Assert.IsType<DigTool>(Tool);
		Assert.Contains("DigButton*", Run("show"));
		Run("tap DigButton");
		// Tapping the current tool's button again deselects it.
		Assert.Null(Tool);

		// The tree bar opens with its tool and closes with another tool or its close button.
		Run("tap TreeButton");
		Assert.True(Gui.treeBar.Showing);
		Run("tap AxeButton");
		Assert.False(Gui.treeBar.Showing);
		Run("tap TreeButton", "tap CloseButton");
		Assert.False(Gui.treeBar.Showing);
		Assert.IsType<TreeTool>(Tool);

		// Dragged out of its button, a tool is picked up and works on the map at once.
		Run("tap TreeButton");
		// The tree tool was current, so tapping its button deselects it.
		Assert.Null(Tool);
		Vector3 p = DryTile();
		float before = Height(p);
		Vector3 from = Commands.ObjectToScreen("RaiseButton");
		// Dragging straight out of the Raise button selects the tool and raises the ground under
		// the drag's end.
		Run(Line("drag {0} {1} map {2} {3} 1", from.x, from.y, p.x, p.z));
		Assert.IsType<RaiseTool>(Tool);
		Assert.True(Height(p) > before);
	}
}
