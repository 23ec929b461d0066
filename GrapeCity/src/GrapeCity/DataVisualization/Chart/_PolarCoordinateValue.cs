/*
 * Holds a point in polar form as a radius and an angle in radians, with copying and value
 * comparison.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PolarCoordinateValue : IPolarCoordinateValue
    {
        public _PolarCoordinateValue(double radius, double radian)
        {
            _radius = radius;
            _radian = radian;
        }

        public double _radius { get; set; }
        public double _radian { get; set; }
        public IPolarCoordinateValue clone()
        {
            return new _PolarCoordinateValue(_radius, _radian);
        }
        /// <summary>
        /// Both parts are checked with exact double equality, so points that differ only by
        /// rounding count as unequal.
        /// </summary>
        public bool equalsWith(IPolarCoordinateValue other)
        {
            if (_radius == other._radius
                && _radian == other._radian)
            {
                return true;
            }
            return false;
        }
    }
}
