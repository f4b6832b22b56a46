/*
 * Two nature object kinds: Tree, which is zero, and SubFoilage.
 */
using UnityEngine;
public enum NatureObjectCategory
{
	Tree,
	SubFoilage
}
