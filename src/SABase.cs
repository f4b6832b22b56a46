/*
 * Sound settings asset that SimplyAudio.ConfigSource copies onto an AudioSource.
 */
using UnityEngine;

public class SABase : ScriptableObject {

	public AudioClip[] Clips;

	[Range(1, 255)]
	public int Priority = 128;

	[Range(0, 10)]
	public float PitchOffset = 0;
	
	/// <summary>
	/// PitchRange is read only when RandomPitch is set.
	/// </summary>
	[MinMaxRange(0f, 10f)]
	public Vector2 PitchRange = new Vector2(1,1);
	
	public bool RandomPitch;
	
	[Range(0, 1)]
	public float BaseVolume = 1;
	
	public bool RandomVolume;
	
	[MinMaxRange(0f, 50f)]
	public Vector2 VolumeRange;
	
	[Range(0, 5)]
	public float DopplerLevel = 1;

	[MinMaxRange(0f, 1000f)]
	public Vector2 Distance = new Vector2(1, 500);

	[Range(0,1)]
	public float PanLevel = 1;

	public AudioRolloffMode VolumeRooloffMode;

	[Range(0,360)]
	public float Spread;

	[Range(-1,1)]
	public float Pan;

	/// <summary>
	/// Picks a clip uniformly; the integer Range excludes Clips.Length, so each index of a
	/// non-empty array is reachable.
	/// </summary>
	internal AudioClip GetRandomClip() {
		return Clips[Random.Range(0, Clips.Length)];
	}
}
