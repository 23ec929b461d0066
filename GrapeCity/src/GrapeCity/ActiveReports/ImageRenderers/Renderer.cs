using System;

using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.ImageRenderers
{
    /// <summary>
    /// Renders pages of paginated report.
    /// </summary>
    public static class Renderer
    {
        /// <summary>
        /// Renders report page content on the specified canvas.
        /// </summary>
        /// <param name="context">Graphics context to render the page in.</param>
        /// <param name="page">The page to be rendered.</param>
        [Obsolete("Use GraphicalRenderer.RenderPage instead.")]
        public static void RenderPage(GraphicsRenderContext context, ILayoutPage page)
        {
            // This forwards unchanged and exists only for callers of the old entry point.
            GraphicalRenderer.RenderPage(context, page);
        }
    }
}
