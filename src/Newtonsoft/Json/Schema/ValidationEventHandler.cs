/*
 * Validation callback signature: a sender plus ValidationEventArgs, with no return value.
 */
namespace Newtonsoft.Json.Schema
{
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
