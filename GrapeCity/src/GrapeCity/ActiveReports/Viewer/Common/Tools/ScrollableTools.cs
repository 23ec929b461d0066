using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Tools
{
    /// <summary>
    /// Provides logic used to field calculations for scrollable controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ScrollableTools
    {
        /// <summary>
        /// Indicates if mouse wheel rotation is enabled for vertical scrolling.
        /// </summary>
        public static bool IsVerticalScrollableByKeys(Keys keys)
        {
            // Vertical wheel scrolling applies only when no modifier key is held; any combination,
            // Shift included, returns false.
            return keys == Keys.None;
        }

        /// <summary>
        /// Indicates if mouse wheel rotation is enabled for horizontal scrolling.
        /// </summary>
        public static bool IsHorizontalScrollableByKeys(Keys keys)
        {
            // Horizontal scrolling needs exactly Shift; Shift together with Control returns false.
            return keys == Keys.Shift;
        }

        /// <summary>
        /// Calculates location that is used to scroll to using mouse wheel.
        /// </summary>
        public static Point CalculateScrollPoint(Point sourcePoint, int delta, Font font, bool vertical = false)
        {
            // Without a font there is no line height, so the point is returned unchanged.
            if (font == null)
            {
                return sourcePoint;
            }

            // Only the chosen axis moves; the other coordinate is kept as it is.
            if (vertical)
            {
                var desiredY = CalculateScrollCoordinate(sourcePoint.Y, delta, font);
                return new Point(sourcePoint.X, desiredY);
            }

            var desiredX = CalculateScrollCoordinate(sourcePoint.X, delta, font);
            return new Point(desiredX, sourcePoint.Y);
        }

        /// <summary>
        /// Calculates coordinate that is used to scroll to using mouse wheel.
        /// The calculation based on the system settings that decides the number of lines to scroll after mouse wheel rotation.
        /// </summary>
        public static int CalculateScrollCoordinate(int sourceCoordinate, int delta, Font font)
        {
            if (font == null)
            {
                return sourceCoordinate;
            }

            var numberLineToMove = CalculateNumberLineToMove(delta);
            if (numberLineToMove == 0)
            {
                return sourceCoordinate;
            }

            // Offset is lines times font height; for example, 3 lines at a 15-pixel font moves 45
            // pixels from the source.
            return sourceCoordinate + (numberLineToMove * font.Height);
        }

        /// <summary>
        /// Calculates number lines to move for next scroll operation based on the system settings and delta value.
        /// </summary>
        public static int CalculateNumberLineToMove(int delta)
        {
            //each increment or decrement of a mouse wheel are defined as 120 multiple.
            return delta / 120 * SystemInformation.MouseWheelScrollLines;
        }
    }
}
