/*
 * Drives the loaded Main scene through TestGame: each test boots with its own seed and runs the
 * engine briefly. The tests check the island's tiles, water and trees, the bird tree index, and
 * how the overview, zoom and screenshot cameras move and aim. Time only advances through
 * EngineHost.Run and Step, so every position check is taken at a known simulated moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("Engine")]
public class WorldTests {

	/// <summary>How far the point lies from the camera's line of sight.</summary>
	static float OffSight(Camera cam, Vector3 point) {
		// forward is a unit vector, so the length of the cross product is the perpendicular
		// distance from the point to the sight line.
		return Vector3.Cross(cam.transform.forward, point - cam.transform.position).magnitude;
	}

	static Vector3 MapPoint(float x, float z) {
		return new Vector3(x, NatureLib.GetDepth(x, z), z);
	}

	[Fact]
	public void MainComesUpAsAnIslandWithHillsWaterAndForests() {
		LoadMain(31, 0.03f);
		string screen = Run("wait 1", "show", "height 50 50");

		var nc = NatureController.Instance;
		var tiles = nc.GetComponentsInChildren<NatureSegment>();
		Assert.Equal(nc.Segments * nc.Segments, tiles.Length);
		// Land above the water, sea floor under it; the border lies at its lowest.
		Assert.True(tiles.Max(t => t.MaxY) > nc.WaterLevel + 2);
		Assert.True(tiles.Min(t => t.MinY) < nc.WaterLevel);
		Assert.Equal(nc.EdgeMinY, NatureLib.GetDepth(0, 0));
		// The far corner (Size, Size) falls in the last tile, id Segments² − 1.
		Assert.Equal(nc.Segments * nc.Segments - 1, nc.GetSegementID(new Vector2(nc.Size, nc.Size)));
		// Water shows on exactly the tiles whose ground dips under the level; the border tiles all do.
		foreach(var t in tiles) {
			// Every tile has water children exactly when its lowest ground lies below the water
			// level.
			Assert.Equal(t.MinY < nc.WaterLevel, t.GetComponentsInChildren<SegmentWater>().Length > 0);
		}
		Assert.Contains(tiles, t => t.MinY > nc.WaterLevel);

		var trees = MainScene.Trees();
		Assert.NotEmpty(trees);
		// Each tree stands on the ground height at its x and z, to three decimals.
		Assert.All(trees, t => Assert.Equal(NatureLib.GetDepth(t.Positions.x, t.Positions.z), t.Positions.y, 3));

		Assert.Contains("view: OverView", screen);
		Assert.Matches(@"tiles: 100, \d+ with water, \d+ with beach, \d+ with snow", screen);
		Assert.Matches(@"trees: \d+ (Pine|Birch|Spruce|Alder|Oak)", screen);
	}

	[Fact]
	public void TheTreeIndexOfTheBirdsHoldsTreesAtOnePlaceAndReportsWhatItRemoves() {
		var index = new KdTree<string>(2);
		foreach(float x in new[] { 10f, 20f, 30f, 40f }) {
			index.Add(new Vector2(x, x), "at " + x);
		}
		for(int i = 0; i < 4; i++) {
			index.Add(new Vector2(5, 5), "at 5");
		}
		// All four adds at (5,5) are kept, giving 4 + 4 = 8 entries.
		Assert.Equal(8, index.Count);

		// With the last argument true, Get also removes the entry it finds: the count drops to 7
		// and a second lookup at (30,30) fails.
		Assert.True(index.Get(new Vector2(30, 30), out string removed, true));
		Assert.Equal("at 30", removed);
		Assert.Equal(7, index.Count);
		Assert.False(index.Get(new Vector2(30, 30), out removed));
		// With (30,30) gone, (20,20) at about 9.9 is nearer to (27,27) than (40,40) at about 18.4.
		Assert.Equal("at 20", index.NearestNeighbor(new Vector2(27, 27)).data);
	}

	[Fact]
	public void TheOverviewCameraSeesTheWholeMap() {
		LoadMain(32, 0.03f);
		Camera cam = CameraController.Instance.MainCamera;
		Assert.Same(CameraController.Instance.overviewCamera.GetCamera(), cam);
		float size = NatureController.Instance.Size;
		// All four ground corners must project inside the screen.
		foreach(var corner in new[] { MapPoint(0, 0), MapPoint(size, 0), MapPoint(0, size), MapPoint(size, size) }) {
			Vector3 p = cam.WorldToScreenPoint(corner);
			Assert.InRange(p.x, 0, Screen.width);
			Assert.InRange(p.y, 0, Screen.height);
		}
	}

	[Fact]
	public void ZoomingInLooksAtTheMapPointAndBackFliesOverTheMapAgain() {
		LoadMain(33, 0.03f);
		var cams = CameraController.Instance;
		var nc = NatureController.Instance;
		var overview = cams.overviewCamera;
		Vector3 home = overview.transform.position;
		Vector3 target = MapPoint(40, 60);

		cams.SwitchToZoomView(target);
		// One step is enough for the camera and view-mode switch to take effect.
		EngineHost.Step();

		Camera zoom = cams.zoomviewCamera.GetCamera();
		Assert.Equal(NatureViewMode.ZoomView, nc.ViewMode);
		Assert.Same(zoom, cams.MainCamera);
		Assert.True(zoom.gameObject.activeInHierarchy);
		Assert.False(overview.gameObject.activeInHierarchy);
		target.y = Mathf.Max(target.y, nc.WaterLevel);
		// The zoom camera starts more than 25 units out; after a second it is 5 to 15 units away
		// and aims within 0.5 of the target.
		Assert.True(Vector3.Distance(zoom.transform.position, target) > 25, "the zoom camera comes in from far out");
		EngineHost.Run(1);
		Assert.InRange(OffSight(zoom, target), 0, 0.5f);
		Assert.InRange(Vector3.Distance(zoom.transform.position, target), 5, 15);
		Assert.Matches(@"zoom camera: at \(.*\) looking at map", Run("show"));

		// Back: the zoom camera first plays its way out for a second, then the overview flies from there.
		cams.SwtichToOverView();
		float start = Time.time;
		// Steps until the view mode leaves ZoomView; the way out lasts 1 to 1.1 s of simulated
		// time.
		while(nc.ViewMode == NatureViewMode.ZoomView) {
			EngineHost.Step();
		}
		Assert.InRange(Time.time - start, 1, 1.1f);
		Vector3 from = zoom.transform.position;
		Assert.True(Vector3.Distance(from, target) > 25, "the way out ends far out");
		Assert.Same(overview.GetCamera(), cams.MainCamera);
		Assert.False(zoom.gameObject.activeInHierarchy);
		Assert.True(overview.Zooming);
		// The overview flight starts exactly where the zoom camera ended.
		Assert.Equal(from, overview.transform.position);

		EngineHost.Run(overview.ZoomDuration / 2);
		Assert.True(overview.Zooming);
		float halfway = Vector3.Distance(overview.transform.position, home);
		// Halfway through ZoomDuration the camera lies between that start and home, at least one
		// unit from each.
		Assert.InRange(halfway, 1, Vector3.Distance(from, home) - 1);

		EngineHost.Run(overview.ZoomDuration / 2 + 0.1f);
		Assert.False(overview.Zooming);
		Assert.Equal(home, overview.transform.position);
		// Right after the flight the timer is still above -2; two seconds later it equals -2.
		Assert.True(overview.ZoomTimer > -2);
		EngineHost.Run(2);
		Assert.Equal(-2, overview.ZoomTimer);
	}

	[Fact]
	public void TreesOnTheLineOfSightFadeWhileTheOverviewFliesBackAndReturnAfter() {
		LoadMain(34, 0.03f);
		var cams = CameraController.Instance;
		var trees = TreeController.Instance;
		// A tree on dry land (one under water would wither) where the zoom camera's sight meets the ground:
		// a hill between the camera and the target may hide the target.
		Vector3 target = Enumerable.Range(0, 400).Select(i => MapPoint(20 + i % 20 * 3, 20 + i / 20 * 3))
			.First(p => p.y > NatureController.Instance.WaterLevel + 1);
		cams.SwitchToZoomView(target);
		EngineHost.Run(1);
		Transform zoom = cams.zoomviewCamera.transform;
		// The tree goes where the zoom camera's view ray first meets the ground, which puts it on
		// that camera's line of sight.
		Vector3 seen = NatureLib.GetPointByRay(new Ray(zoom.position, zoom.forward), 0.001f, 10);
		var brush = trees.treeBrushes[0];
		var tree = trees.PlaceTree(new Vector2(seen.x, seen.z), brush, brush.Trees[0], true);
		tree.GrowTo(tree.MaxGrowth);
		EngineHost.Run(0.5f);
		// Half a second after full growth the tree is fully shown.
		Assert.Equal(1, tree.Fade);

		cams.SwtichToOverView();
		// Lets the one-second way out pass, then tracks the lowest fade while the overview flies.
		EngineHost.Run(1);
		float least = 1;
		while(cams.overviewCamera.Zooming) {
			EngineHost.Step();
			least = Mathf.Min(least, tree.Fade);
		}
		Assert.True(least < 0.5f);

		// 2.5 s after the flight the tree is back to full.
		EngineHost.Run(2.5f);
		Assert.Equal(1, tree.Fade);
	}

	[Fact]
	public void APhotoLooksAtItsTargetOrAlongTheZoomCamera() {
		LoadMain(35, 0.03f);
		var cams = CameraController.Instance;
		cams.SwitchToZoomView(MapPoint(50, 50));
		EngineHost.Step();
		var shooter = ScreenShotCameraController.Instance;
		Camera shot = shooter.GetComponent<Camera>(), zoom = cams.zoomviewCamera.GetCamera();

		shooter.TakeScreenShot(null);
		// Without a target, the shot copies the zoom camera's position and direction.
		Assert.Equal(zoom.transform.position, shot.transform.position);
		Assert.InRange(Vector3.Angle(zoom.transform.forward, shot.transform.forward), 0, 0.01f);

		var target = new GameObject("Target").transform;
		target.position = MapPoint(52, 55);
		shooter.TakeScreenShot(target);
		// With a target, the shot camera aims at it to within 0.01 units of its sight line.
		Assert.InRange(OffSight(shot, target.position), 0, 0.01f);
	}
}
