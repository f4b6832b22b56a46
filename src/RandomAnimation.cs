/*
 * Gathers the object's animation states at start, then every two to five seconds crossfades over
 * 0.1 s to a random one at 0.8 to 1.5 times speed; each run starts the next.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class RandomAnimation : MonoBehaviour {

	private float time = 0;
	AnimationState[] animations;
	

	void Start () {	
		
		animations = new AnimationState[this.animation.GetClipCount()];

		int i=0;
		foreach (AnimationState state in this.animation) {
			animations[i++] = state;
		}
		
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate ()
	{
		yield return new WaitForSeconds(Random.Range(2f,5f));
		var state = animations[Random.Range(0,animations.Length)];
		state.speed = Random.Range(0.8f,1.5f);
		this.animation.CrossFade(state.name,.1f);
		StartCoroutine(Animate());
	}
}
