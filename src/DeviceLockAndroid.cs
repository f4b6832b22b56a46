/*
 * Base asset for one device check; Evaluate reports whether it passes.
 */
using UnityEngine;

public abstract class DeviceLockAndroid : ScriptableObject {
	public abstract bool Evaluate();
}
