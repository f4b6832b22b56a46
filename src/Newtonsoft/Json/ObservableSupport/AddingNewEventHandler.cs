/*
 * Event handler signature taking a sender and AddingNewEventArgs, returning nothing.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
