/// <summary>
/// Five food kinds; Mushroom is zero and therefore the default value.
/// </summary>
public enum FoodCategory
{
    Mushroom,
    Acorn,
    BlueBerry,
    RedBerry,
    Fish
}
