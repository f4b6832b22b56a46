/*
 * A billboard that scales in above a follow target and scales out again, driven by SimplyTween
 * callbacks. Pop and Show set texture, mesh and offset and start a pop-in. Pop also starts a timer
 * coroutine that begins the pop-out after delay plus duration, while Show stays until Stop or Hide
 * sets cancelFlag. The state field makes a tween callback do nothing and return true once the
 * other direction has taken over.
 */
using UnityEngine;
using System.Collections;

public class Popup : MonoBehaviour {
	private Transform trans;
	private CameraController cc;
	private Renderer rend;
	private Material mat;
	public AnimationCurve PopInCurve;
	public AnimationCurve PopOutCurve;
	public Transform Follow;
	private Vector3 offset;
	private float maxScale;
	public bool Showing;
	private bool cancelFlag;
	private float speed;
	private bool poping;
	public Texture2D Tex;
	private MeshFilter mf;
	private Mesh orgMesh;
	private State state;
	private NatureController natureController;
	private float fromScale;
	private enum State {
		Showing,
		Idle,
		Hiding
	}
	
	// Use this for initialization
	void Start () {
		trans = transform;
		cc = CameraController.Instance;
		rend = GetComponent<Renderer>();
		mat = rend.material;
		renderer.enabled = false;
		mf = GetComponent<MeshFilter>();
		orgMesh = mf.sharedMesh;
		state = State.Idle;
		natureController = NatureController.Instance;
	}
	
	// Update is called once per frame
	void Update () {
		if (Follow != null) {
			trans.position = Follow.position + offset;
			if (!poping) {
				// Non-timed popups move up to 1.5 units along their facing, toward the camera,
				// more the farther the camera is: at distance 2.5 the shift is 0.75, and past 5 it
				// stays at 1.5.
				trans.position += Vector3.Lerp(Vector3.zero, trans.forward * 1.5f, Vector3.Distance(cc.MainCamera.transform.position, trans.position) / 5.0f);
			}
		}
		trans.LookAt(cc.MainCamera.transform.position);

		// Only non-timed popups start the pop-out here; timed ones leave it to DelayCO, which also
		// watches cancelFlag.
		if (!poping && cancelFlag && state != State.Hiding) {
			state = State.Hiding;
			fromScale = trans.localScale.x;
			SimplyTween.Instance.StartTween(PopOutUpdate, speed, PopOutCurve);
		}
		// Switching to the overview hides the renderer but leaves state and Follow unchanged.
		if (natureController.ViewMode == NatureViewMode.OverView && rend.enabled) {
			rend.enabled = false;
		}
	}

	public void Pop(Transform follow, Vector3 p, float delay, float duration, float speed, float maxScale, Texture2D tex, Mesh mesh = null) {
		rend.enabled = true;
		mat.mainTexture = tex;
		offset = p;
		// Scale starts at 0, so fromScale is 0 and the pop-in grows from nothing to maxScale.
		trans.localScale = Vec3.Uniform(0);
		Follow = follow;
		this.maxScale = maxScale;
		Showing = true;
		this.speed = speed;
		Tex = tex;
		mat.mainTexture = tex;
		// A null mesh restores the mesh this object had at Start.
		mf.sharedMesh = mesh != null ? mesh : orgMesh;
		cancelFlag = false;
		state = State.Showing;
		fromScale = trans.localScale.x;
		SimplyTween.Instance.StartTween(PopInUpdate, speed, PopInCurve, delay);
		// A reused popup drops the timer of its earlier Pop.
		StopAllCoroutines();
		StartCoroutine(DelayCO(duration + delay));
		poping = true;
	}

	internal void Show(Transform follow, Vector3 p, float delay, float speed, float maxScale, Texture2D tex, Mesh mesh = null) {
		rend.enabled = true;
		mat.mainTexture = tex;
		offset = p;
		trans.localScale = Vec3.Uniform(0);
		Follow = follow;
		this.maxScale = maxScale;
		Showing = true;
		mf.sharedMesh = mesh != null ? mesh : orgMesh;
		cancelFlag = false;
		this.speed = speed;
		Tex = tex;
		poping = false;
		state = State.Showing;
		fromScale = trans.localScale.x;
		SimplyTween.Instance.StartTween(PopInUpdate, speed, PopInCurve, delay);
	}
	
	IEnumerator DelayCO (float duration) {
		float t = 0;
		while (t < duration) {
			// Time is summed from frame deltas after each end-of-frame wait, so a cancel is
			// noticed within one frame.
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime;
			if (cancelFlag) {
				fromScale = trans.localScale.x;
				state = State.Hiding;
				SimplyTween.Instance.StartTween(PopOutUpdate, speed, PopOutCurve);
				yield break;
			}
		}
		// The timed scale-out starts unless one is already under way, even if the pop-in has not
		// completed yet.
		if (poping && state != State.Hiding) {
			cancelFlag = true;
			fromScale = trans.localScale.x;
			state = State.Hiding;
			SimplyTween.Instance.StartTween(PopOutUpdate, speed, PopOutCurve);
		}
	}

	bool PopOutUpdate (float progress) {
		// Once state has left Hiding, for instance after a new Pop or Show on this reused popup,
		// the callback leaves scale alone and returns true.
		if (state != State.Hiding) {
			return true;
		}
		trans.localScale = Vec3.Uniform(Mathf.Lerp(fromScale, 0, progress));
		// Only at progress exactly 1 is the popup hidden, made idle and released from its target,
		// after which PopupPool no longer counts it as showing.
		if (progress == 1) {
			rend.enabled = false;
			Showing = false;
			Follow = null;
			poping = false;
			state = State.Idle;
			cancelFlag = false;
		}
		return false;
	}
	bool PopInUpdate (float progress) {
		if (state != State.Showing) {
			return true;
		}
		trans.localScale = Vec3.Uniform(Mathf.Lerp(fromScale, maxScale, progress));
		if (progress == 1) {
			state = State.Idle;
			cancelFlag = false;
		}
		return false;
	}

	public void Stop() {
		// Stop and Hide only set the flag; Update or DelayCO starts the scale-out on a later
		// frame.
		cancelFlag = true;
	}
	
	public void Hide() {
		cancelFlag = true;
	}
}
