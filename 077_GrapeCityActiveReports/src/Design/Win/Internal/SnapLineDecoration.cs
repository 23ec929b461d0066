/*
 * Draws a single snap line between two display points as a decoration item and reports the screen
 * area it covers so that area can be invalidated. The pen depends on the snap line type: control
 * lines use the decoration color at width 2, and other types use a color derived from the
 * background color. A new pen is created for each paint and disposed after drawing.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SnapLineDecoration : IDecorationItem
    {
        private readonly Point _start;
        private readonly Point _end;
        private readonly SnapLineType _type;
        private readonly Color _bgColor;

        public SnapLineDecoration(SnapLineType type, Point start, Point end, Color bgColor)
        {
            _type = type;
            _start = start;
            _end = end;
            _bgColor = bgColor;
        }
        
        /// <summary>
        /// The using block disposes the pen after the single DrawLine call.
        /// </summary>
        public void PaintImpl(Graphics g)
        {
            using (var pen = CreateSnapLinePen(_type, _bgColor))
            {
                g.DrawLine(pen, _start, _end);
            }
        }

        /// <summary>
        /// Builds the bounding rectangle whichever way the line runs. Example: start (50,20) and
        /// end (10,20) give a width of 40, so the top-left moves to (10,20). That makes a 40 by 0
        /// rectangle, which inflates to 42 by 2 at (9,19).
        /// </summary>
        public void UpdateScreenArea(IInvalidAreaContainer invalidArea)
        {
            var topLeft = _start;
            var width = _start.X - _end.X;
            var height = _start.Y - _end.Y;

            if (width > 0)
            {
                topLeft.X -= width;
            }

            if (height > 0)
            {
                topLeft.Y -= height;
            }
            
            var rect = new Rectangle(topLeft, new Size(Math.Abs(width), Math.Abs(height)));
            // Inflating by one on every side gives a horizontal or vertical line a non-empty area
            // and covers the 2-pixel pen.
            rect.Inflate(1, 1);
            invalidArea.AddRectangle(rect);
        }

        private static Pen CreateSnapLinePen(SnapLineType type, Color bgColor)
        {
            if(type == SnapLineType.Control)
            {
                return new Pen(DecorationStyles.DecorationColor, 2);
            }
            return new Pen(DecorationStyles.GetBoundsSnapLineColor(bgColor));
        }

        /// <summary>
        /// Shows only the end points, not the type or color.
        /// </summary>
        public override string ToString()
        {
            return $"[start:{_start} end:{_end}]";
        }
    }
}
