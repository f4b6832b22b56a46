/*
 * Null handling choice: Include is zero and so the default, Ignore is one.
 */
namespace Newtonsoft.Json
{
    public enum NullValueHandling
    {
        Include = 0,
        Ignore = 1
    }
}
