/*
 * Turns off this light's shadows at start when the filter failed.
 */
using UnityEngine;

public class ShadowFilter : MonoBehaviour {
	
	public DeviceLockFilter ShadowDeviceLockFilter;
	
	void Start () {
		if(!ShadowDeviceLockFilter.Passed) {
			Light light = GetComponent<Light>();
			light.shadows = LightShadows.None;
		}
	}
}
