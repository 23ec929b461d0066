using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using Point = System.Drawing.Point;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Outline drawn around an item being moved or resized. The rubber-band form uses RubberPen.
    /// </summary>
    internal sealed class DragShadow : IDecorationItem
    {
        private readonly Rectangle _bounds;
        private readonly bool _isRubberBand;

        public DragShadow(Rectangle bounds)
        {
            _bounds = bounds;
        }

        public DragShadow(Rectangle bounds, bool isRubberBand)
        {
            _bounds = bounds;
            _isRubberBand = isRubberBand;
        }

        public void PaintImpl(Graphics graphics)
        {
            var pen = _isRubberBand ? DecorationStyle.RubberPen : DecorationStyle.DecorationPen;
            // Widens the outline by half the pen width, rounded down. A pen width of 3 adds 1 px
            // to the width and height.
            var adjustment = (int)Math.Floor(pen.Width / 2);
            var size = _bounds.Size + new Size(adjustment, adjustment);
            var bounds = new Rectangle(_bounds.Location, size);

            graphics.DrawRectangle(pen, bounds);
        }

        public void UpdateScreenArea(IInvalidAreaContainer invalidAreaContainer)
        {
            var bounds = _bounds;
            // DrawRectangle covers Width + 1 pixels, so the invalidated area grows by one.
            bounds.Width += 1;
            bounds.Height += 1;
            invalidAreaContainer.AddRectangle(bounds);
        }
    }

    internal sealed class LineDecoration : IDecorationItem
    {
        private readonly Point _point1;
        private readonly Point _point2;

        public LineDecoration(Point point1, Point point2)
        {
            // Holding Shift locks the line to the longer axis, and ties go vertical. For example,
            // (0,0)-(10,4) becomes (0,0)-(10,0).
            if (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService.IsShiftPressed)
            {
                var absDeltaX = Math.Abs(point2.X - point1.X);
                var absDeltaY = Math.Abs(point2.Y - point1.Y);
                if (absDeltaX > absDeltaY)
                {
                    point2.Y = point1.Y;
                }
                else
                {
                    point2.X = point1.X;
                }
            }
            _point1 = point1;
            _point2 = point2;
        }

        public void PaintImpl(Graphics graphics)
        {
            var pen = DecorationStyle.RubberPen;
            graphics.DrawLine(pen, _point1, _point2);
        }

        public void UpdateScreenArea(IInvalidAreaContainer invalidAreaContainer)
        {
            var origin = new Point(Math.Min(_point1.X, _point2.X), Math.Min(_point1.Y, _point2.Y));
            // The +1 keeps a horizontal or vertical line from invalidating a zero-size area.
            var bounds = new Rectangle(origin, new Size(Math.Abs(_point1.X - _point2.X) + 1, Math.Abs(_point1.Y - _point2.Y) + 1));
            invalidAreaContainer.AddRectangle(bounds);
        }
    }
}
