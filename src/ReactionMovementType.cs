/// <summary>
/// Three movement reactions; Flee is zero and therefore the default value.
/// </summary>
public enum ReactionMovementType
{
    Flee,
    Chase,
    Flock
}
