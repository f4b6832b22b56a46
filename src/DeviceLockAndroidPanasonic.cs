/*
 * A device check that always passes, whatever the device reports.
 */
using UnityEngine;

public class DeviceLockAndroidPanasonic : DeviceLockAndroid {
	
	public override bool Evaluate() {
		return(true);
	}
}
