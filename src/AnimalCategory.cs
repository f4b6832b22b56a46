/// <summary>
/// Seven animal kinds, Bird through Wolf, with Bird as zero and therefore the default value.
/// </summary>
public enum AnimalCategory
{
    Bird,
    Hare,
    Bear,
    Fox,
    Deer,
    Beaver,
    Wolf
}
