/*
 * Reuses the two-polygon split from DualToneBorderPainter but swaps the tones. Left and top sides
 * fill the outer half with the base color and the inner half with the darker shade, and right and
 * bottom sides do the reverse. Mixed side colors fall back to gray as in the base class.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DualTonePenBorderPainter : DualToneBorderPainter
	{
		public override void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			float width = boxInfo.BorderWidths[(int)boxSide];
			Color color = boxInfo.BorderColors[(int)boxSide];
			color = boxInfo.BorderColors.All((Color c) => c.Equals(color)) ? color : Color.Gray;
			using PenEx pen = canvas.CreatePen(color);
			Color shade = BorderPainter.Darken(0.45, color);
			pen.Color = ((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? color : shade);
			Tuple<PointF[], PointF[]> tuple = actions[boxSide](boxInfo, start, end, width);
			using (BrushEx firstBrush = canvas.CreateSolidBrush(pen.Color))
			{
				canvas.FillPolygon(firstBrush, tuple.Item1);
			}
			pen.Color = ((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? shade : color);
			using BrushEx secondBrush = canvas.CreateSolidBrush(pen.Color);
			canvas.FillPolygon(secondBrush, tuple.Item2);
		}
	}
}
