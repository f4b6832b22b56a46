/*
 * Four times of day: Day (zero, the default), Dusk, Dawn and Night.
 */
using UnityEngine;
public enum DayTime
{
	Day, Dusk, Dawn, Night
}
