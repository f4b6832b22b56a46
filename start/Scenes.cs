/*
 * Registers builders for the Loader and Main scenes with EngineHost and then loads Loader.
 * BuildLoader makes a camera, a fade quad with an unlit transparent material and a hare with one
 * look-around clip, then hands the fade renderer and the hare's Animation to a new
 * LoaderController.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds the two scenes in code, as their scene files would: the loader and the main island.
/// </summary>
public static class Scenes {

	public static void Boot() {
		EngineHost.Reset();
		EngineHost.RegisterScene("Loader", BuildLoader);
		EngineHost.RegisterScene("Main", MainScene.Build);
		EngineHost.LoadScene("Loader");
	}

	static void BuildLoader() {
		var cam = new GameObject("LoaderCamera").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);

		var fade = new GameObject("Fade");
		fade.AddComponent<MeshFilter>().sharedMesh = Placeholders.Quad();
		fade.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));

		var hare = new GameObject("Hare");
		var animation = hare.AddComponent<Animation>();
		animation.AddClip(Placeholders.Clip("hare_lookAround", 1.5f), "hare_lookAround");

		var loader = new GameObject("Loader").AddComponent<LoaderController>();
		// GetComponent finds the MeshRenderer added to fade just above, so the controller fades
		// the same renderer that holds the material.
		loader.fadeRender = fade.GetComponent<MeshRenderer>();
		loader.hareAnimation = animation;
		loader.WarmupShaders = new Shader[0];
	}
}
