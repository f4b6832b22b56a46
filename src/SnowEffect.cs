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
	/// The move comes before the one-frame wait, so the EmitAmount particles spawn at p.
	/// </summary>
	IEnumerator FireCO (Vector3 p) {
		trans.position = p;
		yield return new WaitForEndOfFrame();
		part.Emit(EmitAmount);
	}
}
