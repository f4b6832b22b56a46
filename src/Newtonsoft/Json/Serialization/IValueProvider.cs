/*
 * Reads and writes one value on whatever target object is passed in.
 */
namespace Newtonsoft.Json.Serialization
{
    public interface IValueProvider
    {
        void SetValue(object target, object value);

        object GetValue(object target);
    }
}
