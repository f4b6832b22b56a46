/*
 * Four DateTime modes, Local, Utc, Unspecified and RoundtripKind, numbered zero to three.
 */
namespace Newtonsoft.Json.Converters
{
    public enum JsonDateTimeSerializationMode
    {
        Local = 0,
        Utc = 1,
        Unspecified = 2,
        RoundtripKind = 3
    }
}
