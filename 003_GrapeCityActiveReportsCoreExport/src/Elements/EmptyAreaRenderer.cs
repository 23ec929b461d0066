using System.Buffers;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Macros.FieldProviders;
using GrapeCity.ActiveReports.Core.Rendering.Parameter;
using GrapeCity.ActiveReports.Core.Rendering.Platform;
using GrapeCity.ActiveReports.Core.Rendering.Platform.Components;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Caching;
using GrapeCity.ActiveReports.Extensibility.Export;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.ExtensionPoints;
using GrapeCity.ActiveReports.Extensibility.Rendering.Tasks;
using GrapeCity.ActiveReports.Extensibility.Rendering.Trees;
using GrapeCity.ActiveReports.Extensions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Graphics;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Logging;
using GrapeCity.ActiveReports.Rendering.Platform;
using GrapeCity.ActiveReports.Rendering.Resources;
using GrapeCity.ActiveReports.Rendering.Svg;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// Renderer for areas that produce no HTML output; RenderArea deliberately writes nothing.
    /// </summary>
    internal class EmptyAreaRenderer : AreaRendererBase
    {
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags renderInfo)
        {
        }
    }
}
