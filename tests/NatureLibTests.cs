/*
 * Tests NatureLib's process-wide map: the constructor builds one seeded 40 x 40 map for each test,
 * and the height, tool, mesh, collision and ray checks all read and change that same static state.
 * The shared Engine collection stops xUnit from running these tests alongside the other engine
 * tests. Grid samples the height every half unit, 81 x 81 points, and MaxNeighbourDiff finds the
 * steepest step between adjacent samples, which the height and tool tests bound by MaxDiff. A map
 * can only be created after DestroyCurrentMap, since CreateMap refuses a second map while one
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// NatureLib on a 40 x 40 map of 4 x 4 tiles (10 units each) with 2 grid cells per unit. Each test
/// gets a fresh map from the constructor and Dispose destroys it.
/// </summary>
[Collection("Engine")]
public class NatureLibTests : IDisposable
{
	/// <summary>
	/// Size and Cell set the sampling grid; EdgeMinY and MaxDiff go into the config and are then
	/// checked against the heights read back.
	/// </summary>
	const float Size = 40, Cell = 0.5f, EdgeMinY = -10, MaxDiff = 4;
	NatureLib.MapConfig config;

	public NatureLibTests()
	{
		// Clears any map a previous test left behind; without this the CreateMap below would be
		// refused and the assertion would fail.
		NatureLib.DestroyCurrentMap();
		// A fixed seed makes the random terrain come out the same on every run.
		UnityEngine.Random.InitState(7);
		config = new NatureLib.MapConfig {
			size = Size, segments = 4, subSegments = 2, minY = -50, maxY = 50, edgeMinY = EdgeMinY, maxDiff = MaxDiff,
			edgeTextureScale = 2 / Size, waterLevel = 0, waterLayers = 2, waterDepth = 1, mountainLevel = 5,
			randScale = 0.1f, randOctaves = 3, randPersistence = 0.5f, randResolution = 2, randStartFactor = 2, randMaxFactor = 6
		};
		// config is passed by ref and kept as a field, so a test can call CreateMap again with the
		// same settings.
		Assert.True(NatureLib.CreateMap(ref config));
	}

	public void Dispose()
	{
		NatureLib.DestroyCurrentMap();
	}

	static float[,] Grid()
	{
		// 40 / 0.5 + 1 = 81 samples per side, so the borders at both 0 and 40 are included.
		int n = (int)(Size / Cell) + 1;
		var g = new float[n, n];
		for (int j = 0; j < n; j++)
			for (int i = 0; i < n; i++)
				g[i, j] = NatureLib.GetDepth(i * Cell, j * Cell);
		return g;
	}

	static float MaxNeighbourDiff(float[,] g)
	{
		float worst = 0;
		for (int j = 0; j < g.GetLength(1); j++)
			for (int i = 0; i < g.GetLength(0); i++)
			{
				// Only the left and lower neighbours are compared, so each adjacent pair is
				// checked once; diagonals are not checked.
				if (i > 0) worst = Math.Max(worst, Math.Abs(g[i, j] - g[i - 1, j]));
				if (j > 0) worst = Math.Max(worst, Math.Abs(g[i, j] - g[i, j - 1]));
			}
		return worst;
	}

	[Fact]
	public void SecondMapIsRefusedUntilTheFirstIsDestroyed()
	{
		// The constructor already made a map, so this call must fail until that map is destroyed.
		Assert.False(NatureLib.CreateMap(ref config));
		NatureLib.DestroyCurrentMap();
		Assert.True(NatureLib.CreateMap(ref config));
	}

	[Fact]
	public void IslandFallsToEdgeMinYAtTheBorderAndVariesInside()
	{
		var g = Grid();
		int last = g.GetLength(0) - 1;
		for (int k = 0; k <= last; k++)
		{
			// Index 0 and index last (80) are the coordinates 0 and 40, so all four sides must sit
			// exactly at edgeMinY.
			Assert.Equal(EdgeMinY, g[k, 0]);
			Assert.Equal(EdgeMinY, g[0, k]);
			Assert.Equal(EdgeMinY, g[k, last]);
			Assert.Equal(EdgeMinY, g[last, k]);
		}
		var inner = new List<float>();
		// Indices 20 to 60 are the coordinates 10 to 30, the middle half of the island.
		for (int j = 20; j <= 60; j++)
			for (int i = 20; i <= 60; i++)
				inner.Add(g[i, j]);
		Assert.True(inner.Max() - inner.Min() > 1f, "interior is not flat");
		Assert.True(inner.Average() > EdgeMinY + 5, "interior rises above the border");
		Assert.True(MaxNeighbourDiff(g) <= MaxDiff + 1e-4f);
		// Between grid points the height is interpolated.
		Assert.Equal((g[40, 40] + g[41, 40]) / 2, NatureLib.GetDepth(20.25f, 20), 4);
	}

	[Fact]
	public void ToolRaiseRaisesAndLowersWithFallOffAndReportsChangedTiles()
	{
		int calls = 0, length = 0;
		float reportedMax = 0;
		// Records the tile count and maximum from the latest update; the register read after each
		// stroke is trimmed to that count.
		NatureLib.OnSegmentsUpdated += (n, min, max) => { calls++; length = n; reportedMax = max; };
		var centre = new Vector2(20, 20);
		// (22,20) is 2 units from the centre, inside radius 3; (23.5,20) is 3.5 away, outside it,
		// so it must not move.
		float c0 = NatureLib.GetDepth(centre), m0 = NatureLib.GetDepth(22, 20), o0 = NatureLib.GetDepth(23.5f, 20);

		NatureLib.ToolRaise(centre, 3, 2, 0, 0.5f);
		float c1 = NatureLib.GetDepth(centre), m1 = NatureLib.GetDepth(22, 20);
		Assert.Equal(c0 + 1, c1, 3);            // strength 2 damped by resistance 0.5
		Assert.InRange(m1 - m0, 0.01f, 0.99f);  // falls off toward the rim
		Assert.Equal(o0, NatureLib.GetDepth(23.5f, 20));
		Assert.Equal(1, calls);
		var register = new int[16];
		NatureLib.GetSegmentRegister(ref register);
		// A radius-3 stroke at (20,20) touches the four tiles that meet at that corner. With tile
		// id row * 4 + column, which matches the ids 0 and 13 in the collision test, these are 5,
		// 6, 9 and 10.
		Assert.Equal(new[] { 5, 6, 9, 10 }, register.Take(length));
		Assert.True(reportedMax >= c1);

		// -4 damped by 0.5 lowers the centre by 2, which leaves it one unit below where it
		// started.
		NatureLib.ToolRaise(centre, 3, -4, 0, 0.5f);
		Assert.Equal(c1 - 2, NatureLib.GetDepth(centre), 3);
		Assert.True(NatureLib.GetDepth(22, 20) < m1);
		Assert.Equal(o0, NatureLib.GetDepth(23.5f, 20));
		Assert.Equal(2, calls);

		// A huge stroke keeps neighbours within maxDiff; a stroke in the middle of a tile reports that tile only.
		NatureLib.ToolRaise(new Vector2(15, 25), 2, 100, 0.5f, 0);
		// A strength of 100 would far exceed MaxDiff, yet the neighbouring heights still stay
		// within it.
		Assert.True(MaxNeighbourDiff(Grid()) <= MaxDiff + 1e-3f);
		NatureLib.GetSegmentRegister(ref register);
		// The radius-2 circle around (15,25) spans x 13..17 and z 23..27, wholly inside the tile x
		// 10..20, z 20..30, which is id 2 * 4 + 1 = 9.
		Assert.Equal(new[] { 9 }, register.Take(length));
	}

	[Fact]
	public void GroundMeshFollowsTheHeightMap()
	{
		Vector3[] vertices, normals;
		float minY, maxY;
		// Tile 5 spans 10..20 on both axes, sampled every half unit: 21 x 21 vertices, the first
		// at (10,10) and the last at (20,20).
		Mesh mesh = NatureLib.InitSegmentGroundMesh(5, out vertices, out normals, 16, out minY, out maxY);
		Assert.Equal(21 * 21, vertices.Length);
		Assert.Equal(new Vector3(10, NatureLib.GetDepth(10, 10), 10), vertices[0]);
		Assert.Equal(new Vector3(20, NatureLib.GetDepth(20, 20), 20), vertices[vertices.Length - 1]);
		// 20 x 20 quads, each made of two triangles of three indices.
		Assert.Equal(20 * 20 * 6, mesh.triangles.Length);
		Assert.True(normals.All(n => n.y > 0));

		NatureLib.ToolRaise(new Vector2(15, 15), 2, 3, 0, 0);
		NatureLib.UpdateSegmentGroundMesh(5, mesh, ref vertices, ref normals, out minY, out maxY);
		// Row 10, column 10 of the 21-wide vertex array is (15,15), the centre of the stroke.
		Assert.Equal(NatureLib.GetDepth(15, 15), vertices[10 * 21 + 10].y);
		Assert.Equal(vertices.Max(v => v.y), maxY);
		Assert.Equal(maxY, mesh.bounds.max.y, 4);
	}

	[Fact]
	public void CollisionsArePlacedMovedRemovedAndTestedByMask()
	{
		var tree = new NatureLib.CollisionConfig { mask = CollisionMask.Tree };
		var stem = new NatureLib.CollisionConfig { mask = CollisionMask.TreeStem };
		var animal = new NatureLib.CollisionConfig { mask = CollisionMask.Animal };
		IntPtr t, s, a;
		// PlaceCollision returns the id of the tile that holds the position: (5,5) is in tile 0,
		// and (15,35) is in row 3, column 1, which is 13.
		Assert.Equal(0, NatureLib.PlaceCollision(new Vector2(5, 5), 1, out t, ref tree));
		Assert.Equal(0, NatureLib.PlaceCollision(new Vector2(5, 5), 0.2f, out s, ref stem));
		Assert.Equal(13, NatureLib.PlaceCollision(new Vector2(15, 35), 0.5f, out a, ref animal));
		Assert.Equal(3, new[] { t, s, a }.Select(p => p.ToInt32()).Where(k => k != 0).Distinct().Count());

		// The centres are 1.5 apart. The tree's radius 1 plus 0.6 gives 1.6, so the circles touch;
		// the stem gives only 0.2 + 0.6 = 0.8, so the masked test misses. At x 6.7 the gap of 1.7
		// exceeds 1.6.
		Assert.True(NatureLib.TestCollisionMasked(new Vector2(6.5f, 5), 0.6f, CollisionMask.Tree));
		Assert.False(NatureLib.TestCollisionMasked(new Vector2(6.5f, 5), 0.6f, CollisionMask.Animal | CollisionMask.TreeStem));
		Assert.False(NatureLib.TestCollisionMasked(new Vector2(6.7f, 5), 0.6f, CollisionMask.Tree));

		// A small circle at the shared centre overlaps both the tree and the stem, and their
		// handles fill the first two register slots in either order.
		Assert.Equal(2, NatureLib.TestAllCollisionsMasked(new Vector2(5, 5.1f), 0.1f, CollisionMask.Tree | CollisionMask.TreeStem));
		NatureLib.GetCollisionRegister();
		Assert.True(new HashSet<IntPtr>(NatureLib.CollisionRegister.Take(2)).SetEquals(new[] { t, s }));

		NatureLib.MoveCollision(new Vector2(5, 6), 0.5f, a);
		Assert.Equal(1, NatureLib.TestAllCollisionsMasked(new Vector2(5, 6.5f), 0.1f, CollisionMask.Animal));
		NatureLib.GetCollisionRegister();
		Assert.Equal(a, NatureLib.CollisionRegister[0]);
		Assert.Equal(0, NatureLib.TestAllCollisionsMasked(new Vector2(15, 35), 1, CollisionMask.Animal));

		// Removing the same handle twice is tolerated, and only that circle goes; the stem at the
		// same spot stays.
		NatureLib.RemoveCollision(t);
		NatureLib.RemoveCollision(t);
		Assert.False(NatureLib.TestCollisionMasked(new Vector2(6.5f, 5), 0.6f, CollisionMask.Tree));
		Assert.True(NatureLib.TestCollisionMasked(new Vector2(5, 5), 0.1f, CollisionMask.TreeStem));
	}

	[Fact]
	public void SweptTestIsBlockedByMaskedCirclesButSkipsItsOwnHandle()
	{
		var animal = new NatureLib.CollisionConfig { mask = CollisionMask.Animal };
		var stem = new NatureLib.CollisionConfig { mask = CollisionMask.TreeStem };
		IntPtr self, s;
		NatureLib.PlaceCollision(new Vector2(10, 10), 0.5f, out self, ref animal);
		NatureLib.PlaceCollision(new Vector2(14, 10), 0.3f, out s, ref stem);
		int mask = CollisionMask.Animal | CollisionMask.TreeStem;

		// A radius-0.5 sweep from (10,10) to (20,10) runs through the stem at (14,10), which has
		// radius 0.3.
		Assert.True(NatureLib._RaycastMaskedIgnore(10, 10, 20, 10, 0.5f, mask, self));
		Assert.False(NatureLib._RaycastMaskedIgnore(10, 10, 10, 20, 0.5f, mask, self));
		// With IntPtr.Zero no circle is skipped, so the animal's own circle at the start blocks
		// the sweep.
		Assert.True(NatureLib._RaycastMaskedIgnore(10, 10, 10, 20, 0.5f, mask, IntPtr.Zero));
		// At z 10.9 the path is 0.9 from the stem's centre, more than 0.5 + 0.3, so it passes. A
		// sweep ending at x 13 reaches only 13.5, short of the stem's edge at 13.7.
		Assert.False(NatureLib._RaycastMaskedIgnore(10, 10.9f, 20, 10.9f, 0.5f, mask, self));
		Assert.False(NatureLib._RaycastMaskedIgnore(10, 10, 13, 10, 0.5f, mask, self));
		Assert.False(NatureLib._RaycastMaskedIgnore(10, 10, 20, 10, 0.5f, CollisionMask.Animal, self));
	}

	[Fact]
	public void GetPointByRayMeetsTheGround()
	{
		Vector3 p = NatureLib.GetPointByRay(new Ray(new Vector3(20, 100, 20), new Vector3(0, -1, 0)), 0.001f, 10);
		Assert.Equal(NatureLib.GetDepth(20, 20), p.y, 3);
		Assert.Equal(20, p.x, 3);

		var origin = new Vector3(-10, 30, 12);
		Vector3 target = new Vector3(25, NatureLib.GetDepth(25, 12), 12);
		p = NatureLib.GetPointByRay(new Ray(origin, target - origin), 0.001f, 20);
		Assert.Equal(NatureLib.GetDepth(p.x, p.z), p.y, 4);
		Assert.Equal(12, p.z, 3);
		// The hit may come before the aimed ground point, but never past it.
		Assert.True(p.x <= 25.01f);

		// A ray pointing up, or one that drops outside the 40-unit map at x 60, yields
		// Vector3.zero.
		Assert.Equal(Vector3.zero, NatureLib.GetPointByRay(new Ray(new Vector3(20, 100, 20), Vector3.up), 0.001f, 10));
		Assert.Equal(Vector3.zero, NatureLib.GetPointByRay(new Ray(new Vector3(60, 100, 20), new Vector3(0, -1, 0)), 0.001f, 10));
	}
}
