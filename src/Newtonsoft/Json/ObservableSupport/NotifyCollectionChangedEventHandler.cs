/*
 * Handler signature: a sender object plus NotifyCollectionChangedEventArgs, with no return value.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
