using System;
using UnityEngine;


/// <summary>
/// EnumMask allows you to select multiple values from a given enum in the unity inspector
/// </summary>
public class EnumMaskAttribute : PropertyAttribute { 
	
	public string [] names;
	
	public EnumMaskAttribute(Type enumType){
		names = Enum.GetNames(enumType);
	}
	
		
	/// <summary>
	/// Returns the declaration position, not the enum's numeric value, or -1 when no name matches.
	/// </summary>
	public static int GetEnumIndex(string enumAsString, Type enumType){
		int index = 0;
		foreach(string name in Enum.GetNames(enumType)){
			if (name.CompareTo(enumAsString) == 0)
				return(index);
			index++;
		}
		return(-1);
	}

	public static bool EnumInMaskedAttribute( int enumValue, int maskedAttribute ) {
		// Tests bit enumValue. For example, 3 tests mask bit 8. Int shifts use only the low five
		// bits, so 33 tests the same bit as 1.
		return (((1 << enumValue) & maskedAttribute) != 0);
	}

}
