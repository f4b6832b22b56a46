/// <summary>
/// Five flying states; NONE is zero, so an unset value reads NONE.
/// </summary>
public enum FlyingState
{
    NONE,
    PECKING,
    FLYING_OFF,
    FLYING,
    FLYING_IN
}
