using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's terrain and collision library: one height map at a time and the 2-D collision circles
/// placed on it.
/// Coordinates: the map lies in world x and z from 0 to size (NatureController sits at the origin and
/// its segments draw their meshes with the identity matrix), y is the height. It is split into
/// segments x segments tiles, tile id = row * segments + column, the row counting along z, as
/// NatureController.GetSegementID. The height grid has about subSegments cells per world unit
/// (rounded so each tile holds a whole number of cells); grid points on a tile's border are shared
/// with the neighbouring tile, and each tile's ground mesh has one vertex per grid point.
/// Collision handles are IntPtrs holding a positive 32-bit counter that is never reused, not even
/// after DestroyCurrentMap, so CollisionRefObject's static register never sees a key twice.
/// </summary>
public static class NatureLib
{
	/// <summary>
	/// The map's settings, read as the CreateMap and mesh comments say; subSegments is grid cells per
	/// world unit, mountainLevel is not used here (the segments pick their snow material from it).
	/// </summary>
	public struct MapConfig
	{
		public float size;
		public int segments;
		public int subSegments;
		public float maxY;
		public float minY;
		public float edgeMinY;
		public float edgeTextureScale;
		public float waterLevel;
		public int waterLayers;
		public float waterDepth;
		public float mountainLevel;
		public float randScale;
		public float randOctaves;
		public float randPersistence;
		public float randResolution;
		public float randStartFactor;
		public float randMaxFactor;
		public float maxDiff;
	}

	public struct CollisionConfig
	{
		public int mask;
	}

	public delegate void SegmentsUpdatedHandler(int length, float gridMinY, float gridMaxY);

	/// <summary>
	/// Raised by ToolRaise with the number of changed tiles (their ids come from GetSegmentRegister)
	/// and the height range of the whole map. DestroyCurrentMap drops the handlers with the map.
	/// </summary>
	public static event SegmentsUpdatedHandler OnSegmentsUpdated;

	/// <summary>
	/// Filled by GetCollisionRegister with the handles the last TestAllCollisionsMasked hit; only the
	/// first "count" entries belong to that query, the array may be longer.
	/// </summary>
	public static IntPtr[] CollisionRegister = new IntPtr[0];

	// The ground skirt ends this far below edgeMinY.
	const float SKIRT_DROP = 1f;
	// The water of a border tile reaches this share of a tile past the map border, so its edge wall
	// stands just in front of the ground skirt.
	const float WATER_PUSH = 0.02f;
	// The island falls to edgeMinY within this share of the map size from the border.
	const float SHORE_BAND = 0.15f;

	static MapConfig config;
	static bool hasMap;
	static float[] heights;
	static int points;          // grid points per axis
	static int cellsPerTile;
	static float cell, tileSize;
	static float gridMinY, gridMaxY;
	static readonly List<int> segmentRegister = new List<int>();

	class Circle
	{
		public int Id, Mask, Bucket;
		public Vector2 Position;
		public float Radius;
	}

	static readonly Dictionary<int, Circle> circles = new Dictionary<int, Circle>();
	static List<Circle>[] buckets;      // one list per tile, by the tile of the circle's centre
	static float maxRadius;
	static int lastHandle;
	static readonly List<IntPtr> hits = new List<IntPtr>();

	#region Map

