/*
 * Fills one side of a box border as a single mitred polygon built by BorderPainter2. Left and top
 * sides use the border color and right and bottom sides a darker shade of it.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class AltHalfShadeBorderPainter : BorderPainter2, IBorderRenderer
	{
		public override void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			float width = boxInfo.BorderWidths[(int)boxSide];
			Color color = boxInfo.BorderColors[(int)boxSide];
			// If any side's color differs from this side's, all sides draw in gray and its shade.
			color = boxInfo.BorderColors.All((Color c) => c.Equals(color)) ? color : Color.Gray;
			Color color2 = BorderPainter.Darken(0.45, color);
			PointF[] item = actions[boxSide](boxInfo, start, end, width);
			using var brushEx = canvas.CreateSolidBrush((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? color : color2);
			canvas.FillPolygon(brushEx, item);
		}
	}
}
