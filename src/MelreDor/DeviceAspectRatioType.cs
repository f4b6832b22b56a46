/*
 * Three aspect-ratio classes; Normal is zero and therefore the default value.
 */
namespace MelreDor
{
    public enum DeviceAspectRatioType
    {
        Normal,
        ExtraTall,
        ExtraWide
    }
}
