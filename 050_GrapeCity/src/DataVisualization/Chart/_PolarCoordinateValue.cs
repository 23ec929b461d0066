namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a radial coordinate value.
    /// </summary>
    public class _PolarCoordinateValue : IPolarCoordinateValue
    {
        private double radiusValue;
        private double radianValue;
        /// <summary>
        /// Initializes a new instance of the <see cref="_PolarCoordinateValue"/> class with the specified radius and radian.
        /// </summary>
        /// <param name="radius">The radius.</param>
        /// <param name="radian">The radian.</param>
        public _PolarCoordinateValue(double radius, double radian)
        {
            this._radius = radius;
            this._radian = radian;
        }

        public double _radius
        {
            get
            {
                return this.radiusValue;
            }
            set
            {
                this.radiusValue = value;
            }
        }

        public double _radian
        {
            get
            {
                return this.radianValue;
            }
            set
            {
                this.radianValue = value;
            }
        }

        public IPolarCoordinateValue clone()
        {
            return new _PolarCoordinateValue(this._radius, this._radian);
        }

        /// <summary>
        /// Equality is exact on both fields, with no tolerance, so values differing only by
        /// floating-point rounding compare unequal; a NaN field makes the instance unequal even to
        /// itself.
        /// </summary>
        public bool equalsWith(IPolarCoordinateValue other)
        {
            if (this._radius != other._radius)
            {
                return false;
            }

            return this._radian == other._radian;
        }
    }
}
