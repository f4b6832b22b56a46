using UnityEngine;

/// <summary>
/// A piece of the on-screen GUI (a bar or a single button) that slides in and out: Show and Hide
/// play the intro and outro of every ButtonView under it and tell its Buttons whether their bar is
/// up. Enabling the touch of the buttons is left to their owners.
/// </summary>
public class GuiElement : MonoBehaviour {
	public float ShowDuration = 0.5f;
	public float HideDuration = 0.3f;

	[HideInInspector]
	public bool Showing;

	public virtual void Show() {
		Showing = true;
		foreach (ButtonView view in GetComponentsInChildren<ButtonView>()) {
			view.Show(ShowDuration);
		}
		foreach (Button button in GetComponentsInChildren<Button>()) {
			button.ToolBarActive = true;
		}
	}

	public virtual void Hide() {
		Showing = false;
		foreach (ButtonView view in GetComponentsInChildren<ButtonView>()) {
			view.Hide(HideDuration);
		}
		foreach (Button button in GetComponentsInChildren<Button>()) {
			button.ToolBarActive = false;
		}
	}
}
