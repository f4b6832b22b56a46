/*
 * Turns a collider into a touch button driven by SimplyTouch, which calls OnTouch with each
 * frame's submitted touches in descending Priority order. When no touch is held, ProcessTouches
 * claims the first eligible touch whose screen ray hits the collider within 100 units, marks it
 * Used and raises Press. After that the same STTouch object is followed by reference, so its later
 * state is read from it rather than from the delivered list, and its release raises either Release
 * or Cancel.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class STColliderButton : MonoBehaviour {
	/// <summary>
	/// Release and Cancel are raised without a touch, so handlers of those two events receive the
	/// default null.
	/// </summary>
	public delegate void STColliderButtonDelegate(STColliderButton button, STTouch touch = null);
	public event STColliderButtonDelegate OnSTColliderButtonRelease;
	public event STColliderButtonDelegate OnSTColliderButtonCancel;
	public event STColliderButtonDelegate OnSTColliderButtonPress;
	public event STColliderButtonDelegate OnSTColliderButtonMouseout;
	public event STColliderButtonDelegate OnSTColliderButtonMousein;
	public event STColliderButtonDelegate OnSTColliderButtonMouseMove;

	public bool IsDown 
	{
		get
		{
			return touch != null;
		}
	}

	private Collider coll;
	
	public bool AllowRollover = false;
	public bool AllowRollout  = false;
	public bool AllowMouseout = false;

	[HideInInspector]
	public Camera MainCamera;
	public int Priority = 0;
	public int HolderLayer = 0;
	[HideInInspector]
	public bool Rollover = false;	
	private STTouch touch;
	private bool isInside;
	[HideInInspector]
	public bool enabled = false;

	// Use this for initialization
	void Start () {
		if (MainCamera == null)
		{
			MainCamera = SimplyTouch.Instance.MainCamera;
		}

		// Cache collider
		coll = collider;
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, Priority);
	}
	
	void OnDestroy()
	{
		if (SimplyTouch.Instance == null)
			return;

		SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
	}

	private void OnPriorityTouch(List<STTouch> touches)
	{
		if (!enabled)
			return;

		ProcessTouches(touches);
	}

	private void OnTouch(List<STTouch> touches)
	{
		if (!enabled)
			return;
		
		ProcessTouches(touches);
	}

	public void Enable()
	{
		enabled = true;
	}

	public void Disable()
	{
		if (touch != null)
			touch.Used = false;

		touch = null;

		enabled = false;
	}

	public void ReleaseTouch()
	{
		if (touch != null)
			touch.Used = false;


		// Mouseout is raised before the field is cleared, so handlers still receive the touch
		// being let go.
		if (OnSTColliderButtonMouseout != null)
		{
			OnSTColliderButtonMouseout(this, touch);
		}

		touch = null;
	}

	/// <summary>
	/// Runs the normal claim logic on one given touch; if a touch is already held, the given one is
	/// ignored.
	/// </summary>
	public void CaptureTouch(STTouch touch)
	{
		List<STTouch> touches = new List<STTouch>();
		touches.Add(touch);
		ProcessTouches(touches);
	}

	private void ProcessTouches(List<STTouch> touches)
	{
		if (touch != null)
		{
			if (touch.State == STTouchState.Release)
			{
				// Determine if release occurred within collider area
				Ray ray = MainCamera.ScreenPointToRay(touch.Position);
				RaycastHit hit;
				
				if (coll.Raycast (ray, out hit, 100f) || AllowRollout)
				{					
					if (OnSTColliderButtonRelease != null)
					{
						OnSTColliderButtonRelease(this);
					}
				}
				else
				{
					if (OnSTColliderButtonCancel != null)
					{
						OnSTColliderButtonCancel(this);
					}
				}

				touch = null;
			}
			else if (touch.State == STTouchState.Hold && AllowMouseout)
			{
				// Determine if the finger moved out of the collider area
				Ray ray = MainCamera.ScreenPointToRay(touch.Position);
				RaycastHit hit;

				if (!coll.Raycast (ray, out hit, 100f))
				{
					if (isInside)
					{
						if (OnSTColliderButtonMouseout != null)
						{
                            OnSTColliderButtonMouseout(this, touch);
						}
					}
					isInside = false;	
				}
				else
				{
					// If the touch was outside and no Mousein handler exists, the re-entry is
					// reported as MouseMove instead.
					if (!isInside && OnSTColliderButtonMousein != null)
					{
						OnSTColliderButtonMousein(this, touch);
					}
					else if (OnSTColliderButtonMouseMove != null)
					{
						OnSTColliderButtonMouseMove(this, touch);
					}

					isInside = true;
				}
			}
		}
		else
		{
			foreach (STTouch newTouch in touches)
			{
				// With AllowRollover any unreleased touch qualifies, even one another button
				// marked Used; without it only an unused Press qualifies.
				if (AllowRollover ? (newTouch.State != STTouchState.Release) : (newTouch.State == STTouchState.Press && !newTouch.Used))
				{
					Rollover = (newTouch.State != STTouchState.Press);
					// Determine if a touch is occurring in our collider area				
					Ray ray = MainCamera.ScreenPointToRay(newTouch.Position);
					RaycastHit hit;					
					
					// Determine if the collider got hit
					if (coll.Raycast (ray, out hit, 100f))
					{
						touch = newTouch;

						touch.Used = true;

						// Records this object's layer so another button on the same layer can pick
						// up the touch as a Hold.
						touch.HolderLayer = gameObject.layer;

						isInside = true;

						if (OnSTColliderButtonPress != null)
						{
							OnSTColliderButtonPress(this, touch);						
						}

						// Exit the loop, we have a touch
						return;
					}
				}
				else if (newTouch.State == STTouchState.Hold && gameObject.layer == newTouch.HolderLayer)
				{
					Ray ray = MainCamera.ScreenPointToRay(newTouch.Position);
					RaycastHit hit;					
					
					// Determine if the collider got hit
					if (coll.Raycast (ray, out hit, 100f))
					{
						touch = newTouch;
						touch.Used = true;
						isInside = true;
						
						if (OnSTColliderButtonPress != null)
						{
							OnSTColliderButtonPress(this, touch);						
						}
						
						// Exit the loop, we have a touch
						return;
					}
				}
			}
		}
	}
}
