/*
 * Draws a border side as one flat polygon using the base-class geometry, with gray used when the
 * four side colors differ. Left and Top are filled in the DarkenColor shade and Right and Bottom
 * in the base color, the reverse of the shadow renderer.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    class SolidBorderRenderer : BorderRendererBase
    {
        public override void DrawBorder(BoxStyle pseudoBorderInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide side)
        {
            var width = pseudoBorderInfo.borderWidths[(int)side];
            var color = pseudoBorderInfo.borderColors[(int)side];
            color = pseudoBorderInfo.borderColors.All(x => x.Equals(color)) ? color : Color.Gray;
            var lightColor = BorderPainter.DarkenColor(0.45, color);
            var points = actions[side].Invoke(pseudoBorderInfo, start, end, width);
            using (var brush = canvas.CreateSolidBrush(side == BoxSide.Left || side == BoxSide.Top ? lightColor : color))
            {
                canvas.FillPolygon(brush, points);
            }
        }
    }
}
