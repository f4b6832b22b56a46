/*
 * Plays a set of particle systems at a point. Fire moves the effect and its children there, waits
 * two frame ends and sets a flag, which the next Update turns into Play on every system.
 */
using UnityEngine;
using System.Collections;

public class PickWaterFoodEffect : SingleBehaviour<PickWaterFoodEffect> {
	private Transform trans;
	private ParticleSystem[] parts;
	private bool fireFlag;
	private ParticleSystem myPart;
	private bool playFlag;
	// Use this for initialization
	void Start () {
		trans = transform;
		// GetComponentsInChildren also searches this object, so its own system is part of this
		// array as well.
		parts = GetComponentsInChildren<ParticleSystem>();
		myPart = particleSystem;
	}

	internal void Fire (Vector3 p) {
		StartCoroutine(FireCO(p));
	}
	
	void Update () {
		// The flag is cleared before playing, so Fires whose waits end in the same frame give a
		// single Play.
		if (playFlag) {
			playFlag = false;
			foreach (var part in parts) {
				part.Play();
			}
			myPart.Play();
		}
	}

	IEnumerator FireCO (Vector3 p) {
		trans.position = p;
		foreach (var part in parts) {
			part.transform.position = p;
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		playFlag = true;
	}
}
