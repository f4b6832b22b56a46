/// <summary>
/// Four paw positions: front left, front right, back left and back right.
/// </summary>
public enum PawBones
{
    FrontLeft,
    FrontRight,
    BackLeft,
    BackRight
}
