/*
 * Sound effect settings with a Delay in seconds before playing.
 */
using UnityEngine;

public class SAEffect : SABase {
	public float Delay = 0;
}
