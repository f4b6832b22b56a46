/*
 * Shows a magnifier that follows the held touch. When the touch ends after more than 0.25 seconds
 * with the magnifier out, it switches the camera to a zoom view at the map point under the
 * magnifier's center.
 */
using UnityEngine;

public class ZoomTool : NatureTool
{
	private MagnifyingGlass mag;

	private Camera guiCam;

	private float touchTime;

	private void Start()
	{
		mag = GuiController.Instance.magnifyingGlass;
		guiCam = GuiController.Instance.GuiCamera;
		base.Start();
	}

	private void Update()
	{
	}

	public override void Selected(bool selectedByUser)
	{
		if (selectedByUser)
		{
			SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectMagnifier);
			mag.Enable();
		}
	}

	public override void Unselected()
	{
		mag.Disable();
	}

	public override void Begin(STTouch touch)
	{
		GrabMagnifier(touch);
	}

	public override void BeginDrag(STTouch touch)
	{
		GrabMagnifier(touch);
	}

	private void GrabMagnifier(STTouch touch)
	{
		mag.Enable();
		UpdateMag(touch);
		touchTime = Time.time;
	}

	public override void Continue(STTouch touch)
	{
		UpdateMag(touch);
	}

	public override void End()
	{
		Vector3 mapPos = toolController.ScreenToMapPosSafe(mag.ScreenCoordCenterMagnifier(), 0f);
		// A touch of 0.25 seconds or less returns here, leaving the magnifier enabled and no sound
		// played.
		if (!(Time.time - touchTime > 0.25f))
		{
			return;
		}
		if (mag.MagnifierOut)
		{
			CameraController.Instance.SwitchToZoomView(mapPos);
			SimplyAudio.Instance.PlayEffect(AudioHub.Instance.ZoomIn);
			Ambience.Instance.ViewChanged(false);
		}
		mag.Disable();
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.PutBackMagnifier);
	}

	private void UpdateMag(STTouch touch)
	{
		// The magnifier receives both the GUI camera's world point and the raw screen position of
		// the touch.
		mag.MoveTo(guiCam.ScreenToWorldPoint(touch.Position), touch.Position);
	}
}
