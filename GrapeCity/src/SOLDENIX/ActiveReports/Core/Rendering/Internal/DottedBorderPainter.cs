/*
 * Draws one border side as a dotted line with round dash caps and otherwise works like
 * DashedBorderPainter: width and color come from the side's BoxStyle entries, and the inherited
 * actions table moves the line inward by half the width so the stroke stays inside the box.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Class responsible for drawing dotted borders
    /// </summary>
    internal class DottedBorderPainter : DashedBorderPainter
    {
        public override void DrawBorder(BoxStyle box, PointF p1, PointF p2, IDrawingCanvas canvas, BoxSide boxSide)
        {
            var lineWidth = box.borderWidths[(int)boxSide];
            var color = box.borderColors[(int)boxSide];
            using (var pen = canvas.CreatePen(color))
            {
                pen.DashStyle = PenStyleEx.Dot;
                pen.DashCap = DashCap.Round;
                pen.Width = lineWidth;

                var vertices = DashedBorderPainter.actions[boxSide](p1, p2, lineWidth);
                canvas.DrawLine(pen, vertices.Item1, vertices.Item2);
            }
        }
    }
}
