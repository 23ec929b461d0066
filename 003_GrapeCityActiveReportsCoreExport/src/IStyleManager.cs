// Written for the build: the style registry's contract in the page HTML export (declared in no version of the tree);
// HtmlStyleWriter (the registry the context creates under the name StyleRegistry) implements it.
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Builds an area's CSS, registers each distinct style text as a class of a page and writes the classes.
    /// </summary>
    internal interface IStyleManager
    {
        string GetStyle(IStyle style, ILayoutArea layoutArea, RenderContext context, RenderOptions renderFlags);

        string GetStyleName(string preformattedStyle, int pageNumber);

        bool HasStyle(IStyle style, ILayoutArea layoutArea, RenderContext context, RenderOptions renderFlags);

        void AddStylesPrefix(string prefix);

        string GetStylesPrefix();

        void WriteStyles(IReport report, HtmlWriter writer, RenderContext context);
    }

    /// <summary>The base the style writer names: the style manager's contract.</summary>
    internal interface BaseStyleRenderer : IStyleManager
    {
    }
}
