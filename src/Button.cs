/*
 * Turns the touch events of the required STColliderButton into a polled state, and wobbles an
 * optional SelectedTarget while the button is selected. Start subscribes handlers that set
 * short-lived states. LateUpdate then collapses each of these into PRESSED or NORMAL, so scripts
 * that poll OnPress, OnPressRelease and the rest during Update see an edge state until the next
 * LateUpdate. Update also raises OnDoBack when Escape is released, unless ParentalLock is visible.
 */
using UnityEngine;

[RequireComponent(typeof(STColliderButton))]
public class Button : MonoBehaviour {
	
	public delegate void BackCheck();
	
	public event BackCheck OnDoBack;
	
	public STColliderButton TouchButton;
	
	public ButtonView view;
	
	[HideInInspector]
	public Transform trans;
	
	[HideInInspector]
	public bool Selected;
	
	public STTouch touch;
	
	private enum ButtonState {
		PRESSED,
		NORMAL,
		RELEASED,
		DOWN,
		MOUSEOUT,
		MOUSEENTER,
		MOUSEMOVE
	}

	[HideInInspector]
	public bool ToolBarActive;	
	private ButtonState state = ButtonState.NORMAL;
	private Quaternion originalRotation;
	private float rotationTime;
	private Vector3 originalPosition;
	protected bool animateSelectedTarget = true;
	public Transform SelectedTarget;
	private Vector3 pressedPosition;
	
	private bool releaseTouch;
	
	public void Awake() {
		this.trans = this.transform;
		if (SelectedTarget != null) {
			originalRotation = SelectedTarget.rotation;
			originalPosition = SelectedTarget.localPosition;
			pressedPosition = originalPosition;
			// The raised position only scales y by 10 percent. A local y of 2 becomes 2.2, while a
			// y of 0 gives no movement at all.
			pressedPosition.y *= 1.1f;
		}
	}
	
	public void Start() {
		TouchButton.MainCamera = GuiController.Instance.GuiCamera;
		TouchButton.OnSTColliderButtonRelease += OnPressReleaseDelegate;
		TouchButton.OnSTColliderButtonCancel  += OnCancelDelegate;
		TouchButton.OnSTColliderButtonPress   += OnPressDelegate;
		TouchButton.OnSTColliderButtonMouseout    += OnMouseoutDelegate;
		TouchButton.OnSTColliderButtonMouseMove   += OnMouseMoveDelegate;	
		TouchButton.OnSTColliderButtonMousein     += OnMouseinDelegate;			
	}
	
	public virtual void Enable() {
		TouchButton.Enable();
	}
	
	public void ReleaseTouch() {
		releaseTouch = true;
		TouchButton.ReleaseTouch();
	}
	
	public void CaptureTouch(STTouch touch) {
		TouchButton.CaptureTouch(touch);
	}
	
	public virtual void Disable() {
		TouchButton.Disable();
	}
	
