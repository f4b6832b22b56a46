/*
 * Handling of unknown members: Ignore is zero and the default, Error is one.
 */
namespace Newtonsoft.Json
{
    public enum MissingMemberHandling
    {
        Ignore = 0,
        Error = 1
    }
}
