/*
 * Four service modes; Unknown is zero, followed by Local, Debug and Release.
 */
namespace MelreDor
{
    public enum ServiceMode
    {
        Unknown,
        Local,
        Debug,
        Release
    }
}
