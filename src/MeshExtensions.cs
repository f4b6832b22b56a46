/*
 * Extensions that scale a mesh's vertices in place and copy its vertex, skin and submesh data into
 * a new mesh.
 */
using UnityEngine;

public static class MeshExtensions {
	
	public static void Scale( this Mesh mesh, Vector3 scale ) {
		var vertices = mesh.vertices;
		for ( var i = 0; i < vertices.Length; i++ ) {
			vertices[i].Scale( scale );
		}
		// The vertices getter returns a copy, so the scaled array must be assigned back.
		mesh.vertices = vertices;
	}
	
	public static Mesh Clone( this Mesh mesh ) {
		
		Mesh newMesh = new Mesh();
		
		newMesh.vertices		= mesh.vertices;
		newMesh.uv				= mesh.uv;
		newMesh.normals			= mesh.normals;
		newMesh.colors			= mesh.colors;
		newMesh.triangles		= mesh.triangles;
		newMesh.bindposes		= mesh.bindposes;
		newMesh.boneWeights		= mesh.boneWeights;
		newMesh.tangents		= mesh.tangents;
		newMesh.subMeshCount	= mesh.subMeshCount;
		// Resets each submesh's triangles so the copy keeps the source's submesh split.
		for ( var i = 0; i < mesh.subMeshCount; i++ ) {
			newMesh.SetTriangles( mesh.GetTriangles( i ), i );
		}
		
		newMesh.RecalculateBounds();
		
		return( newMesh );
	}
}
