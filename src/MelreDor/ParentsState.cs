/*
 * Four load statuses: Unknown (zero, the default), Loading, Complete and Error.
 */
namespace MelreDor
{
    public enum ParentsState
    {
        Unknown,
        Loading,
        Complete,
        Error
    }
}
