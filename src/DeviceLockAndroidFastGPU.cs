/*
 * Decides whether the device's graphics name contains one of the listed fast GPU models, using
 * substring tests. It tries four vendor name families in turn and skips the later families once
 * one matches. The answer is cached in a static field shared by every instance. Only the first
 * call in a run inspects the name; later calls on any instance return the cached answer.
 */
using System;
using UnityEngine;

public class DeviceLockAndroidFastGPU : DeviceLockAndroid {
	
	private string graphicsDeviceName;
	private bool isFastAdreno = false;
	private bool isFastPowerVRSGX = false;
	private bool isFastPowerVRG6 = false;
	private bool IsFastTegra = false;
	private static bool? alreadyEvaluated;
	
	public override bool Evaluate() {
		if(alreadyEvaluated != null)
			return(alreadyEvaluated.Value);
		if(graphicsDeviceName == null) {
			graphicsDeviceName = SystemInfo.graphicsDeviceName;
		}
		if(graphicsDeviceName.Contains("Adreno")) {
			isFastAdreno = (
				
				graphicsDeviceName.Contains("225")	
				|| graphicsDeviceName.Contains("230")
				|| graphicsDeviceName.Contains("320")
				|| graphicsDeviceName.Contains("330")
				|| graphicsDeviceName.Contains("420")
			
				);
		}
		if(!isFastAdreno && graphicsDeviceName.Contains("SGX")) {
			isFastPowerVRSGX = (
				
				graphicsDeviceName.Contains("544")
				|| graphicsDeviceName.Contains("554")
			
				);
		}
		
		if(!isFastAdreno && !isFastPowerVRSGX && graphicsDeviceName.Contains("G6")) {
			isFastPowerVRG6 = (
			
				graphicsDeviceName.Contains("6100")
				|| graphicsDeviceName.Contains("6200")
				|| graphicsDeviceName.Contains("6230")
				|| graphicsDeviceName.Contains("6400")
				|| graphicsDeviceName.Contains("6430")
				|| graphicsDeviceName.Contains("6630")
			
				);
		}
		
		if(!isFastAdreno && !isFastPowerVRSGX && !isFastPowerVRG6 && graphicsDeviceName.Contains("Tegra")) {
			// For this last family, a name counts as fast if it contains a 3 or a 4 anywhere.
			IsFastTegra = (
			
				graphicsDeviceName.Contains("3")
				|| graphicsDeviceName.Contains("4")
			
				);
		}
		alreadyEvaluated = (
			isFastAdreno 
			|| isFastPowerVRSGX
			|| isFastPowerVRG6
			|| IsFastTegra
			);
		return(alreadyEvaluated.Value);
	}
}
