/*
 * Schema id options: None zero, UseTypeName one, UseAssemblyQualifiedName two.
 */
namespace Newtonsoft.Json.Schema
{
    public enum UndefinedSchemaIdHandling
    {
        None = 0,
        UseTypeName = 1,
        UseAssemblyQualifiedName = 2
    }
}
