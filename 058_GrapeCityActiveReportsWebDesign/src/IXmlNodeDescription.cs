/*
 * Describes an XML node by its name and a map of attribute names to values.
 */
namespace GrapeCity.ActiveReports.Web.Design
{
    public interface IXmlNodeDescription
    {
        string Name { get; }
        System.Collections.Generic.IDictionary<string, string> Attributes { get; }
    }
}
