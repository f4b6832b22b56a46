/*
 * Inspector attribute holding Min and Max bounds, zero to one by default.
 */
using UnityEngine;

public class PercentRangeAttribute : PropertyAttribute {
	
	public float Min;
	public float Max;
	
	public PercentRangeAttribute(float min= 0, float max = 1) { 	
		Min = min;
		Max = max;
	}
}
