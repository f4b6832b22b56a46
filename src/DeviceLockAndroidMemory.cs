/*
 * Passes when system plus graphics memory, in megabytes, reach the configured minimum.
 */
using UnityEngine;

public class DeviceLockAndroidMemory : DeviceLockAndroid {
	public int minimumRamRequired = 128;

	public override bool Evaluate() {
		return(SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize >= minimumRamRequired);
	}
}
