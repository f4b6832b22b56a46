/*
 * Deactivates its game object on wake when the assigned filter failed.
 */
using UnityEngine;

public class DeviceLock : MonoBehaviour {

	public DeviceLockFilter LockFilter;
	
	void Awake () {
		if(!LockFilter.Passed) {
			gameObject.SetActive(false);
		}
	}
}
