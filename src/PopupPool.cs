/*
 * Keeps a fixed ring of Popup instances created under this object at Start and hands them out in
 * turn, so the oldest one is reused even if it is still showing. It can also cancel popups by
 * follow target and tell whether a texture is shown.
 */
using UnityEngine;

public class PopupPool : SingleBehaviour<PopupPool> {
	public GameObject PopupPrefab;
	public int MaxPopups = 10;
	private Transform trans;
	private Popup[] popups;
	private int popupI;
	// Use this for initialization
	void Start () {
		trans = transform;
		popups = new Popup[MaxPopups];
		popupI = 0;
		for (int i = 0; i < MaxPopups; ++i) {
			popups[i] = ((GameObject)Instantiate(PopupPrefab)).GetComponent<Popup>();
			popups[i].transform.parent = trans;
		}
	}

	public void Pop (Transform follow, Vector3 pos, Texture2D tex, float delay, float duration, float speed, float scale, Mesh model = null) {
		Popup p = GetPopup();
		p.Pop(follow, pos, delay, duration, speed, scale, tex, model);
	}

	public Popup Show (Transform follow, Vector3 pos, Texture2D tex, float delay, float speed, float scale, Mesh model = null) {
		Popup p = GetPopup();
		p.Show(follow, pos, delay, speed, scale, tex, model);
		return p;
	}

	Popup GetPopup () {
		// The index moves before use, so with 10 popups the first call returns element 1 and
		// element 0 comes tenth.
		popupI = (popupI + 1) % popups.Length;
		return popups[popupI];
	}

	public bool RemoveAll (Transform transform) {
		bool res = false;
		foreach (var p in popups) {
			if (p.Follow == transform) {
				// Stop only flags the popup, which scales out on later frames; the result tells
				// whether any popup was following the transform.
				p.Stop();
				res = true;
			}
		}
		return res;
	}

	internal bool AnyShowsTexture (Texture2D tex) {
		foreach (var p in popups) {
			if (p.Showing && p.Tex == tex) {
				return true;
			}
		}
		return false;
	}
}