	/// <summary>
	/// Builds the height map; false (and nothing changed) while a map exists. Heights: octave noise
	/// scaled to randStartFactor +- randMaxFactor, pulled down to edgeMinY near the border, clamped to
	/// minY..maxY, then lowered where needed so neighbouring grid points differ by at most maxDiff
	/// (maxDiff &lt;= 0: no limit). The noise settings are read as:
	/// randScale - frequency of the first octave in noise cells per world unit;
	/// randOctaves - number of octaves (rounded, at least 1);
	/// randResolution - frequency factor from one octave to the next;
	/// randPersistence - amplitude factor from one octave to the next;
	/// randStartFactor - the mean height of the land;
	/// randMaxFactor - how far the land goes above and below that mean (the octave sum is in -1..1).
	/// The noise is seeded from UnityEngine.Random.
	/// </summary>
	public static bool CreateMap(ref MapConfig mapConfig)
	{
		if (hasMap)
		{
			return false;
		}
		config = mapConfig;
		tileSize = config.size / config.segments;
		cellsPerTile = Math.Max(1, (int)Math.Round(tileSize * Math.Max(1, config.subSegments)));
		cell = tileSize / cellsPerTile;
		points = config.segments * cellsPerTile + 1;
		heights = new float[points * points];

		int[] perm = new int[512];
		for (int i = 0; i < 256; i++)
		{
			perm[i] = i;
		}
		for (int i = 255; i > 0; i--)
		{
			int k = UnityEngine.Random.Range(0, i + 1);
			int t = perm[i]; perm[i] = perm[k]; perm[k] = t;
		}
		for (int i = 0; i < 256; i++)
		{
			perm[256 + i] = perm[i];
		}
		float offX = UnityEngine.Random.Range(0f, 256f), offZ = UnityEngine.Random.Range(0f, 256f);
		int octaves = Math.Max(1, (int)Math.Round(config.randOctaves));
		float band = SHORE_BAND * config.size;

		for (int j = 0; j < points; j++)
		{
			for (int i = 0; i < points; i++)
			{
				float x = i * cell, z = j * cell;
				float h = config.edgeMinY;
				if (i > 0 && j > 0 && i < points - 1 && j < points - 1)
				{
					float sum = 0, norm = 0, amp = 1, freq = config.randScale;
					for (int o = 0; o < octaves; o++)
					{
						sum += amp * Noise(perm, x * freq + offX, z * freq + offZ);
						norm += amp;
						amp *= config.randPersistence;
						freq *= config.randResolution;
					}
					float n = norm != 0 ? Mathf.Clamp(sum / norm * 1.41f, -1f, 1f) : 0;
					float land = config.randStartFactor + config.randMaxFactor * n;
					float shore = Math.Min(Math.Min(x, config.size - x), Math.Min(z, config.size - z));
					float f = Mathf.Clamp01(shore / band);
					h = Lerp(config.edgeMinY, land, f * f * (3 - 2 * f));
					h = Mathf.Clamp(h, config.minY, config.maxY);
				}
				heights[j * points + i] = h;
			}
		}

		if (config.maxDiff > 0)
		{
			// The largest map at or below these heights whose neighbours differ by at most maxDiff:
			// two sweeps of the city-block distance transform.
			float d = config.maxDiff;
			for (int j = 0; j < points; j++)
			{
				for (int i = 0; i < points; i++)
				{
					int p = j * points + i;
					if (i > 0) heights[p] = Math.Min(heights[p], heights[p - 1] + d);
					if (j > 0) heights[p] = Math.Min(heights[p], heights[p - points] + d);
				}
			}
			for (int j = points - 1; j >= 0; j--)
			{
				for (int i = points - 1; i >= 0; i--)
				{
					int p = j * points + i;
					if (i < points - 1) heights[p] = Math.Min(heights[p], heights[p + 1] + d);
					if (j < points - 1) heights[p] = Math.Min(heights[p], heights[p + points] + d);
				}
			}
		}

		UpdateGridRange();
		buckets = new List<Circle>[config.segments * config.segments];
		for (int i = 0; i < buckets.Length; i++)
		{
			buckets[i] = new List<Circle>();
		}
		circles.Clear();
		maxRadius = 0;
		hasMap = true;
		return true;
	}

	/// <summary>
	/// Frees the map, its collisions and the OnSegmentsUpdated handlers (they belong to the segments
	/// of this map). Handles are not reused by the next map.
	/// </summary>
	public static void DestroyCurrentMap()
	{
		hasMap = false;
		heights = null;
		buckets = null;
		circles.Clear();
		hits.Clear();
		segmentRegister.Clear();
		OnSegmentsUpdated = null;
	}

	static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	/// <summary>2-D gradient noise, roughly -0.7..0.7.</summary>
	static float Noise(int[] perm, float x, float y)
	{
		int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
		float xf = x - xi, yf = y - yi;
		int X = xi & 255, Y = yi & 255;
		float u = xf * xf * xf * (xf * (xf * 6 - 15) + 10), v = yf * yf * yf * (yf * (yf * 6 - 15) + 10);
		float a = Lerp(Grad(perm[perm[X] + Y], xf, yf), Grad(perm[perm[X + 1] + Y], xf - 1, yf), u);
		float b = Lerp(Grad(perm[perm[X] + Y + 1], xf, yf - 1), Grad(perm[perm[X + 1] + Y + 1], xf - 1, yf - 1), u);
		return Lerp(a, b, v) * 0.7f;
	}

	static float Grad(int hash, float x, float y)
	{
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return -x + y;
			case 2: return x - y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}

	static void UpdateGridRange()
	{
		gridMinY = float.MaxValue;
		gridMaxY = float.MinValue;
		foreach (float h in heights)
		{
			gridMinY = Math.Min(gridMinY, h);
			gridMaxY = Math.Max(gridMaxY, h);
		}
	}

	static float H(int i, int j)
	{
		i = Math.Clamp(i, 0, points - 1);
		j = Math.Clamp(j, 0, points - 1);
		return heights[j * points + i];
	}

