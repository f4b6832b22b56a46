/*
 * After a given delay and two more frame ends, moves to a point and emits one particle of the
 * given size; each call runs its own coroutine, so overlapping calls each emit.
 */
using UnityEngine;
using System.Collections;

public class SnoreEndEffect : SingleBehaviour<SnoreEndEffect> {
	private Transform trans;
	private ParticleSystem part;
	private bool fireFlag;
	// Use this for initialization
	void Start () {
		trans = transform;
		part = particleSystem;
	}

	internal void WaitAndFire (float time, Vector3 p, float bubbleSize) {
		StartCoroutine(FireCO(time, p, bubbleSize));
	}

	IEnumerator FireCO (float time, Vector3 p, float bubbleSize) {
		// A delay of 0 still waits for the two frame ends below.
		yield return new WaitForSeconds(time);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		trans.position = p;
		part.startSize = bubbleSize;
		part.Emit(1);
	}
}
