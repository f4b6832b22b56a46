using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the scene's cameras: the overview over the whole island, the zoom view close to the ground
/// and the GUI camera. One of the first two is the main camera; switching the view goes through
/// NatureController.SetViewMode, which calls SetMainCamera.
/// </summary>
public class CameraController : SingleBehaviour<CameraController>
{
	public OverViewCameraController overviewCamera;
	public ZoomViewCameraController zoomviewCamera;
	public Camera guiCamera;

	/// <summary>Seconds that BlockInput keeps touches away.</summary>
	public float InputBlockTime = 1f;

	/// <summary>Seconds of the zoom camera's way out, as StartZoomOutCutscene runs it.</summary>
	const float ZOOM_OUT_CUTSCENE_TIME = 1f;

	IMainCameraController mainCamera;
	bool zoomPending;
	bool zoomingOut;
	Vector3 zoomTarget;
	float blockTimer;

	public Camera MainCamera
	{
		get { return mainCamera.GetCamera(); }
	}

	public CullableCamera MainCullableCamera
	{
		get { return mainCamera.GetCullableCamera(); }
	}

	void Awake()
	{
		// The island starts in the overview.
		mainCamera = overviewCamera;
	}

	/// <summary>
	/// Enables the camera of the given controller and disables the other one; the sounds are heard
	/// from it.
	/// </summary>
	public void SetMainCamera(IMainCameraController controller)
	{
		IMainCameraController other = controller == (IMainCameraController)overviewCamera ? (IMainCameraController)zoomviewCamera : overviewCamera;
		other.DisableCamera();
		controller.EnableCamera();
		mainCamera = controller;
		SimplyAudio.Instance.SetListener(controller.GetTrans());
	}

	/// <summary>
	/// Switches to the zoom view looking at the target (a map point). The switch is made in
	/// LateUpdate, after this frame's tiles have been drawn from the overview camera: the zoom camera
	/// then updates its culling planes at the start of the next frame, before the tiles cull with it.
	/// The zoom camera then comes in from far out (its zoom-in cutscene).
	/// </summary>
	public void SwitchToZoomView(Vector3 target)
	{
		zoomTarget = target;
		zoomPending = true;
	}

	/// <summary>
	/// Back to the overview: the zoom camera plays its way out (its zoom-out cutscene), then the view
	/// switches and the overview camera flies from where the zoom camera is back over the map. The
	/// switch is made in a coroutine, after the touches of the frame have been handed out.
	/// </summary>
	public void SwtichToOverView()
	{
		zoomPending = false;
		if (!zoomingOut)
		{
			zoomingOut = true;
			StartCoroutine(ZoomOut());
		}
	}

	IEnumerator ZoomOut()
	{
		zoomviewCamera.StartZoomOutCutscene();
		yield return new WaitForSeconds(ZOOM_OUT_CUTSCENE_TIME);
		zoomingOut = false;
		NatureController.Instance.SetViewMode(NatureViewMode.OverView);
		overviewCamera.ZoomOutFrom(zoomviewCamera.GetCamera());
	}

	/// <summary>
	/// Drops the touches and ignores input for InputBlockTime, so a finger still on the screen does not
	/// pull the zoom camera away from what it was just pointed at.
	/// </summary>
	public void BlockInput()
	{
		SimplyTouch.Instance.Deactivate();
		blockTimer = InputBlockTime;
	}

	void Update()
	{
		if (blockTimer > 0)
		{
			blockTimer -= Time.deltaTime;
			if (blockTimer <= 0)
			{
				SimplyTouch.Instance.Reactivate();
			}
		}
	}

	void LateUpdate()
	{
		if (zoomPending)
		{
			zoomPending = false;
			zoomviewCamera.ResetAt(zoomTarget);
			NatureController.Instance.SetViewMode(NatureViewMode.ZoomView);
			zoomviewCamera.StartZoomInCutscene();
		}
	}
}
