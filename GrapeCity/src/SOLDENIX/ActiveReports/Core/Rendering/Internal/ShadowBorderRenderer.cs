/*
 * Draws a border side as one flat polygon using the base-class geometry. The color becomes gray
 * unless all four sides match. Left and Top are filled in that color, and Right and Bottom in its
 * DarkenColor shade at factor 0.45.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    class ShadowBorderRenderer : BorderRendererBase, IBorderRenderer
    {
        public override void DrawBorder(BoxStyle pseudoBorderInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide side)
        {
            var width = pseudoBorderInfo.borderWidths[(int)side];
            var color = pseudoBorderInfo.borderColors[(int)side];
            color = pseudoBorderInfo.borderColors.All(x => x.Equals(color)) ? color : Color.Gray;
            var lightColor = BorderPainter.DarkenColor(0.45, color);
            var points = actions[side].Invoke(pseudoBorderInfo, start, end, width);
            using (var brush = canvas.CreateSolidBrush(side == BoxSide.Left || side == BoxSide.Top ? color : lightColor))
            {
                canvas.FillPolygon(brush, points);
            }
        }
    }
}
