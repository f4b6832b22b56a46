using UnityEngine;
using System.Collections;

public class SurpriseEffect : SingleBehaviour<SurpriseEffect> {
	private Transform trans;
	private ParticleSystem part;
	
	// Use this for initialization
	void Start () {
		trans = transform;
		part = particleSystem;
	}

	/// <summary>
	/// Position is set at once. The sound and the particle follow two frame ends later at that same
	/// position, even if another fire has moved the effect since.
	/// </summary>
	internal void Fire (Vector3 p) {
		trans.position = p;
		StartCoroutine(FireCO(p));
	}

	IEnumerator FireCO (Vector3 p) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		trans.position = p;
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.AnimalSuprised, p);
		part.Emit(1);
	}
}