	public void Update() {
		bool checkBack = true;
		
		checkBack = ! ParentalLock.visible;
		
		if (checkBack && TouchButton.enabled && OnDoBack != null && Input.GetKeyUp(KeyCode.Escape)) {
		
			Debug.Log(string.Format("Button.Update() -> {0} && {1} && {2} && {3}", checkBack, TouchButton.enabled, OnDoBack, Input.GetKeyUp(KeyCode.Escape)));
			OnDoBack();
		}

		if (!animateSelectedTarget)
			return;

		if (SelectedTarget != null) {
			
			// rotationTime is a phase in radians. When the button is not spinning, the phase is
			// pulled to a multiple of pi, where the sine below is zero. At 2.0, half is 1 and the
			// integer division (1 + 1) / 2 gives a target of pi. At 1.0, half is 0 and the target
			// is 0.
			int half = (int) (rotationTime / (Mathf.PI / 2.0f));
			float target = (half + 1) / 2 * Mathf.PI;
			bool spinning = Selected && TouchButton.enabled && view.FinishedAnimating;
			// While spinning, the goal is always deltaTime ahead, so the phase advances by
			// deltaTime each frame. Otherwise it moves toward target at up to 15 per second. The
			// modulo keeps the phase within one full turn.
			rotationTime = Mathf.MoveTowardsAngle(rotationTime, spinning ? rotationTime + Time.deltaTime * 1f : target, Time.deltaTime * 15.0f);
			rotationTime %= Mathf.PI * 2;
			
			// The phase becomes a yaw wobble of at most 10 degrees either way around the rotation
			// captured in Awake.
			SelectedTarget.rotation = originalRotation * Quaternion.Euler(0, Mathf.Sin(rotationTime) * 10.0f, 0);
			
			Vector3 targetPosition = Selected ? pressedPosition : originalPosition;
			SelectedTarget.localPosition = Vector3.MoveTowards(SelectedTarget.localPosition, targetPosition, Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Runs after every Update and turns each one-frame state into its held state. DOWN, MOUSEENTER
	/// and MOUSEMOVE become PRESSED, and RELEASED becomes NORMAL.
	/// </summary>
	private void LateUpdate() {
		if (this.state == ButtonState.RELEASED)
			this.state = ButtonState.NORMAL;
		else if (this.state == ButtonState.DOWN)
			this.state = ButtonState.PRESSED;
		else if (this.state == ButtonState.MOUSEOUT) {
			// After ReleaseTouch, MOUSEOUT goes to RELEASED, and then to NORMAL one LateUpdate
			// later. Without it, the state stays PRESSED while the finger is outside.
			if (releaseTouch) {
				this.state = ButtonState.RELEASED;
				releaseTouch = false;
			} else {
				this.state = ButtonState.PRESSED;
			}
		}
		else if (this.state == ButtonState.MOUSEENTER)
			this.state = ButtonState.PRESSED;
		else if (this.state == ButtonState.MOUSEMOVE)
			this.state = ButtonState.PRESSED;
	}
	
	protected void OnPressDelegate(STColliderButton button, STTouch touch) {
		this.state = ButtonState.DOWN;
		this.touch = touch;
	}
	
	protected void OnPressReleaseDelegate(STColliderButton button, STTouch touch) {
		this.state = ButtonState.RELEASED;
		this.touch = null;
	}
	
	/// <summary>
	/// A cancel goes straight to NORMAL with no RELEASED frame and keeps the stored touch.
	/// </summary>
	protected void OnCancelDelegate(STColliderButton button, STTouch touch) {
		this.state = ButtonState.NORMAL;
	}
	
	protected void OnMouseoutDelegate(STColliderButton button, STTouch touch) {
		this.state = ButtonState.MOUSEOUT;
		this.touch = touch;
	}
	
	protected void OnMouseinDelegate(STColliderButton button, STTouch touch) {
		this.state = ButtonState.MOUSEENTER;
		this.touch = touch;
	}	
	
	protected void OnMouseMoveDelegate(STColliderButton button, STTouch touch) {
		this.touch = touch;
	}
	
	public bool OnPressOut {
		get {
			return this.state == ButtonState.MOUSEOUT;
		}
	}
	
	public bool OnPressIn {
		get {
			return this.state == ButtonState.MOUSEENTER;
		}
	}
	
	public bool OnPress {
		get {
			return this.state == ButtonState.DOWN;
		}
	}
	
	public bool OnPressRelease {
		get {
			return this.state == ButtonState.RELEASED;
		}
	}
	
	public bool OnPresseMove {
		get {
			return this.state == ButtonState.MOUSEMOVE;
		}
	}
	
	/// <summary>
	/// True from the LateUpdate after a press until a release or cancel arrives.
	/// </summary>
	public bool Pressed {
		get {
			return this.state == ButtonState.PRESSED;
		}
	}

}
