/*
 * Marks a spot on the water. MarkAtPos puts the marker at that point's x and z at water level and
 * sets a flag, and LateUpdate turns emission of every child system on for one frame and off the
 * next.
 */
using UnityEngine;

public class WaterMarker : SingleBehaviour<WaterMarker> {
	private Vector3 normal;
	private bool turnOffFalg;
	private bool turnOnFalg;
	private Transform trans;
	private ParticleSystem[] parts;
	// Use this for initialization
	void Start () {
		trans = transform;
		parts = GetComponentsInChildren<ParticleSystem>();
	}
	
	void LateUpdate () {
		if (turnOnFalg) {
			foreach (var part in parts) {
				part.enableEmission = true;
			}
			turnOnFalg = false;
			// Arming the off flag here means emission stays on only from this LateUpdate to the
			// next, so each mark gives a short burst.
			turnOffFalg = true;
		}else if (turnOffFalg) {
			foreach (var part in parts) {
				part.enableEmission = false;
			}
			turnOffFalg = false;
		}
	}

	public void MarkAtPos(Vector3 worldPos) {
		worldPos.y = NatureController.Instance.WaterLevel;
		trans.position = worldPos;
		turnOnFalg = true;
	}
}
