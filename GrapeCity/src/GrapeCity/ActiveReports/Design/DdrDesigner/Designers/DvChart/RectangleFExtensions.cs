/*
 * Rescales a rectangle from coordinates laid out at 15 twips per pixel to the screen's actual
 * twips per pixel, which is measured once from the screen DPI.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class RectangleFExtensions
    {
        private const float DefaultTwipsPerPx = 15;
        private static readonly float CurrentTwipsPerPx = GetTwipsPerPx();

        /// <summary>
        /// At 144 DPI the current value is 10, so 100 becomes 100*15/10 = 150.
        /// </summary>
        private static Func<float, float> Scale = (a) => a * DefaultTwipsPerPx / CurrentTwipsPerPx;

        private static float GetTwipsPerPx()
        {
            using (var g = Graphics.FromHwnd(System.IntPtr.Zero))
                return 1440 / g.DpiX;
        }

        public static RectangleF ScalingWithCurrentTwipsPerPx(this RectangleF self)
        {
            // At 96 DPI the two values match, and the rectangle is returned unchanged.
            if (DefaultTwipsPerPx == CurrentTwipsPerPx)
            {
                return self;
            }

            return new RectangleF(
                Scale(self.X),
                Scale(self.Y),
                Scale(self.Width),
                Scale(self.Height));
        }
    }
}
