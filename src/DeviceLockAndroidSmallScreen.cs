/*
 * Passes when screen height divided by dpi, in inches, is below 2.55.
 */
using UnityEngine;

public class DeviceLockAndroidSmallScreen : DeviceLockAndroid {
	
	public override bool Evaluate () {
		return 2.55f > Screen.height/Screen.dpi;
	}
}
