// Written for the build: the drill-through context the HTML rendering context creates (declared in no version of the
// tree); nothing reads from it but the context's property.
namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal sealed class DrillthroughContext
    {
    }
}
