/*
 * Draws a red vertical line on a page wider than its paper, at the paper width scaled by the soft
 * page break position.
 */
using System.Drawing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal static class RenderImpl
	{
		public static void RenderPaperBoundaries(Graphics g, PointF softPageBreakPosition, PageView page, GrapeCity.Viewer.Common.Size paperSize)
		{
			if (paperSize.Width <= 0.0 || paperSize.Height <= 0.0)
			{
				return;
			}
			IOrientedPageView orientedPageView = page as IOrientedPageView;
			// Any orientation other than Portrait uses the paper height as the width; pages
			// without an orientation use the width unchanged.
			double paperWidth = ((orientedPageView == null || !orientedPageView.Orientation.HasValue) ? paperSize.Width : ((orientedPageView.Orientation == Orientation.Portrait) ? paperSize.Width : paperSize.Height));
			// The page must exceed the paper width by more than 0.01 before a line is drawn.
			if (paperWidth < page.Size.Width - 0.01)
			{
				float lineX = (float)(paperWidth * (double)softPageBreakPosition.X);
				float lineBottom = (float)((double)page.Size.Height * (double)softPageBreakPosition.Y);
				g.DrawLine(Pens.Red, lineX, 0f, lineX, lineBottom);
			}
		}
	}
}
