/*
 * An area renderer that emits nothing, so any area handed to it leaves no trace in the HTML
 * output.
 */
using System.Buffers;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal class EmptyAreaRenderer : AreaRendererBase
    {
        /// <summary>
        /// Context, area and flags are ignored; no container, links or content are written.
        /// </summary>
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags renderInfo)
        {
        }
    }
}
