/*
 * Member selection mode: OptOut is zero and the default, OptIn is one.
 */
namespace Newtonsoft.Json
{
    public enum MemberSerialization
    {
        OptOut = 0,
        OptIn = 1
    }
}
