/*
 * Three reference-loop options; Error is zero, so it is the default.
 */
namespace Newtonsoft.Json
{
    public enum ReferenceLoopHandling
    {
        Error = 0,
        Ignore = 1,
        Serialize = 2
    }
}
