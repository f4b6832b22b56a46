/*
 * Handler signature: a sender object plus PropertyChangingEventArgs, with no return value.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
