/*
 * HasLineInfo tells whether LineNumber and LinePosition hold meaningful position data.
 */
namespace Newtonsoft.Json
{
    public interface IJsonLineInfo
    {
        bool HasLineInfo();

        int LineNumber { get; }

        int LinePosition { get; }
    }
}
