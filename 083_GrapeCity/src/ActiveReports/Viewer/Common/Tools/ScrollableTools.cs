using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Tools
{
    /// <summary>
    /// Represents a class for working with scrollable objects.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class ScrollableTools
    {
        /// <summary>
        /// Determines whether the required set of keys leads to a vertical scroll.
        /// </summary>
        /// <param name="keys">
        /// Keyboard keys.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the required set of keys leads to a vertical scroll, <c>false</c> if it doesn't.
        /// </returns>
        public static bool IsVerticalScrollableByKeys(Keys keys)
        {
            // Plain wheel scrolls vertically only with no modifier held; Shift alone scrolls
            // horizontally, and any other combination does neither.
            return keys.Equals(Keys.None);
        }

        /// <summary>
        /// Determines whether the required set of keys leads to a horizontal scroll.
        /// </summary>
        /// <param name="keys">
        /// Keyboard keys.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the required set of keys leads to a horizontal scroll, <c>false</c> if it doesn't.
        /// </returns>
        public static bool IsHorizontalScrollableByKeys(Keys keys)
        {
            return keys.Equals(Keys.Shift);
        }

        /// <summary>
        /// Calculates the coordinates of the point to be shifted.
        /// </summary>
        /// <param name="sourcePoint">
        /// Source coordinates point.
        /// </param>
        /// <param name="delta">
        /// A signed count, that indicates the amount that the mouse wheel has been rotated.
        /// </param>
        /// <param name="font">
        /// Font for calculation.
        /// </param>
        /// <param name="vertical">
        /// if set to <c>true</c> calculates vertical shift.
        /// </param>
        /// <returns>
        /// Coordinates point to be shifted.
        /// </returns>
        public static Point CalculateScrollPoint(Point sourcePoint, int delta, Font font, bool vertical = false)
        {
            if (font is null)
                return sourcePoint;

            if (vertical)
            {
                // Only the chosen axis moves; the other coordinate is returned unchanged.
                int newYCoord = CalculateScrollCoordinate(sourcePoint.Y, delta, font);
                return new Point(
                    sourcePoint.X,
                    newYCoord);
            }

            return new Point(
                CalculateScrollCoordinate(sourcePoint.X, delta, font),
                sourcePoint.Y);
        }

        /// <summary>
        /// Calculates the coordinate point to be shifted.
        /// </summary>
        /// <param name="sourceCoordinate">
        /// Source coodinate.
        /// </param>
        /// <param name="delta">
        /// A signed count of the number of detents the mouse wheel has rotated.
        /// </param>
        /// <param name="font">
        /// font for calculation.
        /// </param>
        /// <returns>
        /// Coordinate to be shifted.
        /// </returns>
        public static int CalculateScrollCoordinate(int sourceCoordinate, int delta, Font font)
        {
            if (font is null)
                return sourceCoordinate;

            int lineToMove = CalculateNumberLineToMove(delta);
            if (lineToMove == 0)
                return sourceCoordinate;

            // The step is one font line per scrolled line: with 3 wheel lines and a 15 px font,
            // one notch (delta 120) moves 45 px.
            return sourceCoordinate + lineToMove * font.Height;
        }

        /// <summary>
        /// Calculates the number of lines to move.
        /// </summary>
        /// <param name="delta">
        /// A signed count of the number of detents the mouse wheel has rotated.
        /// </param>
        /// <returns>
        /// The number of lines to move.
        /// </returns>
        public static int CalculateNumberLineToMove(int delta)
        {
            // Integer division by 120, one standard wheel notch, drops partial notches, so delta
            // 60 gives 0 lines and delta -240 with 3 lines gives -6.
            return (delta / 120) * SystemInformation.MouseWheelScrollLines;
        }
    }
}
