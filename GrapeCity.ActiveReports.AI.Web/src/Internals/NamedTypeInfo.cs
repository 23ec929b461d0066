/*
 * Holds a name and a type string as two settable properties.
 */
namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed class NamedTypeInfo
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }
}
