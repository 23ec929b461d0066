/*
 * Draws a border side with the bevel renderer's two-half geometry but with the shades reversed.
 * Left and Top fill the Item1 half in the base color and Item2 in the darker shade, and Right and
 * Bottom do the opposite. Gray still replaces the color when the four sides differ.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    class InsetBorderRenderer : BevelBorderRenderer
    {
        public override void DrawBorder(BoxStyle pseudoBorderInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide side)
        {
            var width = pseudoBorderInfo.borderWidths[(int)side];
            var color = pseudoBorderInfo.borderColors[(int)side];
            color = pseudoBorderInfo.borderColors.All(x => x.Equals(color)) ? color : Color.Gray;
            using (var pen = canvas.CreatePen(color))
            {
                // lightColor holds the DarkenColor result at factor 0.45, the same shade the bevel
                // renderer uses.
                var lightColor = BorderPainter.DarkenColor(0.45, color);
                pen.Color = side == BoxSide.Left || side == BoxSide.Top ? color : lightColor;
                var points = actions[side].Invoke(pseudoBorderInfo, start, end, width);
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    canvas.FillPolygon(brush, points.Item1);
                }

                pen.Color = side == BoxSide.Left || side == BoxSide.Top ? lightColor : color;
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    canvas.FillPolygon(brush, points.Item2);
                }
            }
        }
    }
}
