/// <summary>
/// Three growth stages, Kid, Teenager and Adult, valued zero to two.
/// </summary>
public enum GrowthState
{
    Kid,
    Teenager,
    Adult
}
