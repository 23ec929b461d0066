/*
 * Compares two rectangles field by field, delegating each of left, top, width and height to a
 * pixel-round number comparer chosen at construction.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RectanglePixelRoundEqualityComparer : IEqualityComparer<IRectangle>
    {
        private readonly IEqualityComparer<double?> _pixelRoundNumberEqualityComparer;

        public _RectanglePixelRoundEqualityComparer(double? precision = null)
        {
            // A null precision reuses the shared default number comparer; any other value builds a
            // new one with that precision.
            this._pixelRoundNumberEqualityComparer = precision == null ? _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer : new _NumberPixelRoundEqualityComparer(precision);
        }

        public static readonly IEqualityComparer<IRectangle> _rectanglePixelRoundEqualityComparer = new _RectanglePixelRoundEqualityComparer();

        public bool _equalsWith(IRectangle a, IRectangle b)
        {
            // Two null rectangles count as equal, while exactly one null counts as unequal.
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            // Checks left, top, width, then height, returning false at the first field that
            // differs.
            if (!this._pixelRoundNumberEqualityComparer._equalsWith(a.left, b.left))
            {
                return false;
            }

            if (!this._pixelRoundNumberEqualityComparer._equalsWith(a.top, b.top))
            {
                return false;
            }

            if (!this._pixelRoundNumberEqualityComparer._equalsWith(a.width, b.width))
            {
                return false;
            }

            return this._pixelRoundNumberEqualityComparer._equalsWith(a.height, b.height);
        }
    }
}
