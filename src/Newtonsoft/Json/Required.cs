/*
 * Three requirement levels: Default zero, AllowNull one, Always two.
 */
namespace Newtonsoft.Json
{
    public enum Required
    {
        Default = 0,
        AllowNull = 1,
        Always = 2
    }
}
