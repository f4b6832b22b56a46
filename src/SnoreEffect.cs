/*
 * Emits one particle at a point two frame ends after Fire, rotated by an angle from a direction;
 * Stop halts the system.
 */
using UnityEngine;
using System.Collections;

public class SnoreEffect : SingleBehaviour<SnoreEffect> {
	private Transform trans;
	private ParticleSystem part;
	private bool fireFlag;
	// Use this for initialization
	void Start () {
		trans = transform;
		part = particleSystem;
	}

	internal void Fire (Vector3 p, Vector3 direction) {
		// Atan2(x, z) turns the horizontal direction into an angle in degrees, so (1, 0, 0) gives
		// 90.
		StartCoroutine(FireCO(p, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg));
	}

	IEnumerator FireCO (Vector3 p, float rotY) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		trans.position = p;
		part.startRotation = rotY;
		part.Emit(1);
	}

	internal void Stop () {
		part.Stop();
	}
}
