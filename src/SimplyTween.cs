/*
 * Singleton that runs tweens as coroutines, passing a progress value to the caller's update
 * delegate once per frame and finishing with a final call at 1. Progress is shaped by an animation
 * curve, by an easing delegate, or left linear.
 */
using System.Collections;
using UnityEngine;

public class SimplyTween : SingleBehaviour<SimplyTween>
{
	
	GameObject go;
	
	public void StartTween(TweenUpdate update, float duration, AnimationCurve animationCurve, float delay=0) {
		StartCoroutine(StartTweenCO(update, duration, animationCurve, delay));
	}
	public void StartTween(TweenUpdate update, float duration, EaseDelegate ease) {
		StartCoroutine(StartTweenCO(update, duration, ease));
	}
	public void StartTween(TweenUpdate update, float duration) {
		StartCoroutine(StartTweenCO(update, duration));
	}
	
	IEnumerator StartTweenCO(TweenUpdate update, float duration, AnimationCurve animationCurve, float delay) {
		if(delay != 0) yield return new WaitForSeconds(delay);
		float t = 0;
		// Time advances by frame delta after each end of frame, so progress is t over duration;
		// e.g. 0.5 s into a 2 s tween gives 0.25 before shaping.
		while(t < duration) {
			if(!update(animationCurve.Evaluate(t/duration))) {
				yield return null;
			}
			
			yield return new WaitForEndOfFrame();
			
			t += Time.deltaTime;
		}
		update(1);
	}
	
	IEnumerator StartTweenCO(TweenUpdate update, float duration, EaseDelegate ease) {
		
		float t = 0;
		while(t < duration) {
			if(!update(ease(t, 0, 1, duration))) {
				yield return null;
			}
			
			yield return new WaitForEndOfFrame();
			
			t += Time.deltaTime;
		}
		update(1);
	}
	
	IEnumerator StartTweenCO(TweenUpdate update, float duration) {
		
		float t = 0;
		while(t < duration) {
			if(!update(t/duration)) {
				yield return null;
			}
			
			yield return new WaitForEndOfFrame();
			
			t += Time.deltaTime;
		}
		update(1);
	}
	
	public delegate bool TweenUpdate(float progress);	
}
