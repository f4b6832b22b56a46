/*
 * Delegate that produces an object from a variable-length array of arguments.
 */
namespace Newtonsoft.Json.Serialization
{
    public delegate object ObjectConstructor<T>(params object[] args);
}
