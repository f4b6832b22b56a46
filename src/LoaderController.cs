/*
 * Plays a loading sequence: fades the white overlay's alpha to 0, warms up all shaders, loads the
 * Main scene in the background without activating it, plays the hare's look-around animation,
 * raises the overlay alpha back to 1 and only then lets the scene activate.
 */
using UnityEngine;
using System.Collections;

public class LoaderController : MonoBehaviour {


	public Renderer fadeRender;
	public Animation hareAnimation;


	private Material fadeMat;

	public Shader[] WarmupShaders;

	// Use this for initialization
	IEnumerator Start () {
	
		fadeMat = fadeRender.material;

		float time = 0.6f;
		float t = 0;
		float opc = 0;
		while(t < time){
			t += Time.deltaTime;
			opc = Ease.SineEaseIn(t,1,-1,time);

			SetFadeColor(opc);
			yield return new WaitForEndOfFrame();
		}

		Shader.WarmupAllShaders ();

		opc = 0;
		SetFadeColor (opc);

		AsyncOperation async = Application.LoadLevelAsync ("Main"); 
		async.allowSceneActivation = false;
		// While activation is held back, Unity stops async loading progress at 0.9, so this loop
		// waits for the load to finish rather than for 1.
		while (async.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}


		hareAnimation.CrossFade ("hare_lookAround",0.2f);

		yield return new WaitForSeconds (1.2f);


		t = 0;
		while(t < time){
			t += Time.deltaTime;
			opc = Ease.SineEaseOut(t,0,1,time);

			SetFadeColor(opc);
			yield return new WaitForEndOfFrame();
		}

		opc = 1f;
		SetFadeColor(opc);

		yield return new WaitForEndOfFrame();

		async.allowSceneActivation = true;
	}

	private void SetFadeColor(float a){
		fadeMat.color = new Color (1, 1, 1, a);
	}
}
