using UnityEngine;

/// <summary>
/// Takes the photos of the zoom view. Its camera (disabled: it renders only when asked) stands where
/// the zoom camera is and looks at the target, or along the zoom camera when there is none, and renders
/// one frame of the screen's size, which is read into Photo.
/// </summary>
public class ScreenShotCameraController : SingleBehaviour<ScreenShotCameraController>
{
	/// <summary>The last photo taken; null before the first.</summary>
	[HideInInspector]
	public Texture2D Photo;

	public void TakeScreenShot(Transform target)
	{
		Camera cam = camera;
		Camera zoomCam = CameraController.Instance.zoomviewCamera.GetCamera();
		Transform trans = transform;

		trans.position = zoomCam.transform.position;
		if (target != null)
		{
			trans.LookAt(target.position);
		}
		else
		{
			trans.rotation = zoomCam.transform.rotation;
		}
		cam.fieldOfView = zoomCam.fieldOfView;

		int width = Screen.width;
		int height = Screen.height;
		RenderTexture shot = new RenderTexture(width, height, 24);
		cam.targetTexture = shot;
		cam.Render();
		cam.targetTexture = null;

		RenderTexture.active = shot;
		Photo = new Texture2D(width, height);
		Photo.name = "Photo";
		Photo.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		Photo.Apply();
		RenderTexture.active = null;
		shot.Release();
	}
}
