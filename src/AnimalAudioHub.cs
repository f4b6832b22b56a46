/*
 * Holds an animal's sound effect assets, assigned as one editor asset.
 */
using UnityEngine;

public class AnimalAudioHub : ScriptableObject {
	public SAEffect Eat;
	public SAEffect EatIntense;
	public SAEffect EatSniff;
	public SAEffect Appear;
	public SAEffect AmbientSounds;
	public SAEffect FlyOff;
}
