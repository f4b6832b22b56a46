using UnityEngine;
using System.Collections;

public class SnowEffect : SingleBehaviour<SnowEffect> {
	private Transform trans;
	private ParticleSystem part;
	public float OffsetY;
	public int EmitAmount = 4;

	// Use this for initialization
	void Start () {
		trans = transform;
		part = particleSystem;
	}

	internal void Fire (Vector3 p) {
		StartCoroutine(FireCO(p));
	}

	/// <summary>
	/// The move comes after the one-frame wait, right before the EmitAmount particles spawn, so
	/// they spawn at p even if another fire came in the same frame.
	/// </summary>
	IEnumerator FireCO (Vector3 p) {
		yield return new WaitForEndOfFrame();
		trans.position = p;
		part.Emit(EmitAmount);
	}
}
