/*
 * Extension helpers for GDI+ drawing: one switches a Graphics to twip units in place and returns
 * it for chaining, the other lazily measures and caches the DPI of a 1x1 bitmap's graphics.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Common.Tools
{
    internal static class GraphicsExtensions
    {
        private static PointF _screenResolution;

        public static Graphics TwipsUnit(this Graphics graphics)
        {
            graphics.PageUnit = GraphicsUnit.Point;
            // One unit becomes 1/20 point, so 1440 units make an inch.
            graphics.PageScale = 1f / 20;
            return graphics;
        }

        public static PointF ScreenResolution
        {
            get
            {
                if (_screenResolution.IsEmpty)
                {
                    using (var bitmap = new Bitmap(1, 1))
                    {
                        using (var g = Graphics.FromImage(bitmap))
                        {
                            _screenResolution = new PointF(g.DpiX, g.DpiY);
                        }
                    }
                }
                return _screenResolution;
            }
        }
    }
}
