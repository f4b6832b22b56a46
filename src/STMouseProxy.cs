/*
 * Emulates touches with the mouse, using three reused STTouch objects that follow the left button,
 * the right button, and the left button held with LeftAlt. processTouch advances each one's state,
 * clamps its position to the screen, and submits it only when the state or position changed. The
 * return value tells SimplyTouch whether to call its delegates.
 */
using UnityEngine;
	
public class STMouseProxy : SimplyTouch.TouchProxy {
	private SimplyTouch st;
	private STTouch mouseTouch1;
	private STTouch mouseTouch2;
	private STTouch mouseTouch3;

	public STMouseProxy() {
		st = SimplyTouch.Instance;
		mouseTouch1 = new STTouch ();
		mouseTouch2 = new STTouch ();
		mouseTouch3 = new STTouch ();
	}

	/// <summary>
	/// Only the states change and nothing is submitted, so a button still down becomes a new Press
	/// on the next Update.
	/// </summary>
	public void ReleaseAllTouches()
	{
		mouseTouch1.State = STTouchState.Release;
		mouseTouch2.State = STTouchState.Release;
		mouseTouch3.State = STTouchState.Release;
	}

	public bool Update() {
		bool touched = false;

		// Separate ifs rather than || ensure all three touches are stepped every frame.
		if (processTouch (ref mouseTouch1, Input.GetMouseButton (0)))
			touched = true;
		if (processTouch (ref mouseTouch2, Input.GetMouseButton (1)))
			touched = true;
		// Three fingered touch!
		if (processTouch (ref mouseTouch3, Input.GetMouseButton (0) && Input.GetKey(KeyCode.LeftAlt)))
			touched = true;

		return touched;
	}

	private bool processTouch(ref STTouch mouseTouch, bool isDown)
	{
		STTouchState oldState = mouseTouch.State;
		Vector2 oldPos = mouseTouch.Position;

		// State switch
		switch (mouseTouch.State) 
		{
		case STTouchState.Press:
			mouseTouch.State = (isDown) ? STTouchState.Hold : STTouchState.Release;
			break;
		case STTouchState.Hold:
			mouseTouch.State = (isDown) ? STTouchState.Hold : STTouchState.Release;
			break;
		case STTouchState.Release:
			mouseTouch.State = (isDown) ? STTouchState.Press : STTouchState.Release;
			if (mouseTouch.State == STTouchState.Press) {
				// Used is cleared only on a new Press, so a consumer's claim lasts for the whole
				// press.
				mouseTouch.Used = false;
			}
			break;
		}

		// Position update
		if (isDown) {
			if (mouseTouch.State == STTouchState.Press) {
				mouseTouch.StartPosition.x = Mathf.Clamp (Input.mousePosition.x, 0f, Screen.width);
				mouseTouch.StartPosition.y = Mathf.Clamp (Input.mousePosition.y, 0f, Screen.height);
			}
			mouseTouch.Position.x = Mathf.Clamp (Input.mousePosition.x, 0f, Screen.width);
			mouseTouch.Position.y = Mathf.Clamp (Input.mousePosition.y, 0f, Screen.height);
			mouseTouch.FramesDown++;
		} else {
			mouseTouch.FramesDown = 0;
		}

		// Submission to SimplyTouch if driven by mouse move or data change
		if (oldState != mouseTouch.State || oldPos != mouseTouch.Position) {
			st.SubmitTouch(mouseTouch);
			return true;
		}		

		return false;
	}

}
