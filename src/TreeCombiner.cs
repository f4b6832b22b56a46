/*
 * Merges a list of trees into one render mesh and one shadow mesh on each Combine call, reusing
 * the same CombineInstance array for both. The first pass sets each tree's main or LOD mesh, marks
 * it frozen and stores its world culling bounds. The second pass swaps in each tree's shadow mesh
 * and keeps the transforms from the first. When the list is empty, both meshes are destroyed and
 * cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeCombiner
{
    List<TreeObjectInstance> trees;
    CombineInstance[] combineInstanceArray;
    public Mesh mesh;
    public Mesh shadowMesh;
    public Bounds Bounds;
    public TreeCombiner()
    {
        trees = new List<TreeObjectInstance>();
        combineInstanceArray = null;
        mesh = null;
    }

    public void AddTree(TreeObjectInstance tree)
    {
        trees.Add(tree);
    }

    public void RemoveTree(TreeObjectInstance tree)
    {
        trees.Remove(tree);
    }

    public void Combine(bool useLODMeshs)
    {
        if(trees.Count == 0)
        {
            Object.Destroy(mesh);
            Object.Destroy(shadowMesh);
            mesh = null;
            shadowMesh = null;
            return;
        }
        if (combineInstanceArray == null || combineInstanceArray.Length != trees.Count)
            combineInstanceArray = new CombineInstance[trees.Count];
        int i = 0;
        foreach (TreeObjectInstance treeInstance in trees)
        {
            treeInstance.HasFrozzen = true;

            Mesh trunkMesh = useLODMeshs ? treeInstance.MasterObject.SharedLODMesh : treeInstance.MasterObject.SharedMesh;
            treeInstance.MeshCombineInstance.mesh = trunkMesh;

            // Only the bounds centre goes through the instance matrix; the size stays the unscaled
            // mesh size, so a tree at scale 0.5 still gets full-size culling bounds.
            Vector3 pos = treeInstance.MeshCombineInstance.transform.MultiplyPoint3x4(trunkMesh.bounds.center);
            treeInstance.CullingBounds = new Bounds(pos, trunkMesh.bounds.size);

            combineInstanceArray[i++] = treeInstance.MeshCombineInstance;
        }

        if (mesh == null)
            mesh = new Mesh();
        mesh.CombineMeshes(combineInstanceArray, true, true);
        Bounds = mesh.bounds;

        i = 0;
        // Same iteration order as the first pass, so element i belongs to the same tree and still
        // holds its transform.
        foreach (TreeObjectInstance treeInstance in trees)
        {
            combineInstanceArray[i++].mesh = treeInstance.MasterObject.SharedShadowMesh;
        }
        if (shadowMesh == null)
            shadowMesh = new Mesh();
        shadowMesh.CombineMeshes(combineInstanceArray, true, true);
    }
}
