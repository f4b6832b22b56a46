/*
 * Slides two bars in and back out. Show and Hide set a direction and a duration, and Update moves
 * a timer clamped to [0, duration] and places each bar by a back-ease of that timer.
 */
using UnityEngine;

public class BottomBar : MonoBehaviour {
	public Transform LeftBar;
	public Transform RightBar;
	public float ShowDuration = 0.8f;
	public float HideDuration = 0.5f;
	public Color LeftBarColor;
	public Color RightBarColor;
	private int direction = 0;
	private float animationTimer;
	private Vector3 originalLeftPos;
	private Vector3 originalRightPos;
	private float length;
	private float duration;

	void Awake () {
		LeftBar.renderer.material.SetColor("_TintColor", LeftBarColor);
		RightBar.renderer.material.SetColor("_TintColor", RightBarColor);
		originalLeftPos = LeftBar.transform.localPosition;
		originalRightPos = RightBar.transform.localPosition;
		animationTimer = 0;
	}
	
	void Start () {
		// The bars travel 1.5 times the left bar's width; calling Update here places both before
		// the first frame is drawn.
		length = LeftBar.renderer.bounds.size.x * 1.5f;
		Update();
	}
	
	void Update () {
		// Changing duration while the timer is above the new duration clamps it at once, e.g. a
		// timer of 0.8 becomes 0.5 after Hide with the default durations.
		animationTimer = Mathf.Clamp(animationTimer + Time.deltaTime * direction, 0, duration);
		// At timer 0 the left bar sits length to the right of its start and the right bar length
		// to the left; both are at their start when the ease value is 1.
		LeftBar.localPosition = originalLeftPos - Vector3.left * length * (1 - Ease.BackEaseIn(animationTimer, 0, 1, duration));
		RightBar.localPosition = originalRightPos - Vector3.right * length * (1 - Ease.BackEaseIn(animationTimer, 0, 1, duration));
	}

	public void Show () {
		direction = 1;
		duration = ShowDuration;
	}

	public void Hide () {
		direction = -1;
		duration = HideDuration;
	}
}
