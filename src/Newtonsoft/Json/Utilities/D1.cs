/*
 * Parameterless delegate signature whose only output is an object.
 */
namespace Newtonsoft.Json.Utilities
{
    public delegate object D1();
}
