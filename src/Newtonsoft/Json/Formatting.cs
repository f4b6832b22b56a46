/*
 * Output layout choice: None is zero, Indented is one.
 */
namespace Newtonsoft.Json
{
    public enum Formatting
    {
        None = 0,
        Indented = 1
    }
}
