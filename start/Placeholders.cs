using UnityEngine;

/// <summary>
/// Blank placeholder art: the game's meshes, clips and sounds are not part of this repository.
/// </summary>
public static class Placeholders {

	/// <summary>A flat one-unit square in the XZ plane, centred on the origin.</summary>
	public static Mesh Quad() {
		var mesh = new Mesh();
		mesh.name = "Quad";
		mesh.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) };
		mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>A unit box centred on the origin, scaled by size.</summary>
	public static Mesh Box(Vector3 size) {
		var mesh = new Mesh();
		mesh.name = "Box";
		var v = new Vector3[8];
		for(int i = 0; i < 8; i++) {
			v[i] = new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z);
		}
		mesh.vertices = v;
		mesh.triangles = new[] { 0,2,1, 1,2,3, 4,5,6, 5,7,6, 0,1,4, 1,5,4, 2,6,3, 3,6,7, 0,4,2, 2,4,6, 1,3,5, 3,7,5 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	public static AnimationClip Clip(string name, float length, WrapMode wrap = WrapMode.Default) {
		var clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		clip.wrapMode = wrap;
		return clip;
	}

	public static AudioClip Sound(string name, float seconds = 1f) {
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}
}
