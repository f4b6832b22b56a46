/*
 * Stores a min and max pair; UseFloat records whether float or integer bounds were given.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute {
	public Vector2 MinMax;
	public bool UseFloat;
	
	public MinMaxRangeAttribute(int min, int max) { 	
		UseFloat = false;	
		MinMax = new Vector2(min, max);	
	}

	public MinMaxRangeAttribute(float min, float max) { 	
		UseFloat = true;	
		MinMax = new Vector2(min, max);	
	}
}
