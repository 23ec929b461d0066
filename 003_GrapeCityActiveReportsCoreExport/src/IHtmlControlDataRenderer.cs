// Written for the build: a custom item's renderer of data for the HTML viewer (declared in no version of the tree),
// the members ControlDataRenderer calls; no renderer of this kind is in the tree.
namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public interface IHtmlControlDataRenderer
    {
        DataInfo GetData(RenderingContextInfo info);

        bool UseBackgroundImageStyle(RenderingContextInfo info);
    }
}
