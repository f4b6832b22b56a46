/*
 * Passes when the largest supported texture size reaches the configured minimum.
 */
using UnityEngine;

public class DeviceLockAndroidTexture : DeviceLockAndroid {
	public int minimumTextureSizeSupport = 1024;
	
	public override bool Evaluate () {
		return(SystemInfo.maxTextureSize >= minimumTextureSizeSupport);
	}
}
