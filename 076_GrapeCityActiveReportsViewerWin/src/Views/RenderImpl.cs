/*
 * Draws a red vertical line at the paper's width on a page wider than the paper, comparing page
 * size without any zoom.
 */
using GrapeCity.Viewer.Common;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal static class RenderImpl
    {
        public static void RenderPaperBoundaries(
            Graphics graphics, PointF resolution, PageView page, GrapeCity.Viewer.Common.Size paperSize)
        {
            if (paperSize.Width <= 0 || paperSize.Height <= 0)
                return;

            // Pages with no orientation, or in portrait, compare against paper width. Landscape
            // pages use paper height as the width.
            bool fitHorizontally = !(page is IOrientedPageView op) ||
                !op.Orientation.HasValue ||
                op.Orientation == GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait;

            double paperPageWidth = fitHorizontally ? paperSize.Width : paperSize.Height;
            const double EPS = 0.01;
            // Note, that we deliberately compare with the actual page width, without any scalings.
            if (paperPageWidth < page.Size.Width - EPS)
            {
                // Page units are scaled by resolution into pixels. For example, a width of 8.5 at
                // resolution.X 96 draws at x = 816.
                float x = (float)(paperPageWidth * resolution.X);
                float height = (float)(page.Size.Height * resolution.Y);
                graphics.DrawLine(Pens.Red, x, 0, x, height);
            }
        }
    }
}
