/*
 * Slides and scales the visual of a parent Button between hidden, normal, selected and pressed
 * local positions, following the Button's polled state each frame. It also plays intro and outro
 * slides along GuiController curves when Show or Hide is called. Start derives every position from
 * the starting local position and registers itself as button.view. Show and Hide run Start
 * themselves if it has not run yet. A press dip finishes before the return slide begins.
 */
using UnityEngine;

public class ButtonView : MonoBehaviour {
	
	public float PressedAnimationDuration = 0.5f;
	
	public float SelectedAnimationDuration = 0.5f;
	
	private GuiController guiController;
	
	private float animationDuration = 1f;
	private float animationTime = 0f;
	private float selectedAnimationTime = 0f;
	
	private Vector3 normalPosition;
	private Vector3 hidePosition;

	public float HidePosition = 1f;
	public float ShowPosition = 0f;
	public float PressedDisplacement = -0.1f;
	public float SelectedDisplacement = 0.1f;
	public float PressedScale = 1f;
	
	private Vector3 pressedPosition;
	private Vector3 selectedPosition;
	private Vector3 targetPosition;
	private Vector3 originalPosition;
	private Button button;
	private Transform trans;
	private float pressedLerp;
	private AnimationCurve currentCurve;
	
	public bool IgnoreAnimations;

	public bool FinishedAnimating {
		get {
			return trans.localPosition == targetPosition && ! pressed && ! released;
		}
	}
	
	private float normalScale;
	
	private bool pressed;
	private bool released;
	
	private bool introOutroFlag;
	private float targetRotation;
	
	private void Start() {
		if (this.trans != null)
			return;
		
		trans = this.transform;
		button = trans.parent.GetComponent<Button>();
		// The show and hide offsets scale with the y scale. At local y 0, scale y 2 and
		// HidePosition 1, the hidden y is -2. The pressed and selected displacements are not
		// scaled.
		normalPosition = trans.localPosition + (Vector3.up * (ShowPosition * trans.localScale.y));
		hidePosition = trans.localPosition - (Vector3.up * (HidePosition * trans.localScale.y));
		pressedPosition = normalPosition + Vector3.up * PressedDisplacement;
		selectedPosition = normalPosition + Vector3.up * SelectedDisplacement;
		this.normalScale = this.trans.localScale.x;
		// PressedScale turns from a factor into an absolute scale. The guard at the top of Start
		// keeps this from compounding.
		PressedScale = normalScale * PressedScale;
		this.pressedLerp = 0f;
		button.view = this;
		guiController = GuiController.Instance;
	}

	private void Update() {
		if (IgnoreAnimations)
			return;
		
		// An intro or outro overrides all press handling and clears pressed when it ends.
		if (introOutroFlag) {
			animationTime += Time.deltaTime;
			float curveBlend = currentCurve.Evaluate(animationTime / animationDuration);
			trans.localPosition = originalPosition + (targetPosition - originalPosition) * (curveBlend);
			
			if (animationTime >= animationDuration) {
				introOutroFlag = false;
				pressed = false;
			}
			
			return;
		}
		
		// After an outro, the view stays hidden until Show retargets it.
		if (targetPosition == hidePosition)
			return;

		if (button.OnPress) {
			if (! pressed) {
				animationTime = 0;
				targetPosition = pressedPosition;
				originalPosition = trans.localPosition;
				animationDuration = 0.1f;
				pressed = true;
				released = false;
			}
		} else if (button.OnPressRelease) {
			// The release is only flagged here. pressed is cleared once the 0.1 s dip has run, and
			// on the next frame the branch below starts the return to the selected or normal
			// position.
			released = true;
		} else if (! pressed && released) {
			animationTime = 0;
			targetPosition = button.Selected ? selectedPosition : normalPosition;
			originalPosition = trans.localPosition;
			animationDuration = PressedAnimationDuration * 0.75f;
			released = false;
		} else if (! pressed && ! released) {
			// With no press cycle running, a changed selection retargets the view: 0.3 s back to
			// normal, or 0.1 s up to selected.
			if (! button.Selected && ! button.Pressed && targetPosition != normalPosition) {
				targetPosition = normalPosition;
				originalPosition = trans.localPosition;
				animationDuration = 0.3f;
				animationTime = 0;
			} else if (button.Selected && ! button.Pressed && targetPosition != selectedPosition) {
				targetPosition = selectedPosition;
				originalPosition = trans.localPosition;
				animationDuration = 0.1f;
				animationTime = 0;
			}
		}
		
		animationTime += Time.deltaTime;
		
		// Time is clamped so the blend holds its end value after the duration. The floor of 0.01
		// on the divisor avoids dividing by a zero duration.
		float easedBlend = Ease.BackEaseOut(Mathf.Min(animationTime, animationDuration), 0f, 1f, Mathf.Max(0.01f, animationDuration));
		
		if (pressed && released && animationTime >= animationDuration)
			pressed = false;

		trans.localPosition = originalPosition + (targetPosition - originalPosition) * (easedBlend);

		// pressedLerp climbs at 20 per second, so a held press reaches the full PressedScale in
		// 0.05 s.
		pressedLerp = Mathf.MoveTowards(pressedLerp, button.Pressed ? 1.0f : 0.0f, Time.deltaTime * 20f);
		trans.localScale = Vec3.Uniform(normalScale + (PressedScale - normalScale) * Ease.BackEaseOut(pressedLerp, 0f, 1f, 1f));
	}
	
	public void Show(float duration) {
		if (this.trans == null)
			Start();

		// Show snaps to the hidden position before sliding in, while Hide slides from wherever the
		// view currently is.
		transform.localPosition = hidePosition;
		originalPosition = transform.localPosition;
		targetPosition = button.Selected ? selectedPosition : normalPosition;
		
		introOutroFlag = true;
		animationTime = 0;
		animationDuration = duration;
		currentCurve = guiController.buttonIntroCurve;
		
	}
	
	public void Hide(float duration) {
		if (this.trans == null)
			Start();
		
		originalPosition = transform.localPosition;
		targetPosition = hidePosition;
		
		introOutroFlag = true;
		animationTime = 0;
		animationDuration = duration;
		currentCurve = guiController.buttonOutroCurve;
		
	}
	
}
