/*
 * Presents one page of a rendering extension as a viewer page view that draws either to GDI+
 * Graphics or to GcGraphics. The view keeps only the extension and the page index, and it fetches
 * the page again on each render or orientation query. The size is fixed when the view is built.
 */
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;
using GrapeCity.Viewer.Common;
using GcPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IGcGraphicsPageRenderer;
using GdiPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IGraphicsPageRenderer;
using RenderingExtension = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderingPages;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class RenderingPageView : GraphicsPageView, IOrientedPageView, IGraphicsRenderer, IGcGraphicsRenderer
    {
        private readonly Size _pageSize;
        private readonly int _index;
        private readonly RenderingExtension _renderingExtension;

        public RenderingPageView(RenderingExtension renderingExtension, int index, Size sizeIn, DeviceKind device)
            : base(device)
        {
            _renderingExtension = renderingExtension;
            _index = index;
            _pageSize = sizeIn;
        }

        public override Size Size => _pageSize;
        public override void Render(System.Drawing.Graphics graphics)
        {
            // The caller's state is saved so that the transform change below is undone by Restore
            // at the end.
            var state = graphics.Save();
            // Printer graphics are treated as 100 units per inch. Screen graphics use the device
            // DPI.
            Size dpiScale = GraphicsPrinterExtensions.IsPrinter(graphics) ? new Size(100, 100) : new Size(graphics.DpiX, graphics.DpiY);

            var matrix = graphics.Transform;
            // This converts the current offset from device units into twips. For example, an
            // offset of 96 at 96 DPI is 1 inch, which gives 1440.
            var x = (float)((matrix.OffsetX / dpiScale.Width) * PageAdapter.TwipsPerInch);
            var y = (float)((matrix.OffsetY / dpiScale.Height) * PageAdapter.TwipsPerInch);
            // Appending a translation of (x - offset) moves the offset to exactly x. In the
            // example it adds 1344, so the offset becomes 1440. The transform getter returns a
            // copy, which is why the matrix is assigned back.
            matrix.Translate(x - matrix.OffsetX, y - matrix.OffsetY, MatrixOrder.Append);
            graphics.Transform = matrix;
            ((GdiPage)_renderingExtension.GetPage(_index)).Render(graphics, Device);

            graphics.Restore(state);
        }
        /// <summary>
        /// Unlike the GDI+ path, this one leaves the transform unchanged. The page must implement
        /// the GcGraphics renderer interface, or the cast throws.
        /// </summary>
        public void Render(GcGraphics graphics, IImageConverterService imageConverter)
        {
            ((GcPage)_renderingExtension.GetPage(_index)).Render(graphics, imageConverter, Device);
        }

        /// <inheritdoc/>
        public GrapeCity.Viewer.Common.Model.PageSetup.Orientation? Orientation => _renderingExtension.GetPage(_index).PaperOrientation == Extensibility.Rendering.Components.PaperOrientation.Landscape ? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Horizontal 
            : GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Vertical;
    }
}
