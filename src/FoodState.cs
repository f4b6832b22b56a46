/// <summary>
/// Five food states; Grow is zero, so an unset field reads Grow.
/// </summary>
public enum FoodState
{
    Grow,
    Droped,
    Droping,
    Draging,
    Absorbing
}
