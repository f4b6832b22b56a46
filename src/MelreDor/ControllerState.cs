/*
 * Six controller states, with Unknown as zero and therefore the default value.
 */
namespace MelreDor
{
    public enum ControllerState
    {
        Unknown,
        Starting,
        Started,
        Visible,
        SansPromoVisible,
        Hidden
    }
}
