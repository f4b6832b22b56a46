/*
 * Passes only for the two device model strings listed; every other model fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceLockKindleHack : DeviceLockAndroid {
	
	static Dictionary<string, int> ahm;
	
	public override bool Evaluate () {
		switch(SystemInfo.deviceModel) {
		case "Amazon KFTT": return 		true;
		case "Amazon KFOT": return 		true;
		default: 					return      false;
		}
	}
}
