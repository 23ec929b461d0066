/*
 * Wraps another drawing device so that callers work in a space scaled by scaleX and scaleY.
 * Measurements from the inner device are multiplied by the scales, and every drawing coordinate is
 * divided by them before being passed on. For example, with scaleX 2, a rectangle at X 10 with
 * width 4 reaches the inner device at X 5 with width 2.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents text measurer for MicroQR code
    /// </summary>
    internal sealed class ScaledDrawingDevice : IDrawingDevice, ITextMeasurer
    {
        private readonly IDrawingDevice innerDevice;
        private readonly float horizontalScale, verticalScale;

        public ScaledDrawingDevice(IDrawingDevice device, float scaleX, float scaleY)
        {
            innerDevice = device;
            horizontalScale = scaleX;
            verticalScale = scaleY;
        }

        public SizeF MeasureString(string text)
        {
            var size = innerDevice.MeasureString(text);
            return new SizeF(size.Width * horizontalScale, size.Height * verticalScale);
        }

        public void FillRectangle(RectangleF rect)
        {
            innerDevice.FillRectangle(new RectangleF(rect.X / horizontalScale, rect.Y / verticalScale, rect.Width / horizontalScale, rect.Height / verticalScale));
        }

        public void FillPolygon(PointF[] points)
        {
            var ptns = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                var pt = points[i];
                ptns[i] = new PointF(pt.X / horizontalScale, pt.Y / verticalScale);
            }
            innerDevice.FillPolygon(ptns);
        }

        public void DrawEllipse(PointF location, float width, float height, float penWidth)
        {
            // Pen width has no single axis, so it is divided by the mean of both scales. For
            // example, scales 2 and 4 halve nothing and divide the pen width by 3.
            innerDevice.DrawEllipse(new PointF(location.X / horizontalScale, location.Y / verticalScale), width / horizontalScale, height / verticalScale, penWidth / ((horizontalScale + verticalScale) / 2));
        }

        public void DrawString(string str, RectangleF rect)
        {
            innerDevice.DrawString(str, new RectangleF(rect.X / horizontalScale, rect.Y / verticalScale, rect.Width / horizontalScale, rect.Height / verticalScale));
        }

        /// <summary>
        /// Empty: the wrapped device is not disposed here and stays owned by whoever passed it in.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
