/*
 * Pairs display names with integer values for an inspector choice list.
 */
using UnityEngine;

public class IntListAttribute: PropertyAttribute{
	public string [] Names;
	public int [] Values;
	
	public IntListAttribute(string[] names, int[] values){
		Names = names;
		Values = values;
	}
}
