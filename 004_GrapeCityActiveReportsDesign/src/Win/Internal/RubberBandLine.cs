using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a line.
    /// </summary>
    internal sealed class RubberBandLine : IDecorationItem
    {
        private readonly Point _start;

        private readonly Point _end;

        /// <summary>
        /// Initializes a new instance of the <see cref="RubberBandLine"/> class.
        /// </summary>
        /// <param name="start">The starting point.</param>
        /// <param name="end">The ending point.</param>
        public RubberBandLine(Point start, Point end)
        {
            if (BehaviorService.IsShiftPressed)
            {
                int deltaX = System.Math.Abs(end.X - start.X);
                int deltaY = System.Math.Abs(end.Y - start.Y);
                // The longer axis wins; on a tie, including a zero-length drag, the line snaps
                // vertical.
                if (deltaX > deltaY)
                {
                    // Point is a struct, so this changes only the local copy, not the caller's
                    // point.
                    end.Y = start.Y;
                }
                else
                {
                    end.X = start.X;
                }
            }
            _start = start;
            _end = end;
        }

        /// <summary>
        /// Paints the line.
        /// </summary>
        /// <param name="graphics">
        /// An instance of the <see cref="T:System.Drawing.Graphics" /> class.
        /// </param>
        public void PaintImpl(Graphics graphics)
        {
            Pen rubberPen = DecorationStyles.RubberPen;
            graphics.DrawLine(rubberPen, _start, _end);
        }

        public void UpdateScreenArea(IInvalidAreaContainer path)
        {
            Point location = new Point(System.Math.Min(_start.X, _end.X), System.Math.Min(_start.Y, _end.Y));
            // The +1 keeps a horizontal or vertical line at least one pixel thick; for example,
            // (10,5) to (40,5) gives a 31 x 1 rectangle at (10,5).
            Rectangle rectangle = new Rectangle(location, new Size(System.Math.Abs(_start.X - _end.X) + 1, System.Math.Abs(_start.Y - _end.Y) + 1));
            path.AddRectangle(rectangle);
        }
    }
}
