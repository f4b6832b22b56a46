/*
 * Builds a segment's water surface mesh and, for segments flagged on X or Z, an outward-facing
 * edge mesh per axis. Update draws each edge on every frame only when the culling camera's plane
 * test passes for its normal. UpdateMesh refreshes the edge meshes, while the surface mesh is
 * assigned only once, in Init.
 */
using UnityEngine;

public class SegmentWater : MonoBehaviour
{
    public Material EdgeMaterial;

    Mesh waterMesh;
    WaterEdge xEdge, zEdge;
    int segmentId;
    NatureController nc;

    /// <summary>
    /// edge_x and edge_z are -1, 0 or 1, where 0 means no edge; -1 on X maps to side 1 and +1 to
    /// side 3, -1 on Z to side 0 and +1 to side 2, and each normal points in the edge's direction.
    /// </summary>
    public void Init(int segmentId, float size, int edge_x, int edge_z)
    {
        this.segmentId = segmentId;

        nc = NatureController.Instance;

        GetComponent<MeshFilter>().mesh = NatureLib.InitSegmentWaterMesh(this.segmentId, edge_x, edge_z);

        if (edge_x != 0)
            xEdge = new WaterEdge(segmentId, edge_x == -1 ? 1 : 3, new Vector3(1 * edge_x, 0, 0));
        if (edge_z != 0)
            zEdge = new WaterEdge(segmentId, edge_z == -1 ? 0 : 2, new Vector3(0, 0, 1 * edge_z));
    }

    void Update()
    {
        if(xEdge != null && nc.CullingCamera.CullTestPlane(ref xEdge.Normal))
            Graphics.DrawMesh(xEdge.EdgeMesh, Matrix4x4.identity, EdgeMaterial, gameObject.layer);
        if (zEdge != null && nc.CullingCamera.CullTestPlane(ref zEdge.Normal))
            Graphics.DrawMesh(zEdge.EdgeMesh, Matrix4x4.identity, EdgeMaterial, gameObject.layer);
    }

    public void UpdateMesh()
    {
        if(xEdge != null)
            xEdge.UpdateMesh();
        if(zEdge != null)
            zEdge.UpdateMesh();
    }
    class WaterEdge
    {
        public Vector3 Normal;
        public int Side;
        public Mesh EdgeMesh;

        int segemntId;
        Vector3[] vertices;
        public WaterEdge(int segemntId, int side, Vector3 normal)
        {
            this.segemntId = segemntId;
            this.Side = side;
            this.Normal = normal;
            // vertices is passed by ref so the helper may assign it here, and UpdateMesh hands the
            // same array back on every refresh.
            this.EdgeMesh = NatureLib.InitSegmentWaterEdgeMesh(segemntId, ref vertices, side);
        }

        public void UpdateMesh()
        {
            NatureLib.UpdateSegmentWaterEdgeMesh(segemntId, EdgeMesh, ref vertices, Side);
        }
    }
}
