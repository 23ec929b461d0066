/*
 * Fills each border side as one mitred polygon from BorderPainter2. It uses a darker shade on the
 * left and top sides and the base color on the right and bottom, the reverse of
 * AltHalfShadeBorderPainter.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class HalfShadeBorderPainter : BorderPainter2
	{
		public override void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide boxSide)
		{
			float width = boxInfo.BorderWidths[(int)boxSide];
			Color color = boxInfo.BorderColors[(int)boxSide];
			// Mixed side colors make every side gray.
			color = boxInfo.BorderColors.All((Color c) => c.Equals(color)) ? color : Color.Gray;
			Color color2 = BorderPainter.Darken(0.45, color);
			PointF[] item = actions[boxSide](boxInfo, start, end, width);
			using var brushEx = canvas.CreateSolidBrush((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? color2 : color);
			canvas.FillPolygon(brushEx, item);
		}
	}
}
