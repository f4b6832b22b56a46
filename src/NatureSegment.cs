/*
 * Manages one square tile of the terrain grid: its ground mesh and collider, border skirt meshes
 * when the tile lies on the grid's outer rows or columns, a water child, and the trees and
 * sub-foliage placed on it. Init must run before Start, because Start reads nc, segmentId and the
 * push values that Init sets. UpdateGroundMesh needs Start to have run, because it uses the water
 * object. After a height change it reshapes the meshes, defers the collider rebuild to FixedUpdate
 * and re-seats objects on the new surface. Update redraws everything through Graphics.DrawMesh
 * each frame, and trees switch between being drawn one by one and being drawn from a combined
 * "frozen" mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class NatureSegment : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of UpdateObjectsDepth, after trees and sub-foliage have been moved to the
    /// new ground heights; listeners receive no arguments.
    /// </summary>
    public delegate void SegementUpdateDG();
    public event SegementUpdateDG SegementUpdate;

    /// <summary>
    /// Key passed to NatureLib for every ground and edge mesh build or update, and to the water
    /// object; it also sets the collider refresh delay.
    /// </summary>
    int segmentId;

    public Material ShadowMaterial;
    /// <summary>
    /// Chosen by UpdateGroundShader from the ground's height range and drawn every frame in Update.
    /// </summary>
    Material ActiveGroundMaterial;    
    public GameObject WaterPrefab;

    /// <summary>
    /// The view mode decides which of these two gates applies; when Passed is true, the shared LOD
    /// meshes are drawn.
    /// </summary>
    public DeviceLockFilter UseLODOverview;
    public DeviceLockFilter UseLODZoomview;

    /// <summary>
    /// Filled by NatureLib in Init and handed back by ref on every update; UpdateGroundMesh reads
    /// the first and last entries.
    /// </summary>
    Vector3[] vertices;
    Vector3[] normals;
    List<TreeObjectInstance> trees;
    List<SubFoilageInstance> subFoilages;

    TreeCombiner treeCombiner;
    SubFoilageCombiner subFoilageCombiner;

    Mesh groundMesh;
    Bounds groundBounds;

    /// <summary>
    /// Skirt mesh along one outer side of the segment. Side 0 faces -z, 1 faces -x, 2 faces +z and
    /// 3 faces +x, which matches the push values set in Init.
    /// </summary>
    class EdgeMesh
    {        
        public int Side;
        public Vector3[] Vertices;
        public Vector2[] Uv;
        public Mesh DisplayMesh;
        public Vector3 CullNormal;
        public Bounds CullBounds;

        public EdgeMesh(int side)
        {            
            Side = side;
            // Outward normal used for plane culling, e.g. side 1 gives (-1,0,0) and side 2 gives
            // (0,0,1); any other side value gives the zero vector.
            CullNormal = new Vector3(Side == 1 ? -1 : Side == 3 ? 1 : 0, 0, Side == 0 ? -1 : Side == 2 ? 1 : 0);
        }

        /// <summary>
        /// Bounds is a struct, so CullBounds is a snapshot; it must be refreshed whenever
        /// DisplayMesh is rebuilt, or Update culls against stale bounds.
        /// </summary>
        public void UpdateBounds()
        {
            CullBounds = DisplayMesh.bounds;
        }
    }
    
    /// <summary>
    /// True while trees are drawn from treeCombiner's merged mesh instead of one by one. The delay
    /// is the number of seconds without changes before overview mode freezes them.
    /// </summary>
    bool frozenTrees;
    float FrezzTreeDelayTime = 0.8f; 

    NatureController nc;
    int layer;

    /// <summary>
    /// Counts down only in overview mode; UnfrezzTrees resets it to FrezzTreeDelayTime.
    /// </summary>
    float frezzTreesTimer;

    List<EdgeMesh> edges;

    public int TextureSegments = 16;

    /// <summary>
    /// Written by NatureLib on every ground build or update; MinY decides whether the water child
    /// is shown.
    /// </summary>
    public float MinY;
    public float MaxY;
    float WaterLimit;

    SegmentWater waterObject;

    /// <summary>
    /// Each is -1, 0 or +1 and marks which outer border of the grid this segment touches; both are
    /// passed to the water object.
    /// </summary>
    int push_x;
    int push_z;

    /// <summary>
    /// x and y are the tile's grid coordinates in a segments×segments grid. The else-if gives at
    /// most one edge per axis, so a corner such as x=0, y=segments-1 gets sides 1 and 2. With
    /// segments of 1, x=0 wins and only sides 1 and 0 are built.
    /// </summary>
    public void Init(int segmentId, int x, int y, int segments, NatureController nc)
    {
        this.nc = nc;
        layer = gameObject.layer;

        // TreeMPB and _Fade are static, so every segment's Init overwrites the same block. Each
        // use clears it before setting the fade, so one block serves all segments.
        TreeMPB = new MaterialPropertyBlock();
        _Fade = Shader.PropertyToID("_Fade");
        _MainTex = Shader.PropertyToID("_MainTex");
        _SecTex = Shader.PropertyToID("_SecTex");
        _EdgeLevel = Shader.PropertyToID("_EdgeLevel");
        _EdgeLevel2 = Shader.PropertyToID("_EdgeLevel2");

        meshCollider = gameObject.AddComponent<MeshCollider>();

        texc = TextureController.Instance;

        gameObject.isStatic = true;

        this.segmentId = segmentId;
        // The same mesh object is shared by rendering and the collider; later height edits modify
        // it in place.
        groundMesh = NatureLib.InitSegmentGroundMesh(segmentId, out vertices, out normals, TextureSegments, out MinY, out MaxY);
        groundBounds = groundMesh.bounds;                        
        meshCollider.sharedMesh = groundMesh;

        push_x = 0;
        push_z = 0;

        // Only tiles on the outer ring of the grid get edge skirts; interior tiles leave edges
        // null, and later code checks for that.
        if (x == 0 || y == 0 || x == segments - 1 || y == segments - 1)
        {
            edges = new List<EdgeMesh>();
            if (x == 0)
            {
                edges.Add(new EdgeMesh(1));
                push_x = -1;
            }
            else if (x == segments - 1)
            {
                edges.Add(new EdgeMesh(3));
                push_x = 1;
            }

            if (y == 0)
            {
                edges.Add(new EdgeMesh(0));
                push_z = -1;
            }
            else if (y == segments - 1)
            {
                edges.Add(new EdgeMesh(2));
                push_z = 1;
            }

            foreach (var ao in edges)
            {
                ao.DisplayMesh = NatureLib.InitSegmentEdgeMesh(segmentId, out ao.Vertices, out ao.Uv, ao.Side);
                ao.UpdateBounds();
            }
        }

        trees = new List<TreeObjectInstance>();
        subFoilages = new List<SubFoilageInstance>();
        treeCombiner = new TreeCombiner();
        subFoilageCombiner = new SubFoilageCombiner();
        subFoilageRenderList = new List<SubFoilageInstance>();
        // Spreads collider refreshes over ten fixed steps. For example, segmentId 23 with a fixed
        // step of 0.02 gives 3×0.02 = 0.06, so its collider waits more than 0.26 s.
        delay = (segmentId % 10) * Time.fixedDeltaTime;

        // Needs texc, which is assigned above.
        UpdateGroundShader();
    }
    
    void Start()
    {
        // WaterPrefab must carry a SegmentWater component. The water is created here rather than
        // in Init, so CheckWater can only run from this point on.
        waterObject = ((GameObject)Instantiate(WaterPrefab)).GetComponent<SegmentWater>();
        waterObject.transform.parent = transform;
        waterObject.Init(segmentId, nc.Size / nc.Segments, push_x, push_z);
        
        tc = TreeController.Instance;
        ovcc = OverViewCameraController.Instance;

        CheckWater();
    }

    OverViewCameraController ovcc;    

    /// <summary>
    /// The order of steps matters. The mesh and bounds come first, the ground material and the
    /// water check rely on the new heights, and the edges are rebuilt before objects are re-seated.
    /// The collider is only flagged here and rebuilt later in FixedUpdate.
    /// </summary>
    public void UpdateGroundMesh()
    {
        NatureLib.UpdateSegmentGroundMesh(segmentId, groundMesh, ref vertices, ref normals, out MinY, out MaxY);
                
        groundBounds = groundMesh.bounds;

        updateColliderDirty = true;

        // Draws a line for one frame in the Scene view, from the first to the last ground vertex,
        // lifted to MaxY.
        Vector3 tempLeft = vertices[0];
        Vector3 tempRight = vertices[vertices.Length - 1];
        tempLeft.y = MaxY;
        tempRight.y = MaxY;

        Debug.DrawLine(tempLeft, tempRight, Color.red);
        
        UpdateGroundShader();
        CheckWater();

        // CheckWater runs first, so water that has just been switched on gets its mesh refreshed
        // in the same call.
        if (waterObject.gameObject.activeSelf)
        {
            waterObject.UpdateMesh();
        }

        if (edges != null)
        {
            foreach (var ao in edges)
            {
                NatureLib.UpdateSegmentEdgeMesh(segmentId, ao.DisplayMesh, ref ao.Vertices, ref ao.Uv, ao.Side);
                ao.UpdateBounds();
            }
        }

        // Runs last, so trees sample the heights written above.
        UpdateObjectsDepth();
    }

    /// <summary>
    /// The combined case is tested first. For example, with WaterLevel 0 and BeachOffset 2, a min.y
    /// of 1 counts as beach; if max.y also reaches MountainLevel, the snow-sand material is used.
    /// </summary>
    void UpdateGroundShader()
    {        
        bool beach = groundBounds.min.y <= nc.WaterLevel + nc.BeachOffset;
        bool mountain = groundBounds.max.y >= nc.MountainLevel;

        if (beach && mountain)
        {
            ActiveGroundMaterial = texc.GroundSnowSand;
            return;
        }
        
        if (beach)
        {
            ActiveGroundMaterial = texc.GroundSand;
            return;
        }

        if (mountain)
        {
            ActiveGroundMaterial = texc.GroundSnow;
            return;
        }

        ActiveGroundMaterial = texc.GroundMaterial;
    }

    /// <summary>
    /// Water is shown when the lowest ground point is below WaterLimit and hidden when it is above.
    /// When MinY equals WaterLimit, the current state is kept.
    /// </summary>
    void CheckWater()
    {
        if (MinY < WaterLimit && !waterObject.gameObject.activeSelf)
        {
            waterObject.gameObject.SetActive(true);
            return;
        }

        if (MinY > WaterLimit && waterObject.gameObject.activeSelf)
        {
            waterObject.gameObject.SetActive(false);
            return;
        }
    }    

    /// <summary>
    /// Unfreezing first stops the merged tree mesh, which was built at the old heights, from being
    /// drawn until trees are combined again.
    /// </summary>
    void UpdateObjectsDepth()
    {
        UnfrezzTrees();

        foreach (var ao in trees)
        {
            Vector3 p = ao.Positions;
            // Each tree keeps its x and z and takes a new y from NatureLib._GetDepth at that
            // point; UpdateTransform then applies the change.
            ao.Positions.y = NatureLib._GetDepth(p.x, p.z);            
            ao.UpdateTransform();                    
        }

        foreach (var ao in subFoilages)
        {
            ao.UpdateDepth();
        }

        bool useLod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;
        // Sub-foliage is recombined right away with the LOD gate of the current view mode.
        subFoilageCombiner.Combine(useLod, nc.ViewMode == NatureViewMode.OverView);

        if (SegementUpdate != null)
        {
            SegementUpdate();            
        }
    }

    float updateColliderTimer = 0;
    bool updateColliderDirty = false;
    float delay = 0;

    /// <summary>
    /// Time.deltaTime here returns the fixed step. The timer is not reset by new ground edits, so
    /// the wait counts from the first pending change.
    /// </summary>
    void FixedUpdate()
    {
        if (updateColliderDirty)
        {
            updateColliderTimer += Time.deltaTime;

            if (updateColliderTimer > 0.2f + delay)
            {
                // Clearing sharedMesh before assigning it again makes the MeshCollider rebuild
                // from the edited vertices.
                meshCollider.sharedMesh = null;
                meshCollider.sharedMesh = groundMesh;

                updateColliderTimer = 0;
                updateColliderDirty = false;
            }
        }
    }

    TextureController texc;

    /// <summary>
    /// Nothing is kept between frames; every mesh must be submitted again each Update. Overview
    /// mode skips the bounds test for combined sub-foliage.
    /// </summary>
    void Update()
    {
        if (subFoilageCombiner.mesh != null)
        {
            if (nc.ViewMode == NatureViewMode.OverView || nc.CullingCamera.CullTestBounds(ref subFoilageCombiner.Bounds))
            {
                Graphics.DrawMesh(subFoilageCombiner.mesh, Matrix4x4.identity, texc.SubFoilageMaterial, layer);
            }
        }

        bool lod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;

        // The list is filled by RenderSubFoilage, drawn once here, then replaced, so each queued
        // instance is drawn for a single frame.
        if (subFoilageRenderList.Count != 0)
        {
            foreach (var sof in subFoilageRenderList)
            {                
                Graphics.DrawMesh(sof.MasterObject.GetMesh(lod), sof.MeshCombineInstance.transform, texc.SubFoilageMaterial, layer);                
            }
            subFoilageRenderList = new List<SubFoilageInstance>();
        }

        if (nc.ViewMode == NatureViewMode.OverView)
        {
            // Freezing happens once FrezzTreeDelayTime seconds pass with no tree change.
            if (!frozenTrees)
            {
                frezzTreesTimer -= Time.deltaTime;
                if (frezzTreesTimer <= 0)
                {
                    FrezzTrees();
                }
            }                        

            bool fadeDrawn = false;

            // Trees are drawn one by one with fading when ZoomTimer is above -2 and either the
            // cull ray touches the merged tree bounds or some tree has not finished fading.
            if (ovcc.ZoomTimer > -2)
            {                                
                float tempDistance;

                if (treeCombiner.Bounds.IntersectRay(nc.CullingCamera.CullRay, out tempDistance) || TreesStillFadeing())
                {
                    // Dead trees are gathered first and handed to the tree controller only after
                    // enumeration of trees has ended.
                    List<TreeObjectInstance> tempDead = new List<TreeObjectInstance>();
                    foreach (var ao in trees)
                    {
                        if (!ao.Update())
                        {
                            tempDead.Add(ao);
                        }
                    }

                    foreach (var ao in tempDead)
                    {
                        tc.RemoveTree(ao);
                    }

                    lod = UseLODOverview.Passed;

                    foreach (var ao in trees)
                    {
                        bool rayHit = ao.CullingBounds.IntersectRay(nc.CullingCamera.CullRay, out tempDistance);

                        // A tree hit by the ray while zooming fades toward 0; any other tree fades
                        // back toward 1. At 60 fps one step moves 8/60 ≈ 0.13 of the way, e.g. 1 →
                        // 0.867. The 0.001 and 0.999 snaps end the approach, so TreesStillFadeing
                        // can become false.
                        if (rayHit || ao.Fade != 1)
                        {
                            if (rayHit && ovcc.Zooming)
                            {
                                ao.Fade = Mathf.Lerp(ao.Fade, 0, 8 * Time.deltaTime);
                                if (ao.Fade < 0.001f)
                                {
                                    ao.Fade = 0;
                                }
                            }
                            else
                            {
                                ao.Fade = Mathf.Lerp(ao.Fade, 1, 8 * Time.deltaTime);
                                if (ao.Fade > 0.999f) 
                                { 
                                    ao.Fade = 1; 
                                }
                            }

                            TreeMPB.Clear();                                                        
                            TreeMPB.AddFloat(_Fade, ao.Fade);
                            // Faded trees use the fade material with a per-draw property block,
                            // and only the culling camera renders them. Each tree's shadow is
                            // drawn after this, whatever its fade.
                            Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh: ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.FadeTreeMaterial, layer, nc.CullingCamera.camera, 0, TreeMPB);
                        }
                        else
                        {
                            Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh : ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.TreeMaterial, layer);
                        }

                        Graphics.DrawMesh(ao.MasterObject.SharedShadowMesh, ao.MeshCombineInstance.transform, this.ShadowMaterial, layer);
                    }  
                    
                    fadeDrawn = true;
                }
            }

            if (!fadeDrawn)
            {
                // On this path TreeObjectInstance.Update is not called while frozen. The merged
                // tree mesh is culled by bounds, but its shadow mesh is always submitted.
                if (frozenTrees)
                {
                    if (treeCombiner.mesh != null)
                    {
                        if (nc.CullingCamera.CullTestBounds(ref treeCombiner.Bounds))
                        {
                            Graphics.DrawMesh(treeCombiner.mesh, Matrix4x4.identity, texc.TreeMaterial, layer);
                        }
                        Graphics.DrawMesh(treeCombiner.shadowMesh, Matrix4x4.identity, ShadowMaterial, layer);
                    }
                }
                else
                {
                    if (trees.Count != 0)
                    {
                        List<TreeObjectInstance> tempDead = new List<TreeObjectInstance>();
                        foreach (var ao in trees)
                        {
                            if (!ao.Update())
                            {
                                tempDead.Add(ao);
                            }
                        }

                        foreach (var ao in tempDead)
                        {
                            tc.RemoveTree(ao);
                        }

                        lod = UseLODOverview.Passed;

                        foreach (var ao in trees)
                        {
                            Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh : ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.TreeMaterial, layer);
                            Graphics.DrawMesh(ao.MasterObject.SharedShadowMesh, ao.MeshCombineInstance.transform, this.ShadowMaterial, layer);
                        }
                    }
                }
            }

            if (edges != null)
            {
                foreach (var ao in edges)
                {                    
                    // An edge is drawn only if it passes both the outward-normal plane test and
                    // the bounds test.
                    if (nc.CullingCamera.CullTestPlane(ref ao.CullNormal) && nc.CullingCamera.CullTestBounds(ref ao.CullBounds))
                    {
                        Graphics.DrawMesh(ao.DisplayMesh, Matrix4x4.identity, texc.EdgeMaterial, layer);
                    }
                }
            }

            // In overview mode the ground is submitted without a bounds test.
            Graphics.DrawMesh(groundMesh, Matrix4x4.identity, ActiveGroundMaterial, layer);
        }
        else
        {
            // Zoom view: any dead tree makes FrezzTrees rebuild the merged mesh at once.
            List<TreeObjectInstance> tempDead = new List<TreeObjectInstance>();
            foreach (var ao in trees)
            {
                if (!ao.Update())
                {
                    tempDead.Add(ao);
                }
            }

            foreach (var ao in tempDead)
            {
                tc.RemoveTree(ao);
            }

            if (tempDead.Count > 0)
            {
                FrezzTrees();
            }

            if (nc.CullingCamera.CullTestBounds(ref treeCombiner.Bounds))
            {
                float distsq = treeCombiner.Bounds.SqrDistance(nc.CullingCamera.Position);

                // The merged mesh is used when the camera is more than √10 ≈ 3.16 units from the
                // tree bounds and no fade is running; otherwise trees are drawn one by one.
                if (distsq > 10 && !TreesStillFadeing())
                {
                    Graphics.DrawMesh(treeCombiner.mesh, Matrix4x4.identity, texc.TreeMaterial, layer);
                    Graphics.DrawMesh(treeCombiner.shadowMesh, Matrix4x4.identity, ShadowMaterial, layer);
                }
                else
                {
                    lod = UseLODZoomview.Passed;

                    foreach (var ao in trees)
                    {
                        if (nc.CullingCamera.CullTestBounds(ref ao.CullingBounds))
                        {
                            distsq = ao.CullingBounds.SqrDistance(nc.CullingCamera.Position);
                           
                            bool rayhit = false;

                            float tempDistance;
                            if (nc.CullingCamera.CullRayEnable && ao.CullingBounds.IntersectRay(nc.CullingCamera.CullRay, out tempDistance))
                            {
                                rayhit = tempDistance < nc.CullingCamera.CullRayLength;
                            }
                                                        
                            // t = clamp01(distsq/5), e.g. distsq 2 gives 0.4 (below 0.45, so fade
                            // to 0) and distsq 3 gives 0.6 (fade toward 0.6). A ray hit only
                            // counts if it lies within CullRayLength.
                            if (distsq < 10 || ao.Fade < 0.99f || rayhit)
                            {
                                float t = Mathf.Clamp01(distsq / 5);

                                if (t < 0.45f || rayhit)
                                {
                                    ao.Fade = Mathf.Lerp(ao.Fade, 0, 8 * Time.deltaTime);
                                }
                                else
                                {
                                    ao.Fade = Mathf.Lerp(ao.Fade, t, 10 * Time.deltaTime);
                                }

                                // Trees above 0.98 use the opaque material; trees at or below
                                // 0.001 snap to 0 and are skipped.
                                if (ao.Fade > 0.001f)
                                {
                                    if (ao.Fade > 0.98f)
                                    {
                                        Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh : ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.TreeMaterial, layer);
                                    }
                                    else
                                    {
                                        TreeMPB.Clear();
                                        TreeMPB.AddFloat(_Fade, ao.Fade);
                                        Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh : ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.FadeTreeMaterial, layer, nc.CullingCamera.camera, 0, TreeMPB);
                                    }
                                }
                                else
                                {
                                    ao.Fade = 0;
                                }
                            }
                            else
                            {
                                ao.Fade = 1;
                                Graphics.DrawMesh(lod ? ao.MasterObject.SharedLODMesh : ao.MasterObject.SharedMesh, ao.MeshCombineInstance.transform, texc.TreeMaterial, layer);
                            }
                        }
                        else
                        {
                            // Trees outside the view reset to fully opaque.
                            ao.Fade = 1;
                        }

                        // Each tree's shadow is submitted even when its body was culled or faded
                        // out.
                        Graphics.DrawMesh(ao.MasterObject.SharedShadowMesh, ao.MeshCombineInstance.transform, ShadowMaterial, layer);
                    }
                }
            }
            else
            {
                // When the merged bounds are off-screen, only the merged shadows are drawn, since
                // shadows can still reach the view.
                Graphics.DrawMesh(treeCombiner.shadowMesh, Matrix4x4.identity, ShadowMaterial, layer);
            }

            if (nc.CullingCamera.CullTestBounds(ref groundBounds))
            {
                Graphics.DrawMesh(groundMesh, Matrix4x4.identity, ActiveGroundMaterial, layer);
            }
        }
    }

    /// <summary>
    /// Returns true if any tree is not fully opaque; with no trees it returns false.
    /// </summary>
    bool TreesStillFadeing()
    {
        foreach (var ao in trees)
        {
            if (ao.Fade != 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Links the tree to this segment and adds it to the combiner. Unfreezing means the tree is
    /// drawn individually until the next freeze.
    /// </summary>
    public void AddTree(TreeObjectInstance obj)
    {
        obj.Segment = this;

        trees.Add(obj);
        treeCombiner.AddTree(obj);
        UnfrezzTrees();
    }

    /// <summary>
    /// Also invalidates the controller's tree version, so anything keyed on it sees the change.
    /// </summary>
    public void RemoveTree(TreeObjectInstance obj)
    {
        obj.Segment = null;
        trees.Remove(obj);
        treeCombiner.RemoveTree(obj);
        nc.InvalidateTreeVersion();
        UnfrezzTrees();
    }

    /// <summary>
    /// Only unlinks the instance and leaves subFoilageCombiner untouched.
    /// </summary>
    internal void RemoveSubFoilage(SubFoilageInstance obj)
    {
        obj.Segment = null;

        subFoilages.Remove(obj);
    }

    /// <summary>
    /// Each call rebuilds the whole combined sub-foliage mesh, so batches of changes pay that cost
    /// once per object.
    /// </summary>
    internal void UnfrezzSubFoilage(SubFoilageInstance obj)
    {
        subFoilageCombiner.RemoveObject(obj);
        bool lod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;
        subFoilageCombiner.Combine(lod, nc.ViewMode == NatureViewMode.OverView);
    }

    public void AddSubFoilage(SubFoilageInstance obj)
    {
        obj.Segment = this;

        subFoilages.Add(obj);
    }

    internal void FrezzSubFoilage(SubFoilageInstance obj)
    {
        subFoilageCombiner.AddObject(obj);
        bool lod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;
        subFoilageCombiner.Combine(lod, nc.ViewMode == NatureViewMode.OverView);
    }

    /// <summary>
    /// Recombines with the LOD gate of the current view mode without adding or removing objects.
    /// </summary>
    internal void FefrezzSubFoilage()
    {
        bool lod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;
        subFoilageCombiner.Combine(lod, nc.ViewMode == NatureViewMode.OverView);
    }

    /// <summary>
    /// In overview mode, trees stay unfrozen until FrezzTreeDelayTime seconds pass without another
    /// call here.
    /// </summary>
    void UnfrezzTrees()
    {
        frozenTrees = false;
        frezzTreesTimer = FrezzTreeDelayTime;
    }

    /// <summary>
    /// Builds the merged tree mesh with the LOD gate of the current view mode and zeroes the
    /// countdown.
    /// </summary>
    public void FrezzTrees()
    {
        bool lod = nc.ViewMode == NatureViewMode.OverView ? UseLODOverview.Passed : UseLODZoomview.Passed;
        treeCombiner.Combine(lod);
        frozenTrees = true;
        frezzTreesTimer = 0;
    }

    /// <summary>
    /// The object argument is ignored; any update just restarts the freeze delay.
    /// </summary>
    public void ObjectUpdated(NatureObjectInstance obj)
    {         
        UnfrezzTrees();
    }

    void OnDrawGizmos()
    {
        if (groundMesh == null)
        {
            return;
        }

        // Green or red marks whether trees are frozen; blue outlines the merged tree bounds.
        Gizmos.color = frozenTrees ? Color.green : Color.red;
        Gizmos.DrawWireCube(groundMesh.bounds.center, groundMesh.bounds.size);

        if (frozenTrees)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(treeCombiner.Bounds.center, treeCombiner.Bounds.size);
        }        
    }

    MeshCollider meshCollider;

    int _MainTex;    
    int _SecTex;
    int _EdgeLevel;
    int _EdgeLevel2;

    /// <summary>
    /// Shared by every segment; each use clears it first.
    /// </summary>
    static MaterialPropertyBlock TreeMPB;
    static int _Fade;

    List<SubFoilageInstance> subFoilageRenderList;

    TreeController tc;
    
    /// <summary>
    /// In overview mode, instances not marked VisibleInOverView are skipped. Instances that fail
    /// the bounds test are never queued; queued ones are drawn once in the next Update.
    /// </summary>
    public void RenderSubFoilage(SubFoilageInstance subFoilageInstance)
    {
        if (nc.ViewMode == NatureViewMode.OverView && !subFoilageInstance.MasterObject.VisibleInOverView)
        {
            return;
        }

        if (nc.CullingCamera.CullTestBounds(ref subFoilageInstance.CullingBounds))
        {
            subFoilageRenderList.Add(subFoilageInstance);
        }
    }
}
