/*
 * Fades the animal's skinned mesh in or out by switching it to a fade shader and writing its _Fade
 * value from a shared tween. The fadeIn flag marks the latest direction, and each callback returns
 * false once the direction has flipped. When progress reaches 1, Update restores the normal shader
 * after a fade-in, or keeps the fade shader at 0 after a fade-out.
 */
using UnityEngine;

public class AnimalFade : MonoBehaviour {

	public AnimationCurve FadeInCurve;
	public AnimationCurve FadeOutCurve;
	public AnimalGameObject animalGameObject;
	private AnimalController animalController;

	private	Shader fadeShader;
	private Shader normalShader;

	private int _Fade;

	void Awake() {
		// Registers in Awake, so animalGameObject must be assigned in the inspector.
		animalGameObject.AnimalFade = this;
	}

	void Start() {
		animalController = AnimalController.Instance;
		fadeShader = animalController.FadeAnimalShader;
		normalShader = animalController.AnimalShader;
		_Fade = Shader.PropertyToID ("_Fade");
	}

	private bool fadeIn;
	private bool finished;

	public void FadeIn(float duration) {
		// A fade can be requested before Start runs; calling it early loads the shaders and the
		// property id.
		if (animalController == null) {
			Start ();
		}
		fadeIn = true;
		finished = false;
		SetShader (animalGameObject.ActiveMeshRenderer, fadeShader);
		// The mesh stays hidden until the first tween update with progress below 1 shows it.
		animalGameObject.ActiveMeshRenderer.enabled = false;	
		SingleBehaviour<SimplyTween> .Instance.StartTween(UpdateFadeIn, duration, FadeInCurve, 1);
	}

	public void FadeOut(float duration) {
		if (animalController == null) {
			Start ();
		}
		fadeIn = false;
		finished = false;
		SetShader (animalGameObject.ActiveMeshRenderer, fadeShader);
		SingleBehaviour<SimplyTween> .Instance.StartTween(UpdateFadeOut, duration, FadeOutCurve, 0f);
	}

	private bool UpdateFadeIn (float progress) {		
		if (fadeIn) {
			UpdateProgress (progress);
		}
		return fadeIn;			
	}

	private bool UpdateFadeOut(float progress) {
		if (!fadeIn) {
			UpdateProgress (progress);
		}
		return !fadeIn;
	}

	private void UpdateProgress(float progress) {
		// Progress of 1 or more marks the fade finished instead of writing _Fade, and Update then
		// settles the shader.
		if (progress < 1) {
			animalGameObject.ActiveMeshRenderer.enabled = true;
			if (animalGameObject.ActiveMeshRenderer.material.shader != fadeShader) {
				SetShader (animalGameObject.ActiveMeshRenderer, animalController.FadeAnimalShader);
			}
			animalGameObject.ActiveMeshRenderer.material.SetFloat (_Fade, progress);
		}else {
			finished = true;
		}
	}

	public void Update() {
		if (finished) {
			if (fadeIn) {
				if (animalGameObject.ActiveMeshRenderer.material.shader != normalShader) {					
					SetShader (animalGameObject.ActiveMeshRenderer, normalShader);
				}
			} else {
				if (animalGameObject.ActiveMeshRenderer.material.shader != fadeShader) {
					SetShader (animalGameObject.ActiveMeshRenderer, fadeShader);
					animalGameObject.ActiveMeshRenderer.material.SetFloat (_Fade, 0f);
				}
			}
		}
	}

	private bool SetShader (SkinnedMeshRenderer renderer, Shader shader) {
		if (renderer != null) {
			if (renderer.material.shader != shader) {
				renderer.material.shader = shader;
			}
			return true;
		}
		return false;
	}
}
