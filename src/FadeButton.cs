/*
 * Button whose material _Alpha fades in 2.8 s after Show and fades out at once on Hide. Showing
 * turns true only when a fade-in completes.
 */
using UnityEngine;
using System.Collections;

public class FadeButton : Button {
	
	private Material mat;
	
	private float alpha;
	
	public bool Showing;
	
	private void Start() {
		base.Start();
		
		mat = renderer.material;
		alpha = 0f;
		mat.SetFloat("_Alpha", alpha);
		
		Showing = false;
	}
	
	public void Show() {
		if (! enabled)
			return;
		
		Enable();
		StopAllCoroutines();
		StartCoroutine(Fade(2.8f, 0f, 1f, Ease.CircEaseIn));
	}
	
	public void Hide() {
		Showing = false;
		
		if (! enabled)
			return;
		
		Disable();
		StopAllCoroutines();
		// StopAllCoroutines cancels any pending fade. The fade-out starts from the current alpha,
		// while the fade-in always starts from 0.
		StartCoroutine(Fade(0f, alpha, 0f, Ease.CircEaseOut));
	}
	
	private IEnumerator Fade(float delay, float from, float to, EaseDelegate ease) {
		if (delay != 0f) {
			yield return new WaitForSeconds(delay);
		}
		
		float t = 0f;
		float d = 0.42f;
		float c = to - from;
		
		alpha = from;
		mat.SetFloat("_Alpha", alpha);
		
		while (t < d) {
			yield return new WaitForEndOfFrame();
			t = t + Time.deltaTime;
			alpha = ease(t, from, c, d);
			mat.SetFloat("_Alpha", alpha);
		}
		
		// Sets the exact end value, since the last eased step can use a t past the 0.42 s
		// duration.
		alpha = to;
		mat.SetFloat("_Alpha", alpha);
		
		if (to == 1f)
			Showing = true;
	}
}
