/*
 * Places a surface effect on the water at a point's x and z. MarkAtPos snaps it to water level and
 * flags it, and LateUpdate plays the system with emission on for one frame, then turns emission
 * off.
 */
using UnityEngine;

public class WaterSurcfaceEffect : SingleBehaviour<WaterSurcfaceEffect> {
	private Transform trans;
	private ParticleSystem part;
	private bool turnOnFalg;
	private bool turnOffFalg;
	// Use this for initialization
	void Start () {
		trans = transform;
		part = GetComponent<ParticleSystem>();
	}

	void LateUpdate () {
		if (turnOnFalg) {
			part.enableEmission = true;
			part.Play();
			turnOnFalg = false;
			turnOffFalg = true;
		}else if (turnOffFalg) {
			part.enableEmission = false;
			turnOffFalg = false;
		}
	}

	public void MarkAtPos(Vector3 worldPos) {
		// Only y is replaced, so the point's x and z are kept.
		worldPos.y = NatureController.Instance.WaterLevel;
		trans.position = worldPos;
		turnOnFalg = true;
	}
}