	/// <summary>The cell holding (x, z), clamped into the map, and the position inside it (0..1).</summary>
	static void Locate(float x, float z, out int i, out int j, out float tx, out float tz)
	{
		int cells = points - 1;
		float fx = Mathf.Clamp(x / cell, 0, cells), fz = Mathf.Clamp(z / cell, 0, cells);
		i = Math.Min((int)fx, cells - 1);
		j = Math.Min((int)fz, cells - 1);
		tx = fx - i;
		tz = fz - j;
	}

	#endregion

	#region Height queries

	/// <summary>Ground height at (x, z), bilinear between grid points; outside the map the nearest border height.</summary>
	public static float _GetDepth(float x, float z)
	{
		int i, j;
		float tx, tz;
		Locate(x, z, out i, out j, out tx, out tz);
		return Lerp(Lerp(H(i, j), H(i + 1, j), tx), Lerp(H(i, j + 1), H(i + 1, j + 1), tx), tz);
	}

	public static float GetDepth(float x, float z)
	{
		return _GetDepth(x, z);
	}

	/// <summary>Ground height at map point (pos.x, pos.y), pos.y being world z.</summary>
	public static float GetDepth(Vector2 pos)
	{
		return _GetDepth(pos.x, pos.y);
	}

	/// <summary>Unit normal of the interpolated ground at (x, z).</summary>
	public static void _GetNormal(float x, float z, ref Vector3 normal)
	{
		int i, j;
		float tx, tz;
		Locate(x, z, out i, out j, out tx, out tz);
		float dx = Lerp(H(i + 1, j) - H(i, j), H(i + 1, j + 1) - H(i, j + 1), tz) / cell;
		float dz = Lerp(H(i, j + 1) - H(i, j), H(i + 1, j + 1) - H(i + 1, j), tx) / cell;
		normal = new Vector3(-dx, 1, -dz).normalized;
	}

