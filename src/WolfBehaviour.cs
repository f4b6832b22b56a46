/*
 * Takes all terrestrial behaviour unchanged and adds nothing of its own.
 */
using UnityEngine;

public class WolfBehaviour : TerrestrialBehaviour
{
}
