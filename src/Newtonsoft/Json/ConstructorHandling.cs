/*
 * Default is zero; AllowNonPublicDefaultConstructor permits a non-public parameterless
 * constructor.
 */
namespace Newtonsoft.Json
{
    public enum ConstructorHandling
    {
        Default = 0,
        AllowNonPublicDefaultConstructor = 1
    }
}
