using UnityEngine;

/// <summary>
/// Terrestrial movement behaviour representing an empty state
/// </summary>
public class TerrestrialNoneBehaviour : TerrestrialBaseBehaviour
{
	public TerrestrialNoneBehaviour(TerrestrialBehaviour context) : base (context)
	{
	}
}
