/*
 * Scriptable asset that decides once, when enabled, whether this device passes its checks, and
 * exposes the stored answer through Passed.
 */
using UnityEngine;

public class DeviceLockFilter : ScriptableObject {
    
	[InspectorNote("iOS", "")]
	public bool _iOS;
	
	[EnumMask(typeof(iPhoneGeneration))]
    public int ExcludeDevices;
	
	[InspectorNote("Android", "")]
	public bool _Android;
	public DeviceLockAndroid[] LockObjects;
	public DeviceLockAndroid[] LockObjectsOptional;
	
	[InspectorNote("Editor", "")]
	public bool _Editor;
	public bool EditorPass = true;
	
	[InspectorNote("General", "")]
	public bool _General;
    
	private bool passed = false;
    
    [HideInInspector]    
	public bool Passed {
        get { return( passed ); }
    }
 
    /// <summary>
    /// Until this runs, Passed reads false.
    /// </summary>
    void OnEnable(){
        passed = Evaluate();  
    }
    
    private bool Evaluate() {
		bool result = true;

		// Every required check must pass, or else one optional check. An empty required array
		// passes.
		foreach (DeviceLockAndroid o in LockObjects) {
			if (!o.Evaluate()) {
				result = false;
				break;
			}
		}

		// Optional checks run only after a required one fails, and they stop at the first pass;
		// both arrays must be assigned.
		if (!result) {
			foreach (DeviceLockAndroid o in LockObjectsOptional) {
				if (o.Evaluate()) {
					result = true;
					break;
				}
			}
		}
		return (result);
    }
}
