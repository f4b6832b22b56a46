/*
 * Emits one particle at a point two frame ends after Fire, but only in the zoom view and when the
 * point passes a distance and in-front check against the zoom camera.
 */
using UnityEngine;
using System.Collections;

public class SleepEffect : SingleBehaviour<SleepEffect> {
	private Transform trans;
	private ParticleSystem part;
	private bool fireFlag;
	private Transform zoomCam;
	public float MaxDistanceEffect = 10;
	private NatureController natureController;

	// Use this for initialization
	void Start () {
		trans = transform;
		part = particleSystem;
		zoomCam = CameraController.Instance.zoomviewCamera.camera.transform;
		natureController = NatureController.Instance;
	}

	internal void Fire (Vector3 p) {
		if (natureController.ViewMode == NatureViewMode.ZoomView && SimpleCull(p)) {
			trans.position = p;
			
			StartCoroutine(FireCO(p));
		}
	}
	bool SimpleCull (Vector3 p) {
		// A positive local z means the point lies in front of the zoom camera; with
		// MaxDistanceEffect 10, a point 12 units ahead is skipped.
		return Vec3.Distance(zoomCam.position, p) < MaxDistanceEffect && zoomCam.InverseTransformPoint(p).z > 0;
	}
	IEnumerator FireCO (Vector3 p) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		trans.position = p;
		part.Emit(1);
	}
}
