/// <summary>
/// Six body regions, with Overall first and therefore the default value.
/// </summary>
public enum TransformType
{
    Overall,
    Head,
    Legs,
    Ears,
    Tail,
    Neck
}
