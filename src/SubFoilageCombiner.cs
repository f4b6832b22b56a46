/*
 * Keeps a list of sub-foliage instances and merges their meshes into one mesh on each Combine
 * call, using either all of them or only those visible in the overview. overviewCount tracks the
 * overview-visible members so the combine array can be sized before the loop. Combine marks each
 * merged instance frozen and uses its LOD mesh when asked and when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubFoilageCombiner
{
    List<SubFoilageInstance> objects;
    CombineInstance[] combineInstanceArray;
    public Mesh mesh;
    public Bounds Bounds;
    int overviewCount;
    public SubFoilageCombiner()
    {
        objects = new List<SubFoilageInstance>();
        combineInstanceArray = null;
        mesh = null;
    }
    public void AddObject(SubFoilageInstance obj)
    {
        // overviewCount stays in step only if an object's VisibleInOverView does not change
        // between AddObject and RemoveObject.
        if (obj.MasterObject.VisibleInOverView)
            overviewCount++;

        objects.Add(obj);
    }

    public void RemoveObject(SubFoilageInstance obj)
    {
        if (obj.MasterObject.VisibleInOverView)
            overviewCount--;
        objects.Remove(obj);
    }

    public void Combine(bool useLODMeshs, bool isOverView)
    {
        // With nothing to merge, mesh becomes null and Bounds keeps its previous value.
        if (objects.Count == 0 || isOverView && overviewCount == 0)
        {
            mesh = null;
            return;
        }

        if(isOverView)
        {
            // The array is reused while its size fits. Example: with 10 objects, 3 of them
            // overview-visible, an overview pass sizes it to 3 and a following full pass
            // reallocates it to 10.
            if (combineInstanceArray == null || combineInstanceArray.Length != overviewCount)
                combineInstanceArray = new CombineInstance[overviewCount];
        }
        else
        {
            if (combineInstanceArray == null || combineInstanceArray.Length != objects.Count)
                combineInstanceArray = new CombineInstance[objects.Count];
        }
        int i = 0;
        foreach (SubFoilageInstance treeInstance in objects)
        {
            if (isOverView && !treeInstance.MasterObject.VisibleInOverView)
                continue;

            treeInstance.HasFrozzen = true;

            Mesh trunkMesh = (useLODMeshs && treeInstance.MasterObject.SharedLODMesh != null) ? treeInstance.MasterObject.SharedLODMesh : treeInstance.MasterObject.SharedMesh;
            treeInstance.MeshCombineInstance.mesh = trunkMesh;
            // The bound check keeps the index inside the array.
            if (i < combineInstanceArray.Length)
                combineInstanceArray[i++] = treeInstance.MeshCombineInstance;
        }

        if (mesh == null)
            mesh = new Mesh();
        // All entries merge into a single submesh, each placed by its own transform matrix.
        mesh.CombineMeshes(combineInstanceArray, true, true);
        Bounds = mesh.bounds;
    }
}
