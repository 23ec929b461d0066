/*
 * A page view that stores only the rendering extension, the page index and the page size in
 * inches. Render and Orientation ask the extension for the page again on each call. Render saves
 * the graphics state, moves the transform offset, draws the page for the view's device, and then
 * restores the saved state.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Orientation=GrapeCity.Viewer.Common.Model.PageSetup.Orientation;
using Size=GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class RenderedPageView : GraphicsPageView, IOrientedPageView
    {
        private readonly int _index;
        private readonly IReportRenderingExtension _renderingExtension;
        private readonly Size _pageSize;

        public RenderedPageView(IReportRenderingExtension renderingExtension, int index, Size sizeIn, DeviceKind device) : base(device)
        {
            _renderingExtension = renderingExtension;
            _index = index;
            _pageSize = sizeIn;
        }

        public override Size Size
        {
            get { return _pageSize; }
        }

        public override void Render(Graphics graphics)
        {
            var state = graphics.Save();
            // Printer graphics are treated as 100 units per inch, and other targets use the
            // device's real DPI.
            Size dpi = PrinterGraphicsExtensions.IsPrinter(graphics) ? new Size(100, 100) : new Size(graphics.DpiX, graphics.DpiY);
            var matrix = graphics.Transform;
            // Gives device units per twip; for example, at 96 DPI this is 96/1440, about 0.0667.
            var scale = dpi * (1 / PageAdapter.TwipsPerInch);

            // align render position in pixels
            float offsetX = (float)(matrix.OffsetX / scale.Width);
            float offsetY = (float)(matrix.OffsetY / scale.Height);
            // At 96 DPI, an OffsetX of 10 gives an offsetX of 150 and a dx of 140. Appending that
            // translation makes the final OffsetX equal offsetX.
            float dx = (offsetX - matrix.OffsetX);
            float dy = (offsetY - matrix.OffsetY);
            matrix.Translate(dx, dy, MatrixOrder.Append);
            graphics.Transform = matrix;

            {
                var p = _renderingExtension.GetPage(_index);
                // The device value is cast by its underlying enum value.
                p.Render(graphics, (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind) this.Device);
            }

            // Restoring the state undoes both the transform change above and any state the page
            // rendering changed, so the caller gets its graphics back as it was.
            graphics.Restore(state);
        }

        public Orientation? Orientation
        {
            // Always returns Landscape or Portrait and never null, because anything that is not
            // Landscape maps to Portrait.
            get { return (_renderingExtension.GetPage(_index).PaperOrientation== GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation.Landscape) ? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape : GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait; }
        }
    }
}
