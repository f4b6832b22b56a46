using UnityEngine;

/// <summary>
/// The magnifier the zoom tool drags out of the tool bar. It rests on its button, follows the finger
/// on the GUI plane while the tool holds it, and counts as out once it is farther than OutDistance
/// pixels from its rest place, so letting it go over the map zooms there.
/// </summary>
public class MagnifyingGlass : MonoBehaviour {
	/// <summary>Where the magnifier rests: its button on the tool bar.</summary>
	public Transform Home;
	public float OutDistance = 60f;

	private Transform trans;
	private Renderer[] renderers;
	private bool started;

	private void Start() {
		if (started)
			return;
		started = true;
		trans = transform;
		renderers = GetComponentsInChildren<Renderer>();
		PutBack();
		Show(false);
	}

	public bool MagnifierOut {
		get {
			Vector2 home = GuiController.Instance.GuiCamera.WorldToScreenPoint(Home.position);
			return Vector2.Distance(ScreenCoordCenterMagnifier(), home) > OutDistance;
		}
	}

	public void Enable() {
		Start();
		Show(true);
	}

	/// <summary>Hides the magnifier and puts it back on its button.</summary>
	public void Disable() {
		Start();
		Show(false);
		PutBack();
	}

	public void MoveTo(Vector3 worldPos, Vector2 screenPos) {
		Start();
		// The GUI camera gives the point on its own plane; the magnifier keeps its depth.
		worldPos.z = Home.position.z;
		trans.position = worldPos;
	}

	public Vector2 ScreenCoordCenterMagnifier() {
		return GuiController.Instance.GuiCamera.WorldToScreenPoint(transform.position);
	}

	private void PutBack() {
		trans.position = Home.position;
	}

	private void Show(bool show) {
		foreach (Renderer r in renderers) {
			r.enabled = show;
		}
	}
}
