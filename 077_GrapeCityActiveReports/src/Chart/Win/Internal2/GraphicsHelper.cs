/*
 * Marks a drawn button as disabled by laying a 50% checker of ControlLight over its bounds, minus
 * 1 pixel per side; transparent gaps let the sample underneath show through.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	internal static class GraphicsHelper
	{
		internal static void FillHatchBackground (System.Drawing.Graphics g, Rectangle rect)
		{
			using (Brush hb = new HatchBrush(HatchStyle.Percent50, SystemColors.ControlLight, Color.Transparent))
				g.FillRectangle (hb, System.Drawing.Rectangle.Inflate (rect, -1, -1));
		}
	}
}
