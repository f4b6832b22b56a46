using UnityEngine;

/// <summary>
/// The background sound: one loop over the island in the overview, another close to the ground in
/// the zoom view. The loop is refreshed every frame at the main camera, so SimplyAudio keeps it
/// playing; switching the view lets the old loop fall off while the new one fades in.
/// </summary>
public class Ambience : SingleBehaviour<Ambience> {
	public SALoop OverViewLoop;
	public SALoop ZoomViewLoop;

	private bool overView = true;
	private SASource source;

	public void ViewChanged(bool overView) {
		this.overView = overView;
	}

	private void Update() {
		Vector3 pos = CameraController.Instance.MainCamera.transform.position;
		source = SimplyAudio.Instance.PlayLoop(overView ? OverViewLoop : ZoomViewLoop, pos, source);
	}
}
