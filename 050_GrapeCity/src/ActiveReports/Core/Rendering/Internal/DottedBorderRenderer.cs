/*
 * Draws one border side as a dotted line with round dash caps. It otherwise matches the dashed
 * renderer, including the inherited table that shifts the line inside the box by half its width.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DottedBorderRenderer : DashedBorderRenderer
	{
		public override void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			var lineWidth = boxInfo.BorderWidths[(int)boxSide];
			var lineColor = boxInfo.BorderColors[(int)boxSide];
			using (var pen = canvas.CreatePen(lineColor))
			{
				pen.DashStyle = PenStyleEx.Dot;
				pen.DashCap = DashCap.Round;
				pen.Width = lineWidth;
				var result = actions[boxSide](start, end, lineWidth);
				canvas.DrawLine(pen, result.Item1, result.Item2);
			}
		}
	}
}
