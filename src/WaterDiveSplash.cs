/*
 * Moves a splash to a point at once and, two frame ends later, plays the system on this object and
 * on each of its children.
 */
using UnityEngine;
using System.Collections;

public class WaterDiveSplash : SingleBehaviour<WaterDiveSplash> {
	private Transform trans;
	private ParticleSystem[] parts;
	private bool fireFlag;
	private ParticleSystem myPart;
	// Use this for initialization
	void Start () {
		trans = transform;
		parts = GetComponentsInChildren<ParticleSystem>();
		myPart = particleSystem;
	}

	internal void Fire (Vector3 p, float radius) {
		StartCoroutine(FireCO(p, radius));
	}

	IEnumerator FireCO (Vector3 p, float radius) {
		trans.position = p;
		// Draws a one-unit magenta ray up from the point in the editor for 10 seconds.
		Debug.DrawRay(p, Vector3.up, Color.magenta, 10);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		foreach (var part in parts) {
			part.Play();
		}
		myPart.Play();
	}
}
