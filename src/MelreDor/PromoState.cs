/*
 * Promo load status with Unknown as zero, then Loading, Complete and Error.
 */
namespace MelreDor
{
    public enum PromoState
    {
        Unknown,
        Loading,
        Complete,
        Error
    }
}
