/*
 * Passes when the device reports at least the configured processor count.
 */
using UnityEngine;

public class DeviceLockAndroidCores : DeviceLockAndroid {
	public int minimumCoresRequired = 1;

	public override bool Evaluate() {
		return(SystemInfo.processorCount >= minimumCoresRequired);
	}
}
