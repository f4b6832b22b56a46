/*
 * Back button that, on release, either closes an open photo preview or returns the camera to the
 * overview with ambience and sound updates. Show and Hide toggle its visibility, input and
 * OnBack's subscription to OnDoBack.
 */
using UnityEngine;

public class BackButton : Button {

	public GuiElement guiElem;
	public void Start (){
		TouchButton.MainCamera		= GuiController.Instance.GuiCamera;
		TouchButton.OnSTColliderButtonRelease	+= OnReleaseDelegate;
		TouchButton.OnSTColliderButtonCancel	+= OnCancelDelegate;
		TouchButton.OnSTColliderButtonPress	+= OnPressDelegate;
		TouchButton.OnSTColliderButtonMouseout += OnMouseoutDelegate;
	}

	public void Show () {
		// Show adds and Hide removes the handler, so calling Show twice without Hide subscribes
		// OnBack twice.
		OnDoBack += OnBack;
		guiElem.Show();
		Enable();
	}

	public void Hide () {
		OnDoBack -= OnBack;
		guiElem.Hide();
		Disable();
	}

	protected void OnReleaseDelegate(STColliderButton button, STTouch touch)
	{
		OnPressReleaseDelegate(button, touch);
		OnBack();
	}

	void OnBack () {
		// A showing preview takes the whole back action, so a second press is needed to leave the
		// zoomed view.
		if (GuiController.Instance.PreviewPhotoIsShowing) {
			GuiController.Instance.HidePhotoPreview();
			return;
		}
		CameraController.Instance.SwtichToOverView();
		Ambience.Instance.ViewChanged(true);
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.ZoomBack);
	}
}
