/*
 * Service status values: Unknown is the zero default, then Loading, Complete, Error.
 */
namespace MelreDor
{
    public enum ServiceState
    {
        Unknown,
        Loading,
        Complete,
        Error
    }
}
