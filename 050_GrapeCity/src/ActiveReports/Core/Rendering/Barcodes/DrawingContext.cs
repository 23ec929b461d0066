/*
 * Provides drawing devices for barcode output: a plain one built on DrawingDeviceBase, and a
 * wrapper over another device. The wrapper multiplies text sizes measured by the inner device by
 * the scale factors and divides every coordinate, size and stroke width it forwards by them, so
 * callers work in scaled units while the inner device gets unscaled ones.
 */
using GrapeCity.ActiveReports.BarCodes;
using System.Drawing;
using  GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
    /// <summary>
    /// Adds nothing to DrawingDeviceBase; it only passes the direction and bounds through.
    /// </summary>
    internal sealed class BarcodeDrawingDevice : DrawingDeviceBase
    {
        public BarcodeDrawingDevice(Direction direction, RectangleF bounds) : base(direction, bounds)
        {
        }
    }

    internal sealed class ScalingDrawingDevice : IDrawingDevice, ITextMeasurer
    {
        private readonly IDrawingDevice inner;
        private readonly float scaleX;
        private readonly float scaleY;

        public ScalingDrawingDevice(IDrawingDevice dc, float scaleX, float scaleY)
        {
            this.inner = dc;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
        }

        public SizeF MeasureString(string text)
        {
            var textSize = inner.MeasureString(text);
            return new SizeF(textSize.Width * scaleX, textSize.Height * scaleY);
        }

        public void FillRectangle(RectangleF bounds)
        {
            // With scaleX 2 and scaleY 4, a rectangle at (10, 20) sized 10 by 8 reaches the inner
            // device at (5, 5) sized 5 by 2.
            inner.FillRectangle(new RectangleF(bounds.X / scaleX, bounds.Y / scaleY, bounds.Width / scaleX, bounds.Height / scaleY));
        }

        public void FillPolygon(PointF[] bounds)
        {
            var polygonPoints = new PointF[bounds.Length];
            for (int i = 0; i < bounds.Length; i++)
            {
                var point = bounds[i];
                polygonPoints[i] = new PointF(point.X / scaleX, point.Y / scaleY);
            }

            inner.FillPolygon(polygonPoints);
        }

        public void DrawEllipse(PointF center, float rx, float ry, float width)
        {
            // The stroke width is a single value for both axes, so it is divided by the mean
            // scale: scales 2 and 4 turn a width of 6 into 2.
            inner.DrawEllipse(new PointF(center.X / scaleX, center.Y / scaleY), rx / scaleX, ry / scaleY, width / ((scaleX + scaleY) / 2));
        }

        public void DrawString(string text, RectangleF bounds)
        {   
            inner.DrawString(text, new RectangleF(bounds.X / scaleX, bounds.Y / scaleY, bounds.Width / scaleX, bounds.Height / scaleY));   
        }

        /// <summary>
        /// Does nothing, so the wrapped device is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
