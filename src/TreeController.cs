/*
 * Places trees into NatureLib's collision world and into a static 2D k-d tree, which answers
 * nearest-tree queries and the tree count. Each tree's Density counts trees within
 * TreeDensityRadius. Neighbours gain one when a tree is placed and lose one when it is removed.
 * GenerateVegetation, called from NatureController.Start, grows the starting forests as dense
 * grids or wandering clusters. It also sets natureController, so it must run before PlaceTree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreeController : SingleBehaviour<TreeController>
{
    [Range(0f, 20f)]
    public int InitialForests = 5;
    [Range(0f, 1f)]
    public float DenseForestPercentage = 0.5f;
    [Range(0f, 10f)]
    public float ForestTreesInnerSpread = 3f;
    [Range(0f, 10f)]
    public int ForestIterations = 5;
    [Range(0f, 10f)]
    public float ForestSpread = 1f;
    /// <summary>
    /// Range for each forest's random tree amount, x to y.
    /// </summary>
    public Vector2 ForestsTreeRange;
    public TreeBrush[] treeBrushes;
    public float TreeDensityRadius = 10f;

    private NatureController natureController;
    /// <summary>
    /// Static and set once in the static constructor: Tree mask for the crown footprint, TreeStem
    /// mask for the stem.
    /// </summary>
    private static NatureLib.CollisionConfig treeCollisionConfig;
    private static NatureLib.CollisionConfig stemCollisionConfig;
    /// <summary>
    /// Keyed by tree x/z position; its Count is reported as the number of trees.
    /// </summary>
    private static KdTree<TreeObjectInstance> birdPlacements = new KdTree<TreeObjectInstance>(2);

    static TreeController()
    {
        treeCollisionConfig = new NatureLib.CollisionConfig();
        treeCollisionConfig.mask = CollisionMask.Tree;
        stemCollisionConfig = new NatureLib.CollisionConfig();
        stemCollisionConfig.mask = CollisionMask.TreeStem;
    }

    /// <summary>
    /// Clamps the position by the tree radius and rejects overlaps with trees or nests unless
    /// ignoreCollision is set, returning null in that case. It then places two collisions, full
    /// radius and stem radius. The tree is added to the k-d tree and to the segment returned by the
    /// first collision.
    /// </summary>
    public TreeObjectInstance PlaceTree(Vector2 position, TreeBrush treeBrush, NatureObject treeObject, bool ignoreCollision = false)
    {
        TreeObjectInstance tree = null;

        position = natureController.PosSafe2D(position, treeObject.Radius);

        if (ignoreCollision ||
            (!NatureLib.TestCollisionMasked(position, treeObject.Radius, CollisionMask.Tree | CollisionMask.Nest)))
        {
            // Counted before this tree's collision exists, so the tree does not count itself; each
            // neighbour found gains one density.
            int count = NatureLib.TestAllCollisionsMasked(position, TreeDensityRadius, CollisionMask.Tree);
            if (count != 0)
            {
                NatureLib.GetCollisionRegister();
                for (int i = 0; i < count; i++)
                {
                    TreeObjectInstance otherTree = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance;
                    if (otherTree != null)
                    {
                        otherTree.Density++;
                    }
                }
            }

            IntPtr collisonPtr, stemCollisonPtr;
            int segmentId = NatureLib.PlaceCollision(position, treeObject.Radius, out collisonPtr, ref treeCollisionConfig);
            NatureLib.PlaceCollision(position, treeObject.StemRadius, out stemCollisonPtr, ref stemCollisionConfig);

            // Height comes from the ground at this point.
            Vector3 positionV3 = new Vector3(position.x, NatureLib.GetDepth(position), position.y);

            // Random yaw with up to 5 degrees of tilt on x and z.
            Quaternion orgRot = Quaternion.Euler(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(-5f, 5f));

            tree = new TreeObjectInstance(treeObject, positionV3, orgRot, collisonPtr, stemCollisonPtr);
            tree.Density = count;
            tree.OriginTreeBrush = treeBrush;
            // Each tree gets its own growth cap from the brush range.
            tree.MaxGrowth = UnityEngine.Random.Range(treeBrush.TreesMinMaxGrowth, treeBrush.TreesMaxMaxGrowth);

            birdPlacements.Add(Vec2.XZ(tree.orgPos), tree);
            natureController.AddTreeToSegment(segmentId, tree);
        }

        return tree;

    }

    /// <summary>
    /// Undoes PlaceTree's bookkeeping: removes the k-d entry and lowers the density of trees within
    /// TreeDensityRadius before destroying the instance.
    /// </summary>
    public void RemoveTree(TreeObjectInstance treeObjectInstance)
    {
        Vector2 pos = Vec2.XZ(treeObjectInstance.orgPos);
        birdPlacements.Remove(pos, treeObjectInstance);

        int count = NatureLib.TestAllCollisionsMasked(pos, TreeDensityRadius, CollisionMask.Tree);
        if (count != 0)
        {
            NatureLib.GetCollisionRegister();
            for (int i = 0; i < count; i++)
            {
                TreeObjectInstance otherTree = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance;
                if (otherTree != null)
                {
                    otherTree.Density--;
                }
            }
        }

        treeObjectInstance.Destroy();
    }

    /// <summary>
    /// Spread is decremented before the test, so spread 5 gives 4 steps. Each step moves the centre
    /// in a random direction by r * ForestTreesInnerSpread to twice that, then tries numTrees trees
    /// on a circle of BrushRadius. A fractional count rounds up, e.g. 2.3 tries 3.
    /// </summary>
    private void GeneratePathForest(Vector2 position, TreeBrush treeBrush, NatureObject treeObject, float numTrees = 1f, int spread = 5)
    {
        float brushRadius = treeObject.Radius;

        while ((spread = spread - 1) > 0)
        {
            Vector2 innerCircle = Vec2.RandomRange(-1, 1 + 1);
            // A unit direction, so only the Random.Range below sets the step length.
            innerCircle.Normalize();
            position = natureController.PosSafe2D(position + innerCircle * UnityEngine.Random.Range(brushRadius * ForestTreesInnerSpread, brushRadius * ForestTreesInnerSpread * 2), 0);

            for (int i = 0; i < numTrees; i++)
            {
                float rnd = UnityEngine.Random.Range(0f, (float)Math.PI * 2);
                float secondBrush = treeBrush.BrushRadius;
                Vector2 treeTrunk = natureController.PosSafe2DWithScatter(position + new Vector2(Mathf.Sin(rnd) * secondBrush, Mathf.Cos(rnd) * secondBrush), treeObject.Radius);

                TreeObjectInstance tree = PlaceTree(treeTrunk, treeBrush, treeObject);
                if (tree != null)
                {
                    tree.GrowTo(tree.MaxGrowth);
                }
            }
        }
    }

    /// <summary>
    /// Tries a unit-spaced grid with up to ±Radius/2 jitter. maxtrees = (int)(Radius * numTrees *
    /// 0.2), e.g. Radius 2 and 10 trees give 4, offsets -4 to 3 and 64 attempts. PlaceTree drops
    /// the overlapping ones.
    /// </summary>
    private void GenerateDenseForest(Vector2 position, TreeBrush treeBrush, NatureObject treeObject, float numTrees = 1f)
    {
        int maxtrees = (int)(treeObject.Radius * numTrees * 0.2f);
        float jitter = treeObject.Radius / 2f;

        for (int x = -maxtrees; x < maxtrees; x++)
        {
            for (int y = -maxtrees; y < maxtrees; y++)
            {
                Vector2 inner = position + new Vector2(x, y) + Vec2.RandomRange(-jitter, jitter);

                TreeObjectInstance tree = PlaceTree(inner, treeBrush, treeObject);
                if (tree != null)
                {
                    tree.GrowTo(UnityEngine.Random.Range(treeBrush.TreesMinMaxGrowth, treeBrush.TreesMaxMaxGrowth));
                }
            }
        }
    }

    /// <summary>
    /// Nearest tree that still has bird placements and lies more than 1 unit away, or null.
    /// </summary>
    public TreeObjectInstance NearestAvailableTree(Vector2 position)
    {
        var query = birdPlacements.NearestNeighbor(position, IsValidTree);

        if (query != null)
            return query.data;

        return null;
    }

    public TreeObjectInstance NearestTree(Vector2 position)
    {
        var query = birdPlacements.NearestNeighbor(position, AnyTree);

        if (query != null)
            return query.data;

        return null;
    }

    /// <summary>
    /// The 1-unit gap excludes a tree standing at the query position itself.
    /// </summary>
    private bool IsValidTree(Vector2 pos, KdPosition<TreeObjectInstance> treeNode)
    {
        return treeNode.data.HasAvailableBirdPlacements() && Vector2.Distance(pos, treeNode.position) > 1f;
    }

    private bool AnyTree(Vector2 pos, KdPosition<TreeObjectInstance> treeNode)
    {
        return Vector2.Distance(pos, treeNode.position) > 1f;
    }

    /// <summary>
    /// worldSize * treeSize / InitialForests sets the spacing between forests. For example, Size
    /// 100, tree radius 1 and 5 forests give 10000 * 6.28 / 5 ≈ 12566. Then sqrt(12566 / π) * 0.3 ≈
    /// 19, the base step.
    /// </summary>
    public void GenerateVegetation()
    {
        natureController = NatureController.Instance;

        float size = natureController.Size;
        float worldSize = Mathf.Pow(size, 2f);
        float treeSize = (float)Math.PI * Mathf.Pow(treeBrushes[0].GetRandomTree().Radius, 2f) * 2;
        float averageForestSize = (worldSize * treeSize) / InitialForests;
        float averageForestSizeSquare = Mathf.Sqrt(averageForestSize / (float)Math.PI) * 0.3f;

        Vector2 nextForestPos = Vec2.RandomRange(size * 0.05f, size * 0.95f);

        for (int i = 0; i < InitialForests; i++)
        {
            TreeBrush treeBrush = treeBrushes[UnityEngine.Random.Range(0, treeBrushes.Length)];
            NatureObject treeObject = treeBrush.GetRandomTree();
            // Each forest walks on from the previous position and is clamped onto the map.
            nextForestPos = nextForestPos + Vec2.RandomRange(-1, 2) * UnityEngine.Random.Range(averageForestSizeSquare * ForestSpread, averageForestSizeSquare * ForestSpread * 2);
            nextForestPos = natureController.PosSafe2D(nextForestPos, 0f);

            float numTrees = UnityEngine.Random.Range(ForestsTreeRange.x, ForestsTreeRange.y);

            // With 5 forests and 0.5, indices 0 to 2 (0, 0.2, 0.4) are dense. Path forests start
            // at a fresh random point rather than nextForestPos.
            if ((float)i / InitialForests < DenseForestPercentage)
                GenerateDenseForest(nextForestPos, treeBrush, treeObject, numTrees);
            else
                GeneratePathForest(Vec2.RandomRange(size * 0.05f, size * 0.95f), treeBrush, treeObject, numTrees, ForestIterations);
        }
    }


    public int GetNumberOfTrees()
    {
        return birdPlacements.Count;
    }
}
