/*
 * Pooled audio source holder that, while looping, fades its volume in and out every frame.
 */
using UnityEngine;

public class SASource : MonoBehaviour {
	public AudioSource Source;
	public Transform Trans;
	public bool PlayingLoop;
	public float FirstLoopTime;
	public float LastLoopTime;
	public SALoop CurrentLoop;
	private bool started;
	public float LoopBaseVolume = 1;

	public void Start() {
		// Guarded so calls from the pool and from Unity create only one AudioSource.
		if(started) return;
		started = true;
		Source = gameObject.AddComponent<AudioSource>();
		Trans = transform;
	}

	void Update() {
		if(PlayingLoop) {
			float time = Time.time;

			// E.g. 0.1 s after the last refresh with 0.2 s falloff gives 0.5.
			float outFade = 1 - (time - LastLoopTime) / CurrentLoop.LoopFallOff;
			float inFade = Mathf.Clamp01((time - FirstLoopTime)/CurrentLoop.LoopFallIn);

			Source.volume = LoopBaseVolume * outFade * inFade;
			if(time - LastLoopTime > CurrentLoop.LoopFallOff) {
				SimplyAudio.Instance.ReturnLoopSource(this);
			}
		}
	}
}
