/*
 * Returns false when the graphics device name contains one of the listed slow models and true
 * otherwise, so a slow GPU fails the check. Families are tested by substring in turn, and the
 * later tests are skipped once one matches. The slow verdict is cached in a static field shared by
 * every instance, and every call returns its negation.
 */
using System;
using UnityEngine;

public class DeviceLockAndroidSlowGPU : DeviceLockAndroid {
	
	private string graphicsDeviceName;
	private static bool? evaluated;
	
	public override bool Evaluate () {
		if(evaluated != null) {
			return(!evaluated.Value);
		}
		
		graphicsDeviceName = SystemInfo.graphicsDeviceName;
		evaluated = false;
		
		if(!evaluated.Value && graphicsDeviceName.Contains("Adreno")) {
			evaluated = (
					
					graphicsDeviceName.Contains("130")
					|| graphicsDeviceName.Contains("200")
					|| graphicsDeviceName.Contains("203")
					|| graphicsDeviceName.Contains("205")	
					|| graphicsDeviceName.Contains("220")
					
				);
		}
		
		if(!evaluated.Value && graphicsDeviceName.Contains("SGX")) {
			evaluated = (
				
					graphicsDeviceName.Contains("520")
					|| graphicsDeviceName.Contains("530")
					|| graphicsDeviceName.Contains("531")
					|| graphicsDeviceName.Contains("535")
					|| graphicsDeviceName.Contains("540")
					|| graphicsDeviceName.Contains("545")
					|| graphicsDeviceName.Contains("543")
				);
		}
		
		// In this family, any name containing 55, 200 or 300 counts as slow, wherever those digits
		// appear.
		if(!evaluated.Value && graphicsDeviceName.Contains("Mali")) {
			evaluated = (
					
					graphicsDeviceName.Contains("55")
					|| graphicsDeviceName.Contains("200")
					|| graphicsDeviceName.Contains("300")
					
				);
		}
		
		if(!evaluated.Value && graphicsDeviceName.Contains("G6100")) {
			evaluated = true;
		}
		
		
		if(!evaluated.Value && graphicsDeviceName.Contains("Tegra 2")) {
			evaluated = true;
		}
		
		return(!evaluated.Value);
	}
}
