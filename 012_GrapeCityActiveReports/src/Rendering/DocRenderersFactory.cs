/*
 * Supplies renderers for report items by delegating to the shared RenderersFactory and adding one
 * image renderer of its own. The constructor builds a ReportImageRenderer over the shared factory;
 * on Windows it passes it to WinCoreTools.GetGdiImageRenderer and uses the renderer that call
 * returns. GetRenderer hands out that image renderer when no item is given, or when the shared
 * factory has no image renderer for an item it can draw with a graphics renderer. Every other
 * request is answered by the shared factory.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Allows to get an <see cref="IRenderer"/> for report item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public sealed class DocRenderersFactory : IRenderersFactory
    {
        private readonly IRenderersFactory _graphicsFactory;
        private readonly IImageRenderer _imageRenderer;

        /// <summary>
        /// Initializes new instance <see cref="DocRenderersFactory"/>.
        /// </summary>
        /// <param name="fonts">Required for Linux environment.</param>
        public DocRenderersFactory(IFontsFactory fonts = null)
        {
            _graphicsFactory = RenderersFactory.Instance;

            var imageRenderer = new ReportImageRenderer(_graphicsFactory, fonts);

            // The platform check is made once here, so every later image request uses the renderer
            // chosen at construction.
            _imageRenderer = PlatformInfo.IsWindows
                ? WinCoreTools.GetGdiImageRenderer(_graphicsFactory, fonts, imageRenderer)
                : imageRenderer;
        }

        /// <inheritdoc/>
        public TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer
        {
            // With no report item there is nothing to look up, so an image renderer request is
            // answered directly.
            if (reportItem == null && typeof(TRenderer) == typeof(IImageRenderer))
            {
                return (TRenderer)_imageRenderer;
            }
            var renderer = _graphicsFactory.GetRenderer<TRenderer>(reportItem);

            // The fallback applies only when the shared factory can draw the item as graphics, so
            // items it cannot render still get null.
            if (renderer == null && typeof(TRenderer) == typeof(IImageRenderer)
                && _graphicsFactory.GetRenderer<IGraphicsRenderer>(reportItem) != null)
            {
                return (TRenderer)_imageRenderer;
            }

            return renderer;
        }
    }
}
