/*
 * None is -1, so Pine is 0 and default(TreeCategory) is Pine, not None.
 */
using UnityEngine;

public enum TreeCategory
{
	None = -1,
	Pine,
	Birch,
	Spruce,
	Alder,
	Oak
}