	/// <summary>
	/// depth = ground height at (x, z) + altitude. surfaceRotation = the pitch in degrees (a rotation
	/// about x, as in eulerAngles.x) that lines the body heading eulerY up with the ground, from the
	/// heights angleDistance ahead and behind: negative uphill, positive downhill. The current pitch
	/// eulerX does not change the result.
	/// </summary>
	public static void _GetDepthAndAngle(float x, float z, float angleDistance, float altitude, float eulerX, float eulerY, ref float depth, ref float surfaceRotation)
	{
		depth = _GetDepth(x, z) + altitude;
		float d = angleDistance > 0 ? angleDistance : cell;
		float yaw = eulerY * Mathf.Deg2Rad;
		float sx = (float)Math.Sin(yaw) * d, sz = (float)Math.Cos(yaw) * d;
		float rise = _GetDepth(x + sx, z + sz) - _GetDepth(x - sx, z - sz);
		surfaceRotation = -(float)Math.Atan2(rise, 2 * d) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Where the ray first meets the ground inside the map, or Vector3.zero when it misses (callers
	/// treat zero as "no map point"). The ray is walked in steps of half a grid cell through the map's
	/// box; the step that crosses the ground is halved at most maxRefinements times, stopping once it
	/// is shorter than precision. The point is returned on the ground. A ray entering the box through
	/// a side below the ground meets the border skirt: its entry point is returned.
	/// </summary>
	public static Vector3 GetPointByRay(Ray ray, float precision, int maxRefinements)
	{
		Vector3 o = ray.origin, dir = ray.direction.normalized;
		float t0 = 0, t1 = float.MaxValue;
		if (!Clip(o.x, dir.x, 0, config.size, ref t0, ref t1) || !Clip(o.z, dir.z, 0, config.size, ref t0, ref t1)
			|| !Clip(o.y, dir.y, Math.Min(gridMinY, config.edgeMinY - SKIRT_DROP), gridMaxY + 0.001f, ref t0, ref t1))
		{
			return Vector3.zero;
		}
		float step = cell * 0.5f;
		float prev = t0;
		for (float t = t0; ; t = Math.Min(t + step, t1))
		{
			Vector3 p = o + dir * t;
			if (p.y <= _GetDepth(p.x, p.z))
			{
				if (t == t0)
				{
					return p;
				}
				float a = prev, b = t;
				for (int k = 0; k < maxRefinements && b - a > precision; k++)
				{
					float m = (a + b) * 0.5f;
					Vector3 q = o + dir * m;
					if (q.y <= _GetDepth(q.x, q.z)) b = m; else a = m;
				}
				p = o + dir * b;
				return new Vector3(p.x, _GetDepth(p.x, p.z), p.z);
			}
			if (t >= t1)
			{
				return Vector3.zero;
			}
			prev = t;
		}
	}

	/// <summary>Narrows [t0, t1] to where origin + dir * t lies between min and max on one axis.</summary>
	static bool Clip(float origin, float dir, float min, float max, ref float t0, ref float t1)
	{
		if (Math.Abs(dir) < 1e-8f)
		{
			return origin >= min && origin <= max;
		}
		float a = (min - origin) / dir, b = (max - origin) / dir;
		if (a > b)
		{
			float t = a; a = b; b = t;
		}
		t0 = Math.Max(t0, a);
		t1 = Math.Min(t1, b);
		return t0 <= t1;
	}

	#endregion

	#region Tool

	/// <summary>
	/// Raises (negative strength: lowers) the grid points closer than radius to position by
	/// strength * (1 - resistance) * w, w = (1 - (d / radius)^2)^2 falling from 1 at the centre to 0 at
	/// the rim; resistance (0..1) thus damps every change, 1 stops the tool. Then each of these points
	/// moves toward the mean of its four neighbours by smoothStrength * w (0..1). The border ring of
	/// the map stays at its height. The result is clamped to minY..maxY and the changed points are
	/// pulled back until neighbours differ by at most maxDiff. If anything changed,
	/// OnSegmentsUpdated gets the number of tiles whose meshes changed (vertices or normals); their
	/// ids, ascending, come from GetSegmentRegister.
	/// </summary>
	public static void ToolRaise(Vector2 position, float radius, float strength, float smoothStrength, float resistance)
	{
		int i0 = Math.Max(1, (int)Math.Ceiling((position.x - radius) / cell)), i1 = Math.Min(points - 2, (int)Math.Floor((position.x + radius) / cell));
		int j0 = Math.Max(1, (int)Math.Ceiling((position.y - radius) / cell)), j1 = Math.Min(points - 2, (int)Math.Floor((position.y + radius) / cell));
		// The points in the circle, outer ones first (the order the maxDiff passes want).
		var area = new List<KeyValuePair<float, int>>();
		for (int j = j0; j <= j1; j++)
		{
			for (int i = i0; i <= i1; i++)
			{
				float dx = i * cell - position.x, dz = j * cell - position.y;
				float d = (float)Math.Sqrt(dx * dx + dz * dz);
				if (d < radius)
				{
					area.Add(new KeyValuePair<float, int>(d, j * points + i));
				}
			}
		}
		area.Sort((a, b) => b.Key.CompareTo(a.Key));
		int n = area.Count;
		var at = new int[n];
		var weight = new float[n];
		var before = new float[n];
		float change = strength * (1 - Mathf.Clamp01(resistance));
		for (int k = 0; k < n; k++)
		{
			float s = 1 - (area[k].Key / radius) * (area[k].Key / radius);
			at[k] = area[k].Value;
			weight[k] = s * s;
			before[k] = heights[at[k]];
			heights[at[k]] += change * weight[k];
		}
		int[] around = { -1, 1, -points, points };
		float smooth = Mathf.Clamp01(smoothStrength);
		if (smooth > 0)
		{
			var mean = new float[n];
			for (int k = 0; k < n; k++)
			{
				foreach (int o in around)
				{
					mean[k] += heights[at[k] + o] * 0.25f;
				}
			}
			for (int k = 0; k < n; k++)
			{
				heights[at[k]] = Lerp(heights[at[k]], mean[k], smooth * weight[k]);
			}
		}
		for (int k = 0; k < n; k++)
		{
			heights[at[k]] = Mathf.Clamp(heights[at[k]], config.minY, config.maxY);
		}
		// Each point in turn is clamped into the range its neighbours allow; the heights before the
		// stroke keep every limit, so the passes converge.
		for (int pass = 0; pass < 64 && config.maxDiff > 0; pass++)
		{
			float moved = 0, md = config.maxDiff;
			foreach (int p in at)
			{
				float lo = float.MinValue, hi = float.MaxValue;
				foreach (int o in around)
				{
					lo = Math.Max(lo, heights[p + o] - md);
					hi = Math.Min(hi, heights[p + o] + md);
				}
				float h = lo <= hi ? Mathf.Clamp(heights[p], lo, hi) : (lo + hi) * 0.5f;
				moved = Math.Max(moved, Math.Abs(h - heights[p]));
				heights[p] = h;
			}
			if (moved < 1e-5f)
			{
				break;
			}
		}

		var tiles = new SortedSet<int>();
		for (int k = 0; k < n; k++)
		{
			if (heights[at[k]] == before[k])
			{
				continue;
			}
			int pi = at[k] % points, pj = at[k] / points;
			// A changed point moves its own vertex and its neighbours' normals.
			for (int j = pj - 1; j <= pj + 1; j++)
			{
				for (int i = pi - 1; i <= pi + 1; i++)
				{
					AddTilesOfPoint(i, j, tiles);
				}
			}
		}
		if (tiles.Count == 0)
		{
			return;
		}
		segmentRegister.Clear();
		segmentRegister.AddRange(tiles);
		UpdateGridRange();
		if (OnSegmentsUpdated != null)
		{
			OnSegmentsUpdated(segmentRegister.Count, gridMinY, gridMaxY);
		}
	}

	/// <summary>Adds the tiles whose meshes hold grid point (i, j): up to four on tile borders.</summary>
	static void AddTilesOfPoint(int i, int j, SortedSet<int> tiles)
	{
		if (i < 0 || j < 0 || i >= points || j >= points)
		{
			return;
		}
		int n = config.segments;
		for (int ty = Math.Max(0, (j - 1) / cellsPerTile); ty <= Math.Min(n - 1, j / cellsPerTile); ty++)
		{
			for (int tx = Math.Max(0, (i - 1) / cellsPerTile); tx <= Math.Min(n - 1, i / cellsPerTile); tx++)
			{
				if (i >= tx * cellsPerTile && i <= (tx + 1) * cellsPerTile && j >= ty * cellsPerTile && j <= (ty + 1) * cellsPerTile)
				{
					tiles.Add(ty * n + tx);
				}
			}
		}
	}

	/// <summary>Copies the ids of the tiles the last ToolRaise changed to the start of register.</summary>
	public static void GetSegmentRegister(ref int[] register)
	{
		segmentRegister.CopyTo(register);
	}

	#endregion

	#region Meshes

	static void TileOrigin(int segmentId, out int i0, out int j0)
	{
		i0 = segmentId % config.segments * cellsPerTile;
		j0 = segmentId / config.segments * cellsPerTile;
	}

	static Vector3 GridNormal(int i, int j)
	{
		return new Vector3(H(i - 1, j) - H(i + 1, j), 2 * cell, H(i, j - 1) - H(i, j + 1)).normalized;
	}

	/// <summary>
	/// The tile's ground mesh in world coordinates: (cells + 1)^2 vertices, one per grid point, row by
	/// row along z (vertices[0] is the tile's (minX, minZ) corner, the last its (maxX, maxZ) corner),
	/// normals from the neighbouring heights, uv = world xz / size * textureSegments (the ground
	/// texture repeats textureSegments times across the map), two upward triangles per cell.
	/// minY and maxY are the lowest and highest vertex.
	/// </summary>
	public static Mesh InitSegmentGroundMesh(int segmentId, out Vector3[] vertices, out Vector3[] normals, int textureSegments, out float minY, out float maxY)
	{
		int i0, j0;
		TileOrigin(segmentId, out i0, out j0);
		int m = cellsPerTile + 1;
		vertices = new Vector3[m * m];
		normals = new Vector3[m * m];
		var uv = new Vector2[m * m];
		float uvScale = textureSegments / config.size;
		for (int j = 0; j < m; j++)
		{
			for (int i = 0; i < m; i++)
			{
				uv[j * m + i] = new Vector2((i0 + i) * cell * uvScale, (j0 + j) * cell * uvScale);
			}
		}
		var triangles = new int[cellsPerTile * cellsPerTile * 6];
		int t = 0;
		for (int j = 0; j < cellsPerTile; j++)
		{
			for (int i = 0; i < cellsPerTile; i++)
			{
				int a = j * m + i, b = a + m, c = b + 1, d = a + 1;
				triangles[t++] = a; triangles[t++] = b; triangles[t++] = c;
				triangles[t++] = a; triangles[t++] = c; triangles[t++] = d;
			}
		}
		FillGround(i0, j0, vertices, normals, out minY, out maxY);
		return NewMesh("Ground_" + segmentId, vertices, normals, uv, triangles);
	}

	/// <summary>Refreshes the tile's ground heights and normals in place and in the mesh.</summary>
	public static void UpdateSegmentGroundMesh(int segmentId, Mesh mesh, ref Vector3[] vertices, ref Vector3[] normals, out float minY, out float maxY)
	{
		int i0, j0;
		TileOrigin(segmentId, out i0, out j0);
		int count = (cellsPerTile + 1) * (cellsPerTile + 1);
		if (vertices == null || vertices.Length != count) vertices = new Vector3[count];
		if (normals == null || normals.Length != count) normals = new Vector3[count];
		FillGround(i0, j0, vertices, normals, out minY, out maxY);
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.RecalculateBounds();
	}

	static void FillGround(int i0, int j0, Vector3[] vertices, Vector3[] normals, out float minY, out float maxY)
	{
		int m = cellsPerTile + 1;
		minY = float.MaxValue;
		maxY = float.MinValue;
		for (int j = 0; j < m; j++)
		{
			for (int i = 0; i < m; i++)
			{
				float h = H(i0 + i, j0 + j);
				vertices[j * m + i] = new Vector3((i0 + i) * cell, h, (j0 + j) * cell);
				normals[j * m + i] = GridNormal(i0 + i, j0 + j);
				minY = Math.Min(minY, h);
				maxY = Math.Max(maxY, h);
			}
		}
	}

	/// <summary>
	/// The grid points along one edge of the tile: side 0 = its -z edge, 1 = -x, 2 = +z, 3 = +x
	/// (on a border tile, the map border on that side), with the outward direction.
	/// </summary>
	static void EdgeLine(int segmentId, int side, out int[] gi, out int[] gj, out Vector3 outward)
	{
		int i0, j0;
		TileOrigin(segmentId, out i0, out j0);
		int m = cellsPerTile + 1;
		gi = new int[m];
		gj = new int[m];
		for (int k = 0; k < m; k++)
		{
			bool alongX = side == 0 || side == 2;
			gi[k] = alongX ? i0 + k : (side == 1 ? i0 : i0 + cellsPerTile);
			gj[k] = alongX ? (side == 0 ? j0 : j0 + cellsPerTile) : j0 + k;
		}
		outward = new Vector3(side == 1 ? -1 : side == 3 ? 1 : 0, 0, side == 0 ? -1 : side == 2 ? 1 : 0);
	}

	/// <summary>A vertical strip: vertex 2k on top, 2k + 1 below, triangles facing outward.</summary>
	static Mesh WallMesh(string name, int side, Vector3[] vertices, Vector2[] uv, Vector3 outward)
	{
		int m = vertices.Length / 2;
		var triangles = new int[(m - 1) * 6];
		// Walking k upward is +x or +z; the strip faces outward that way only on sides 0 and 3.
		bool flip = side == 1 || side == 2;
		for (int k = 0, t = 0; k < m - 1; k++)
		{
			int a = 2 * k, b = 2 * k + 2, c = 2 * k + 1, d = 2 * k + 3;
			int[] quad = flip ? new[] { a, c, b, b, c, d } : new[] { a, b, c, b, d, c };
			foreach (int v in quad)
			{
				triangles[t++] = v;
			}
		}
		var normals = new Vector3[vertices.Length];
		for (int k = 0; k < normals.Length; k++)
		{
			normals[k] = outward;
		}
		return NewMesh(name, vertices, normals, uv, triangles);
	}

	static Mesh NewMesh(string name, Vector3[] vertices, Vector3[] normals, Vector2[] uv, int[] triangles)
	{
		var mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// The border skirt of the tile on side (see EdgeLine): from the ground along that edge down to
	/// SKIRT_DROP below edgeMinY; uv = (position along the edge, height above the skirt's bottom) *
	/// edgeTextureScale.
	/// </summary>
	public static Mesh InitSegmentEdgeMesh(int segmentId, out Vector3[] vertices, out Vector2[] uv, int side)
	{
		vertices = null;
		uv = null;
		Vector3 outward = FillEdge(segmentId, ref vertices, ref uv, side);
		return WallMesh("Edge_" + segmentId + "_" + side, side, vertices, uv, outward);
	}

	public static void UpdateSegmentEdgeMesh(int segmentId, Mesh mesh, ref Vector3[] vertices, ref Vector2[] uv, int side)
	{
		FillEdge(segmentId, ref vertices, ref uv, side);
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.RecalculateBounds();
	}

	static Vector3 FillEdge(int segmentId, ref Vector3[] vertices, ref Vector2[] uv, int side)
	{
		int[] gi, gj;
		Vector3 outward;
		EdgeLine(segmentId, side, out gi, out gj, out outward);
		int m = gi.Length;
		if (vertices == null || vertices.Length != 2 * m) vertices = new Vector3[2 * m];
		if (uv == null || uv.Length != 2 * m) uv = new Vector2[2 * m];
		float bottom = config.edgeMinY - SKIRT_DROP, s = config.edgeTextureScale;
		for (int k = 0; k < m; k++)
		{
			float x = gi[k] * cell, z = gj[k] * cell, along = side == 0 || side == 2 ? x : z;
			float top = Math.Max(H(gi[k], gj[k]), bottom);
			vertices[2 * k] = new Vector3(x, top, z);
			vertices[2 * k + 1] = new Vector3(x, bottom, z);
			uv[2 * k] = new Vector2(along * s, (top - bottom) * s);
			uv[2 * k + 1] = new Vector2(along * s, 0);
		}
		return outward;
	}

	/// <summary>
	/// The tile's water: waterLayers (at least 1) horizontal quads, the top one at waterLevel, each
	/// next one waterDepth / waterLayers lower; uv = world xz / size. edgeX / edgeZ = -1 or 1 push the
	/// quads' -x / +x (-z / +z) side WATER_PUSH tiles past the map border, 0 leaves them on the tile.
	/// </summary>
	public static Mesh InitSegmentWaterMesh(int segmentId, int edgeX, int edgeZ)
	{
		int i0, j0;
		TileOrigin(segmentId, out i0, out j0);
		float push = WATER_PUSH * tileSize;
		float x0 = i0 * cell - (edgeX < 0 ? push : 0), x1 = (i0 + cellsPerTile) * cell + (edgeX > 0 ? push : 0);
		float z0 = j0 * cell - (edgeZ < 0 ? push : 0), z1 = (j0 + cellsPerTile) * cell + (edgeZ > 0 ? push : 0);
		int layers = Math.Max(1, config.waterLayers);
		var vertices = new Vector3[layers * 4];
		var normals = new Vector3[layers * 4];
		var uv = new Vector2[layers * 4];
		var triangles = new int[layers * 6];
		for (int l = 0; l < layers; l++)
		{
			float y = config.waterLevel - config.waterDepth * l / layers;
			int v = l * 4;
			vertices[v] = new Vector3(x0, y, z0);
			vertices[v + 1] = new Vector3(x0, y, z1);
			vertices[v + 2] = new Vector3(x1, y, z1);
			vertices[v + 3] = new Vector3(x1, y, z0);
			for (int k = 0; k < 4; k++)
			{
				normals[v + k] = Vector3.up;
				uv[v + k] = new Vector2(vertices[v + k].x / config.size, vertices[v + k].z / config.size);
			}
			int[] quad = { v, v + 1, v + 2, v, v + 2, v + 3 };
			quad.CopyTo(triangles, l * 6);
		}
		return NewMesh("Water_" + segmentId, vertices, normals, uv, triangles);
	}

	/// <summary>
	/// The water's wall on side (see EdgeLine), WATER_PUSH tiles outside that edge: from waterLevel down
	/// to the ground along the edge (no wall where the ground is above the water); uv = (position
	/// along the edge * edgeTextureScale, 0 on top, 1 below).
	/// </summary>
	public static Mesh InitSegmentWaterEdgeMesh(int segmentId, ref Vector3[] vertices, int side)
	{
		FillWaterEdge(segmentId, ref vertices, side);
		int[] gi, gj;
		Vector3 outward;
		EdgeLine(segmentId, side, out gi, out gj, out outward);
		var uv = new Vector2[vertices.Length];
		for (int k = 0; k < gi.Length; k++)
		{
			float along = (side == 0 || side == 2 ? gi[k] : gj[k]) * cell * config.edgeTextureScale;
			uv[2 * k] = new Vector2(along, 0);
			uv[2 * k + 1] = new Vector2(along, 1);
		}
		return WallMesh("WaterEdge_" + segmentId + "_" + side, side, vertices, uv, outward);
	}

	public static void UpdateSegmentWaterEdgeMesh(int segmentId, Mesh mesh, ref Vector3[] vertices, int side)
	{
		FillWaterEdge(segmentId, ref vertices, side);
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}

	static Vector3 FillWaterEdge(int segmentId, ref Vector3[] vertices, int side)
	{
		int[] gi, gj;
		Vector3 outward;
		EdgeLine(segmentId, side, out gi, out gj, out outward);
		int m = gi.Length;
		if (vertices == null || vertices.Length != 2 * m) vertices = new Vector3[2 * m];
		Vector3 push = outward * (WATER_PUSH * tileSize);
		float top = config.waterLevel;
		for (int k = 0; k < m; k++)
		{
			Vector3 p = new Vector3(gi[k] * cell, 0, gj[k] * cell) + push;
			vertices[2 * k] = new Vector3(p.x, top, p.z);
			vertices[2 * k + 1] = new Vector3(p.x, Math.Min(top, H(gi[k], gj[k])), p.z);
		}
		return outward;
	}

	#endregion

	#region Collisions

	static int TileOf(Vector2 p)
	{
		int n = config.segments;
		int tx = Math.Clamp((int)Math.Floor(p.x / tileSize), 0, n - 1), ty = Math.Clamp((int)Math.Floor(p.y / tileSize), 0, n - 1);
		return ty * n + tx;
	}

	/// <summary>
	/// Adds a circle with config.mask; returns the id of the tile holding position (clamped into the
	/// map) and gives its handle: a non-zero IntPtr that fits in 32 bits.
	/// </summary>
	public static int PlaceCollision(Vector2 position, float radius, out IntPtr collisionRefPtr, ref CollisionConfig collisionConfig)
	{
		var c = new Circle { Id = ++lastHandle, Mask = collisionConfig.mask, Position = position, Radius = radius, Bucket = TileOf(position) };
		circles.Add(c.Id, c);
		buckets[c.Bucket].Add(c);
		maxRadius = Math.Max(maxRadius, radius);
		collisionRefPtr = new IntPtr(c.Id);
		return c.Bucket;
	}

	/// <summary>Moves a circle and sets its radius; unknown handles are ignored.</summary>
	public static void MoveCollision(Vector2 position, float radius, IntPtr collisionRefPtr)
	{
		Circle c;
		if (!circles.TryGetValue((int)collisionRefPtr.ToInt64(), out c))
		{
			return;
		}
		int bucket = TileOf(position);
		if (bucket != c.Bucket)
		{
			buckets[c.Bucket].Remove(c);
			buckets[bucket].Add(c);
			c.Bucket = bucket;
		}
		c.Position = position;
		c.Radius = radius;
		maxRadius = Math.Max(maxRadius, radius);
	}

	/// <summary>Removes a circle; unknown or zero handles (and calls after DestroyCurrentMap) are ignored.</summary>
	public static void RemoveCollision(IntPtr collisionRefPtr)
	{
		Circle c;
		if (!circles.TryGetValue((int)collisionRefPtr.ToInt64(), out c))
		{
			return;
		}
		circles.Remove(c.Id);
		buckets[c.Bucket].Remove(c);
	}

	/// <summary>True when a circle sharing a bit with mask overlaps (closer than the radii's sum).</summary>
	public static bool TestCollisionMasked(Vector2 position, float radius, int mask)
	{
		return Query(position, position, radius, mask, 0, true) > 0;
	}

	/// <summary>Counts the overlapping circles sharing a bit with mask; GetCollisionRegister then gives their handles.</summary>
	public static int TestAllCollisionsMasked(Vector2 position, float radius, int mask)
	{
		return Query(position, position, radius, mask, 0, false);
	}

	/// <summary>Copies the handles of the last TestAllCollisionsMasked into CollisionRegister (grown when too short).</summary>
	public static void GetCollisionRegister()
	{
		if (CollisionRegister.Length < hits.Count)
		{
			CollisionRegister = new IntPtr[Math.Max(hits.Count, 2 * CollisionRegister.Length)];
		}
		hits.CopyTo(CollisionRegister);
	}

	/// <summary>
	/// True when a circle of radius moved from (x1, z1) to (x2, z2) would touch a circle sharing a bit
	/// with mask, the one with handle ignore left out: the way is blocked.
	/// </summary>
	public static bool _RaycastMaskedIgnore(float x1, float z1, float x2, float z2, float radius, int mask, IntPtr ignore)
	{
		return Query(new Vector2(x1, z1), new Vector2(x2, z2), radius, mask, (int)ignore.ToInt64(), true) > 0;
	}

	/// <summary>
	/// The circles (mask, not ignore) closer than radius + their radius to the segment a-b; stops at
	/// the first when any is set, otherwise records them all for GetCollisionRegister.
	/// </summary>
	static int Query(Vector2 a, Vector2 b, float radius, int mask, int ignore, bool any)
	{
		if (!any)
		{
			hits.Clear();
		}
		int n = config.segments, count = 0;
		float reach = radius + maxRadius;
		int tx0 = Math.Clamp((int)Math.Floor((Math.Min(a.x, b.x) - reach) / tileSize), 0, n - 1), tx1 = Math.Clamp((int)Math.Floor((Math.Max(a.x, b.x) + reach) / tileSize), 0, n - 1);
		int ty0 = Math.Clamp((int)Math.Floor((Math.Min(a.y, b.y) - reach) / tileSize), 0, n - 1), ty1 = Math.Clamp((int)Math.Floor((Math.Max(a.y, b.y) + reach) / tileSize), 0, n - 1);
		Vector2 ab = b - a;
		float len2 = ab.sqrMagnitude;
		for (int ty = ty0; ty <= ty1; ty++)
		{
			for (int tx = tx0; tx <= tx1; tx++)
			{
				foreach (Circle c in buckets[ty * n + tx])
				{
					if ((c.Mask & mask) == 0 || c.Id == ignore)
					{
						continue;
					}
					float t = len2 > 0 ? Mathf.Clamp01(Vector2.Dot(c.Position - a, ab) / len2) : 0;
					float r = radius + c.Radius;
					if ((a + ab * t - c.Position).sqrMagnitude < r * r)
					{
						if (any)
						{
							return 1;
						}
						hits.Add(new IntPtr(c.Id));
						count++;
					}
				}
			}
		}
		return count;
	}

	#endregion
}
