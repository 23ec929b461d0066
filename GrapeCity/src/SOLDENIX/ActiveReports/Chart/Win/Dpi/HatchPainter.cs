/*
 * Overlays a 50% hatch of the ControlLight color, transparent between dots, onto a rectangle inset
 * 1 px on each side. The toolbar painters call it to lighten a disabled button.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using Graphics = System.Drawing.Graphics;
	internal static class HatchPainter
	{
		internal static void FillHatchBackground(Graphics graphics, Rectangle bounds)
		{
			using (Brush brush = new HatchBrush(HatchStyle.Percent50,
				SystemColors.ControlLight, Color.Transparent))
			{
				graphics.FillRectangle(brush, Rectangle.Inflate(bounds, -1, -1));
			}
		}
	}
}
