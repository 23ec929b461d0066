/*
 * Greys out a painted area by hatching half its pixels with the light control colour, leaving the
 * rest transparent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    internal static class PaintHelper
    {
        internal static void FillDisabledOverlay(System.Drawing.Graphics g, Rectangle bounds)
        {
            using (Brush brush = new HatchBrush(HatchStyle.Percent50, SystemColors.ControlLight, Color.Transparent))
            {
                // Shrinks the area by 1 px on every side before hatching.
                g.FillRectangle(brush, Rectangle.Inflate(bounds, -1, -1));
            }
        }
    }
}
