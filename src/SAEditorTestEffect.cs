/*
 * Plays one sound in the editor on a hidden temporary object, then destroys that object once the
 * clip's length has passed, unless the source loops. Every Unity callback, plus a delayed Invoke,
 * compares the wall-clock elapsed milliseconds with the clip length.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class SAEditorTestEffect : MultiBehaviour<SAEditorTestEffect> {

	AudioSource src;

	// Use this for initialization
	void Start () {
		gameObject.hideFlags = HideFlags.HideAndDontSave;
	}

	void LateUpdate() { CheckKillMe(); }
	void FixedUpdate() { CheckKillMe(); }
	void Update() { CheckKillMe(); }
	void OnGUI() { CheckKillMe(); }
	void OnValidate() { CheckKillMe(); }

	float duration;
	DateTime startTime;

	public void CheckKillMe() {
		if(!src.loop && (DateTime.Now - startTime).TotalMilliseconds > duration) KillMe();
	}

	public void PlayEffect(SABase effect, bool loop) {
		src = gameObject.AddComponent<AudioSource>();
		SimplyAudio.ConfigSource(src, effect, loop);

		src.Play();
		duration = src.clip.length*1000f;
		startTime = DateTime.Now;
		Invoke("CheckKillMe", src.clip.length+0.1f);
	}

	public void KillMe() {
		DestroyImmediate(gameObject);
	}
}
