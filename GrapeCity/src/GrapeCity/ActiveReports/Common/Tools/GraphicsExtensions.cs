using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Common.Tools
{
    static class GraphicsExtensions
    {
        public static Graphics TwipsUnit(this Graphics graphics)
        {
            // Points are 1/72 inch. A scale of 1/20 makes one unit equal to 1/1440 inch, so 1440
            // units draw one inch.
            graphics.PageUnit = GraphicsUnit.Point;
            // Specify a scale of 1:20 so that when calling DrawString, that size of the text
            // in the report is given in twips (1/1440th of an inch, too
            graphics.PageScale = (1 / 20f);
            return graphics;
        }

        static PointF _screenResolution = PointF.Empty;
        public static PointF ScreenResolution
        {
            get
            {
                // Measured once from a 1x1 bitmap and then cached. Because Empty is the "not yet
                // measured" marker, a zero result would be measured again on the next read.
                if (_screenResolution.IsEmpty)
                {
                    using (Bitmap bitmap = new Bitmap(1, 1))
                    {
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            _screenResolution = new PointF(graphics.DpiX, graphics.DpiY);
                        }
                    }
                }
                return _screenResolution;
            }
        }
    }
}
