using UnityEngine;

/// <summary>
/// The overview camera: it looks at the middle of the island from Dist away (and Dist * Angle up),
/// from the side CameraRotation gives. Coming back from the zoom view it flies from the zoom camera
/// back to that place in ZoomDuration seconds; meanwhile the tiles fade the trees between it and the
/// ground the zoom camera looked at (Zooming, CullRay), and for two seconds after it they let them fade
/// back (ZoomTimer > -2).
/// </summary>
public class OverViewCameraController : SingleBehaviour<OverViewCameraController>, IMainCameraController
{
	public float Dist = 80;
	public float Angle = 1.2f;
	public float ZoomDuration = 0.8f;

	/// <summary>True while the camera flies back from the zoom view.</summary>
	[HideInInspector]
	public bool Zooming;

	/// <summary>Seconds left of the flight; it counts on below zero and stops at -2.</summary>
	[HideInInspector]
	public float ZoomTimer = -2;

	Transform trans;
	Camera cam;
	CullableCamera cc;
	NatureController nc;
	CameraRotation camRot;
	float fov;
	bool started;

	Vector3 fromPos;
	Quaternion fromRot;
	float fromFov;
	Vector3 focus;

	void Start()
	{
		if (started)
			return;

		trans = transform;
		cam = camera;
		cc = GetComponent<CullableCamera>();
		nc = NatureController.Instance;
		camRot = CameraRotation.Instance;
		fov = cam.fieldOfView;
		started = true;

		PlaceOverMap();
	}

	public Camera GetCamera() { return camera; }

	public CullableCamera GetCullableCamera() { return GetComponent<CullableCamera>(); }

	public Transform GetTrans() { return transform; }

	public void EnableCamera()
	{
		gameObject.SetActive(true);
	}

	public void DisableCamera()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts the flight back over the map from the given camera's place, rotation and field of view.
	/// </summary>
	public void ZoomOutFrom(Camera from)
	{
		Start();

		fromPos = from.transform.position;
		fromRot = from.transform.rotation;
		fromFov = from.fieldOfView;
		focus = NatureLib.GetPointByRay(new Ray(fromPos, from.transform.forward), 0.001f, 10);

		ZoomTimer = ZoomDuration;
		Zooming = true;
		Fly(0);
	}

	void Update()
	{
		if (ZoomTimer > -2)
		{
			ZoomTimer = Mathf.Max(ZoomTimer - Time.deltaTime, -2);
		}

		if (Zooming)
		{
			Zooming = ZoomTimer > 0;
			Fly(1 - Mathf.Max(ZoomTimer, 0) / ZoomDuration);
		}
		else
		{
			PlaceOverMap();
		}
	}

	void Fly(float t)
	{
		t = Mathf.SmoothStep(0, 1, t);
		Vector3 pos;
		Quaternion rot;
		Home(out pos, out rot);

		trans.position = Vector3.Lerp(fromPos, pos, t);
		trans.rotation = Quaternion.Slerp(fromRot, rot, t);
		cam.fieldOfView = Mathf.Lerp(fromFov, fov, t);

		Vector3 sight = focus - trans.position;
		cc.CullRayLength = sight.magnitude;
		cc.CullRay = new Ray(trans.position, sight);
	}

	void PlaceOverMap()
	{
		Vector3 pos;
		Quaternion rot;
		Home(out pos, out rot);
		trans.position = pos;
		trans.rotation = rot;
		cam.fieldOfView = fov;
	}

	void Home(out Vector3 pos, out Quaternion rot)
	{
		Vector3 aim = new Vector3(nc.Size * 0.5f, 0, nc.Size * 0.5f);
		pos = aim + new Vector3(Mathf.Sin(camRot.Rotation) * Dist, Dist * Angle, Mathf.Cos(camRot.Rotation) * Dist);
		rot = Quaternion.LookRotation(aim - pos);
	}
}
