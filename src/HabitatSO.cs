/*
 * Asset holding a habitat's land and tree-species mix as fractions, each tagged with a 0–1 range,
 * plus a general tree density span tagged 0–100 and defaulting to the full span.
 */
using UnityEngine;

public class HabitatSO : ScriptableObject
{
	[PercentRange(0f, 1f)]
	public float WaterPercent;

	[PercentRange(0f, 1f)]
	public float MidPercent;

	[PercentRange(0f, 1f)]
	public float MountainPercent;

	[PercentRange(0f, 1f)]
	public float BirchPercent;

	[PercentRange(0f, 1f)]
	public float PinePercent;

	[PercentRange(0f, 1f)]
	public float SprucePercent;

	[PercentRange(0f, 1f)]
	public float AlderPercent;

	[PercentRange(0f, 1f)]
	public float OakPercent;

	[PercentRange(0f, 1f)]
	public float TreePercent;

	[PercentRange(0f, 1f)]
	public float EmptyPercent;

	[MinMaxRange(0, 100)]
	public Vector2 GeneralTreeDensity = new Vector2(0f, 100f);
}
