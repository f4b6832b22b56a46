/*
 * Three creation options: Auto (zero, the default), Reuse and Replace.
 */
namespace Newtonsoft.Json
{
    public enum ObjectCreationHandling
    {
        Auto = 0,
        Reuse = 1,
        Replace = 2
    }
}
