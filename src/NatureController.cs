/*
 * Builds the native map through NatureLib from the inspector settings, then creates Segments ×
 * Segments segment objects under this transform. Segment ids run y * Segments + x, and every
 * segment lookup here relies on that order. Awake must run first: it creates the map and the
 * segments and subscribes to NatureLib's segment updates. Those updates raise GroundVersion, move
 * MapPlane to the new mid height and rebuild the changed ground meshes. Start then generates
 * vegetation and forces the current view mode, which swaps cameras, animals, food visibility and
 * quality level. The remaining methods convert and clamp map coordinates, which run from 0 to Size
 * on x and z.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class NatureController : SingleBehaviour<NatureController> {
	public float WaterLevel;
	public float MountainLevel;
	/// <summary>
	/// Side length of the square map; the clamping helpers keep x and z (x and y in 2D) within 0 to
	/// Size.
	/// </summary>
	public float Size = 100;

	public GameObject NatureSegmentPrefab;

    /// <summary>
    /// Segments per side, so Segments * Segments segments exist, each Size / Segments units wide.
    /// </summary>
    public int Segments = 10;
    public int SubSegments = 2;

    public float MaxY = 9999;
    public float MinY = -9999;
    public float MaxDiff = 4;
    public float EdgeMinY = -10;

    public float RandomScale = 0.01f;
    public float RandomOctaves = 1;
    [Range(0, 1)]
    public float RandomPersistence = 1f;
    public float RandomResolution = 1.5f;
    public float RandomStartFactor = 2;
    public float RandomMaxFactor = 5;

    public int HighWaterLayers = 4;
    public int LowWaterLayers = 2;

    public float WaterDepth = 1.2f;

    public Material WaterMaterial;
    public Material WaterEdgeMaterial;
    public DeviceLockFilter HighResWater;
    /// <summary>
    /// Set in Awake to HighWaterLayers when HighResWater.Passed, otherwise to LowWaterLayers.
    /// </summary>
    [HideInInspector]
    public int WaterLayers;

    public float BeachOffset = 0;

    public NatureViewMode ViewMode = NatureViewMode.OverView;

    public CullableCamera CullingCamera;
    [HideInInspector]
    public Plane MapPlane;
    [HideInInspector]
    public Plane WaterPlane;
    [HideInInspector]
    public float MapMinY;
    [HideInInspector]
    public float MapMaxY;
    [HideInInspector]
    public float MapMidY;
    /// <summary>
    /// Raised on every NatureLib segment update, so a changed value means the ground was rebuilt.
    /// </summary>
    [HideInInspector]
    public int GroundVersion;
    /// <summary>
    /// Raised by AddTreeToSegment and InvalidateTreeVersion.
    /// </summary>
    [HideInInspector]
    public int TreeVersion;

    /// <summary>
    /// Indexed by segment id y * Segments + x, the same order GetSegementID produces.
    /// </summary>
    NatureSegment[] segmentControllers;
    /// <summary>
    /// Sized for every segment; NatureLib.GetSegmentRegister writes the updated segment ids into
    /// it, and only the first 'length' entries of an update are read.
    /// </summary>
    int[] segmentTempRegister;
	private Transform trans;

	private TreeController treeController;

    /// <summary>
    /// Half of Size, the map centre used by the edge helpers.
    /// </summary>
    float size_2;

    [HideInInspector]
    public AnimalObjectInstance prosecutor;

    private float segments_size;

	void Awake(){
		trans = transform;
        size_2 = Size * 0.5f;
        segments_size = Size / Segments;

        var mapInit = new NatureLib.MapConfig();
        mapInit.size = Size;
        mapInit.segments = Segments;
        mapInit.subSegments = SubSegments;
        mapInit.maxY = MaxY;
        mapInit.minY = MinY;
        mapInit.edgeMinY = EdgeMinY;
        // Scales edge texturing to the map, e.g. Size 100 gives 0.02.
        mapInit.edgeTextureScale = 2f / Size;
        mapInit.waterLevel = WaterLevel;
        // The chained assignment also stores the chosen layer count in the public WaterLayers
        // field.
        mapInit.waterLayers = WaterLayers = HighResWater.Passed ? HighWaterLayers : LowWaterLayers;
        mapInit.waterDepth = WaterDepth;
        mapInit.mountainLevel = MountainLevel;
        mapInit.randScale = RandomScale;
        mapInit.randOctaves = RandomOctaves;
        mapInit.randPersistence = RandomPersistence;
        mapInit.randResolution = RandomResolution;
        mapInit.randStartFactor = RandomStartFactor;
        mapInit.randMaxFactor = RandomMaxFactor;
        mapInit.maxDiff = MaxDiff;

        var texController = GetComponent<TextureController>();
        texController.Init(this);

        Shader.SetGlobalFloat("_WorldSize", Size);

        // When CreateMap returns false, the current native map is destroyed and creation is
        // attempted once more.
        if (!NatureLib.CreateMap(ref mapInit))
        {
            NatureLib.DestroyCurrentMap();
            NatureLib.CreateMap(ref mapInit);
        }

        int segmentsSquared = Segments * Segments;
        segmentControllers = new NatureSegment[segmentsSquared];
        segmentTempRegister = new int[segmentsSquared];

        int i = 0;
		// Looping y outside and x inside makes i equal y * Segments + x, matching GetSegementID.
		for (int y = 0; y < Segments; y++) {
			for (int x = 0; x < Segments; x++) {
				GameObject instance = ((GameObject) Instantiate(NatureSegmentPrefab));
				instance.transform.parent = trans;
				instance.name = "Segment_"+i;

				NatureSegment controller = instance.GetComponent<NatureSegment>();
				controller.Init(i, x, y, Segments, this);
                segmentControllers[i] = controller;

				i++;
			}
		}

        // Starts at the transform height; OnSegmentsUpdated moves it to the mid height of the
        // ground.
        MapPlane = new Plane(Vector3.up, trans.position);

        var pos = trans.position;
        pos.y = WaterLevel;
        WaterPlane = new Plane(Vector3.up, pos);

        // From here on, every NatureLib segment update calls OnSegmentsUpdated.
        NatureLib.OnSegmentsUpdated += OnSegmentsUpdated;
    }

    // Use this for initialization
    void Start()
    {
        // Start runs after the Awake that built the map and segments, so trees can be registered
        // into segments.
        treeController = TreeController.Instance;
        treeController.GenerateVegetation();
        // Forced because ViewMode already equals the inspector value, and the cameras, animals,
        // food and quality would otherwise never be applied.
        SetViewMode(ViewMode, true);
    }

    public void SetViewMode(NatureViewMode mode, bool force = false)
    {
        // Does nothing when the mode is unchanged, unless forced.
        if (ViewMode != mode || force)
        {
            ViewMode = mode;
            CameraController ctrl = CameraController.Instance;

            if (ViewMode == NatureViewMode.ZoomView)
            {
                CullingCamera = ctrl.zoomviewCamera.GetComponent<CullableCamera>();
                ctrl.SetMainCamera(ctrl.zoomviewCamera);
                AnimalController.Instance.ShowZoomViewAnimals();
                SubFoilageController.Instance.ActivateFood();
                // Zoom view uses quality level 1 and overview uses 0; false skips Unity's
                // expensive quality changes.
                QualitySettings.SetQualityLevel(1, false);
            }
            else if (ViewMode == NatureViewMode.OverView)
            {
                CullingCamera = ctrl.overviewCamera.GetComponent<CullableCamera>();
                ctrl.SetMainCamera(ctrl.overviewCamera);
                AnimalController.Instance.ShowOverViewAnimals();
                SubFoilageController.Instance.DeactivateFood();
                QualitySettings.SetQualityLevel(0, false);
            }

            //Unity will not create an frezzed object, call it manuall
            ForceFrezzAllSegments();
        }
    }

    /// <summary>
    /// Receives how many segments changed and the ground's new height range, then rebuilds just
    /// those segments' meshes.
    /// </summary>
    private void OnSegmentsUpdated(int length, float gridMinY, float gridMaxY)
    {
        GroundVersion++;
        MapMinY = gridMinY;
        MapMaxY = gridMaxY;

        Vector3 pos = trans.position;
        // The midpoint becomes the plane height, e.g. a range of -10 to 30 puts MapPlane at 10.
        MapMidY = pos.y = Mathf.Lerp(MapMinY, MapMaxY, 0.5f);
        MapPlane = new Plane(Vector3.up, pos);

        NatureLib.GetSegmentRegister(ref segmentTempRegister);

        // Only the first 'length' register entries belong to this update.
        for (int i = 0; i < length; i++)
        {
            segmentControllers[segmentTempRegister[i]].UpdateGroundMesh();
        }
    }

    /// <summary>
    /// Releases the native map created in Awake.
    /// </summary>
    private void OnDestroy()
    {
        NatureLib.DestroyCurrentMap();
    }

    public void ForceUpdateAllSegments()
    {
        foreach (NatureSegment s in segmentControllers)
        {
            s.UpdateGroundMesh();
        }
    }

    /// <summary>
    /// Calls FrezzTrees and FefrezzSubFoilage on every segment; SetViewMode runs this after each
    /// mode change.
    /// </summary>
    private void ForceFrezzAllSegments()
    {
        foreach (NatureSegment s in segmentControllers)
        {
            s.FrezzTrees();
            s.FefrezzSubFoilage();
        }
    }

    internal void AddTreeToSegment(int segmentId, TreeObjectInstance obj)
    {
        TreeVersion++;
        segmentControllers[segmentId].AddTree(obj);
    }

    internal void AddSubFoilageToSegment(int segmentId, SubFoilageInstance obj)
    {
        segmentControllers[segmentId].AddSubFoilage(obj);
    }

    /// <summary>
    /// Clamps both coordinates into [padding, Size - padding], e.g. Size 100, padding 5 turns (-3,
    /// 120) into (5, 95).
    /// </summary>
    public Vector2 PosSafe2D(Vector2 pos, float padding = 0)
    {
        Vector2 safe = pos;
        safe.x = Mathf.Clamp(safe.x, padding, Size - padding);
        safe.y = Mathf.Clamp(safe.y, padding, Size - padding);
        return safe;
    }

    /// <summary>
    /// Out-of-range coordinates land at a random spot from padding to 3 * padding away from the
    /// edge instead of on the clamp line. For example, Size 100 and padding 2 send x = -5 into [2,
    /// 6] and x = 110 into [94, 98]. In-range coordinates are returned as given.
    /// </summary>
    public Vector2 PosSafe2DWithScatter(Vector2 pos, float padding = 0f)
    {
        Vector2 safe = PosSafe2D(pos, padding);

        if (pos.x < padding)
        {
            safe.x = padding + UnityEngine.Random.Range(0f, padding * 2);
        } else if (pos.x > Size - padding)
        {
            safe.x = Size - padding - UnityEngine.Random.Range(0f, padding * 2);
        }

        if (pos.y < padding)
        {
            safe.y = padding + UnityEngine.Random.Range(0f, padding * 2);
        }
        else if (pos.y > Size - padding)
        {
            safe.y = Size - padding - UnityEngine.Random.Range(0f, padding * 2);
        }

        return safe;
    }

    /// <summary>
    /// Same clamp as PosSafe2D on x and z; y is left unchanged.
    /// </summary>
    public Vector3 PosSafe(Vector3 pos, float padding = 0)
    {
        Vector3 safe = pos;
        safe.x = Mathf.Clamp(safe.x, padding, Size - padding);
        safe.z = Mathf.Clamp(safe.z, padding, Size - padding);
        return safe;
    }

    public void InvalidateTreeVersion()
    {
        TreeVersion++;
    }
    
    /// <summary>
    /// The axis farther from the centre snaps to 0 or Size, and ties go to z. For example, Size 100
    /// and (90, y, 40) give offsets 40 and -10, so x becomes 100.
    /// </summary>
    public Vector3 GetClosesEdge(Vector3 pos)
    {
        float offsetX = pos.x - size_2;
        float offsetZ = pos.z - size_2;
        if (Mathf.Abs(offsetX) > Mathf.Abs(offsetZ))
        {
            pos.x = offsetX > 0 ? Size : 0;
        }
        else
        {
            pos.z = offsetZ > 0 ? Size : 0;
        }

        return pos;
    }

    /// <summary>
    /// Points back into the map from the nearest edge, e.g. a position near x = Size gives
    /// -Vector3.right.
    /// </summary>
    public Vector3 GetClosestEdgeNormal(Vector3 pos)
    {
        float offsetX = pos.x - size_2;
        float offsetZ = pos.z - size_2;
        if (Mathf.Abs(offsetX) > Mathf.Abs(offsetZ))
        {
            return offsetX > 0 ? -Vector3.right : Vector3.right;
        }
        else
        {
            return offsetZ > 0 ? -Vector3.forward : Vector3.forward;
        }
    }

    /// <summary>
    /// Returns the position of the first masked collision found within radius, with the search
    /// centre clamped by radius, or a zero vector when nothing is hit.
    /// </summary>
    public Vector3 GetPositionOfObjectInRadius(Vector2 position, float radius, int mask)
    {
        position = PosSafe2D(position, radius);
        int count = NatureLib.TestAllCollisionsMasked(position, radius, mask);
        position = Vector2.zero;

        if (count > 0)
        {
            // The register is filled here before NatureLib.CollisionRegister is read, the same
            // order every query in these files uses.
            NatureLib.GetCollisionRegister();
            position = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[0]).CollisionPosition;
        }
        return Vec2.XYZ(position);
    }

    /// <summary>
    /// Bounds are inclusive, so a coordinate exactly padding from an edge counts as safe.
    /// </summary>
    public bool IsSafePos(Vector2 pos, float padding = 0f)
    {
        return !(pos.x < padding || pos.x > Size - padding || pos.y < padding || pos.y > Size - padding);
    }

    /// <summary>
    /// The 3D check tests z where the 2D check tests y.
    /// </summary>
    public bool IsSafePos3D(Vector3 pos, float padding = 0f)
    {
        return !(pos.x < padding || pos.x > Size - padding || pos.z < padding || pos.z > Size - padding);
    }

    internal int GetSegementID(Vector2 pos)
    {
        // Example: Size 100 with 10 segments makes each segment 10 units wide, so (25, 37) gives 3
        // * 10 + 2 = 32. A position exactly at Size lands in the last segment.
        return Mathf.FloorToInt(Mathf.Min(pos.y / segments_size, Segments - 1)) * Segments + Mathf.FloorToInt(Mathf.Min(pos.x / segments_size, Segments - 1));
    }

    internal NatureSegment GetSegement(int segementId)
    {
        return segmentControllers[segementId];
    }

    /// <summary>
    /// x and y are map coordinates, with y matching world z.
    /// </summary>
    internal NatureSegment GetSegement(float x, float y)
    {
        return segmentControllers[GetSegementID(new Vector2(x, y))];
    }
}
