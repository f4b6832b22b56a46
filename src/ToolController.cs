/*
 * Routes touch input to the one selected NatureTool and converts screen positions to map positions
 * for tools. onTouch is registered in Start; it captures a pressed touch that the tool accepts and
 * drops the touch on release. Update then drives the tool through Begin on the first frame,
 * Continue while the touch is held, and End once it is gone. BeginDrag and ReleaseTouch let a
 * touch be handed in or out from elsewhere.
 */
using UnityEngine;

public class ToolController : SingleBehaviour<ToolController>
{
	private CameraController cameraController;

	[HideInInspector]
	public NatureTool currentTool;

	private bool currentToolActive;

	private STTouch touch;

	private NatureController natureController;

	public LayerMask RaycastMask;

	private void Start()
	{
		natureController = NatureController.Instance;
		cameraController = CameraController.Instance;
		SimplyTouch.Instance.AddTouchDelegate(onTouch, 0);
		currentTool = null;
	}

	public void Disable()
	{
		SelectTool(null);
		touch = null;
	}

	/// <summary>
	/// Switching tools unselects the old one. Reselecting the same tool skips Unselected but clears
	/// the active flag, so a held touch gets a fresh Begin on the next Update. End is not called
	/// here.
	/// </summary>
	public void SelectTool(NatureTool tool, bool selectedByUser = true)
	{
		if (currentTool != null && currentTool != tool)
		{
			if (currentToolActive)
			{
				currentToolActive = false;
			}
			currentTool.Unselected();
		}
		currentToolActive = false;
		currentTool = tool;
		if (tool != null)
		{
			tool.Selected(selectedByUser);
		}
	}

	private void Update()
	{
		if (currentTool != null)
		{
			if (touch != null)
			{
				if (!currentToolActive)
				{
					touch.HolderLayer = gameObject.layer;
					currentTool.Begin(touch);
					currentToolActive = true;
				}
				else
				{
					currentTool.Continue(touch);
				}
			}
			else if (currentToolActive)
			{
				currentTool.End();
				currentToolActive = false;
			}
		}
	}

	public void BeginDrag(STTouch touch)
	{
		if (currentTool != null)
		{
			this.touch = touch;
			// Marking the tool active here makes the next Update call Continue, not Begin.
			currentToolActive = true;
			currentTool.BeginDrag(touch);
			touch.HolderLayer = gameObject.layer;
		}
	}

	private void onTouch(System.Collections.Generic.List<STTouch> touches)
	{
		if (!enabled || currentTool == null)
		{
			return;
		}
		if (touch == null)
		{
			// There is no break, so every accepted touch is marked Used, and the last one accepted
			// is the one held.
			foreach (STTouch touch in touches)
			{
				if (!touch.Used && touch.State == STTouchState.Press && currentTool.CaptureTouch(touch))
				{
					this.touch = touch;
					this.touch.Used = true;
				}
			}
		}
		else if (touch != null && touch.State == STTouchState.Release)
		{
			touch = null;
		}
	}

	internal STTouch ReleaseTouch()
	{
		// Resetting Used and setting State to Press lets another handler capture the touch as if
		// it were newly pressed.
		STTouch result = touch;
		if (result != null)
		{
			result.Used = false;
			result.State = STTouchState.Press;
		}
		touch = null;
		return result;
	}

	public Vector3 ScreenToMapPos(Vector2 pos)
	{
		Ray ray = cameraController.MainCamera.ScreenPointToRay(pos);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 1000f, RaycastMask.value))
		{
			return ray.direction * hitInfo.distance + ray.origin;
		}
		// When the raycast finds nothing in RaycastMask within 1000 units, NatureLib computes the
		// point from the ray instead.
		return NatureLib.GetPointByRay(ray, 0.001f, 10);
	}

	internal Vector3 ScreenToMapWaterPos(Vector2 v)
	{
		Ray ray = cameraController.MainCamera.ScreenPointToRay(v);
		float enter;
		// Returns Vector3.zero when the ray is parallel to the water plane or points away from it.
		if (natureController.WaterPlane.Raycast(ray, out enter))
		{
			return natureController.PosSafe(ray.origin + ray.direction * enter, 4f);
		}
		return Vector3.zero;
	}

	public Vector3 ScreenToMapPosSafe(Vector2 pos, float padding = 0f)
	{
		return PosSafe(ScreenToMapPos(pos), padding);
	}

	public Vector3 PosSafe(Vector3 pos, float padding = 0f)
	{
		return natureController.PosSafe(pos, padding);
	}

	public Vector2 PosSafe2D(Vector2 pos, float padding = 0f)
	{
		return natureController.PosSafe2D(pos, padding);
	}

	public float DepthOnMap(Vector2 pos)
	{
		return NatureLib.GetDepth(pos);
	}

	public void AddTreeToSegment(int segmentId, TreeObjectInstance obj)
	{
		natureController.AddTreeToSegment(segmentId, obj);
	}

	internal void OnLeftOverRelease(STTouch touch)
	{
		if (currentTool != null)
		{
			currentTool.OnLeftOverRelease(touch);
		}
	}
}
