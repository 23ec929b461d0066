using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class RectangleFExtensions
    {
        /// <summary>
        /// To convert from resize twips per pixels based on screen DPI
        /// </summary>
        private const float DefaultTwipsPerPx = 15f; //(1440 twips = 1 inch) * (1 inch = DPI Pixels)

        /// <summary>
        /// Read once per process from the screen DPI; later DPI changes are not seen.
        /// </summary>
        private static readonly float CurrentTwipsPerPx = GetTwipsPerPx();

        private static float GetTwipsPerPx()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // At 96 DPI this is 1440 / 96 = 15, which matches the default; at 144 DPI it is
                // 10.
                return 1440f / graphics.DpiX;
            }
        }

        /// <summary>
        /// Replace DefaultTwipsPerPx with CurrentTwipsPerPx for correct scaling.
        /// </summary>
        public static RectangleF ScalingWithCurrentTwipsPerPx(this RectangleF rect)
        {
            // At 96 DPI the ratio is 1, so the rectangle is returned unchanged.
            if (DefaultTwipsPerPx == CurrentTwipsPerPx)
            {
                return rect;
            }

            return new RectangleF(
                Scale(rect.X),
                Scale(rect.Y),
                Scale(rect.Width),
                Scale(rect.Height)
            );
        }

        /// <summary>
        /// Multiplies by default over current; at 144 DPI a value of 100 becomes 100 * 15 / 10 =
        /// 150.
        /// </summary>
        private static Func<float, float> Scale = f => f * RectangleFExtensions.DefaultTwipsPerPx / RectangleFExtensions.CurrentTwipsPerPx;
    }
}
