/*
 * Two view modes: OverView (zero, the default) and ZoomView.
 */
using UnityEngine;

public enum NatureViewMode
{
	OverView,
	ZoomView
}
