/*
 * Holds a mutable pair of double coordinates. The setters check incoming values, and the class
 * offers copy and value-equality helpers.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class Point : IPoint
    {
        private double _x;
        private double _y;

        /// <summary>
        /// The constructor writes the fields directly, so it skips the setter checks.
        /// </summary>
        public Point(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double x
        {
            get => _x;
            set
            {
                // A value is rejected unless it reports type "number" and is not NaN, and the
                // value goes into the error.
                if (Functions.TypeOf(value) != "number" || Functions.isNaN(value))
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, new object[] { value });

                // Assigning the same value returns early without writing the field.
                if (_x == value)
                    return;

                _x = value;
            }
        }

        public double y
        {
            get => _y;
            set
            {
                if (Functions.TypeOf(value) != "number")
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, new object[] { value });

                if (_y == value)
                    return;

                _y = value;
            }
        }

        public IPoint clone()
        {
            return new Point(x, y);
        }

        /// <summary>
        /// Returns true only when both coordinates match under plain double comparison.
        /// </summary>
        public bool equalsWith(IPoint other)
        {
            if (x != other.x)
                return false;
            if (y != other.y)
                return false;

            return true;
        }
    }
}
