/*
 * Stores four padding values for the left, top, right and bottom sides, readable through either
 * the properties or the _get methods. Both routes read the same fields, and a value written
 * through a property is what the matching _get method returns.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _Padding : IPadding
	{
		private double _leftValue;
		private double _rightValue;
		private double _topValue;
		private double _bottomValue;

        /// <summary>
        /// _left
        /// </summary>
        public double _left
        { get { return this._leftValue; } set { this._leftValue = value; } }
        /// <summary>
        /// _right
        /// </summary>
        public double _right
        { get { return this._rightValue; } set { this._rightValue = value; } }
        /// <summary>
        /// _top
        /// </summary>
        public double _top
        { get { return this._topValue; } set { this._topValue = value; } }
        /// <summary>
        /// _bottom
        /// </summary>
        public double _bottom
        { get { return this._bottomValue; } set { this._bottomValue = value; } }

        /// <summary>
        /// _Padding
        /// </summary>
        public _Padding(double left, double top, double right, double bottom)
		{
			// The constructor takes left, top, right, bottom, which is not the order the fields
			// are declared in; new _Padding(1, 2, 3, 4) gives left 1, top 2, right 3 and bottom 4.
			this._left = left;
			this._top = top;
			this._right = right;
			// No value is checked, so negative or NaN padding is stored as given.
			this._bottom = bottom;
		}
        /// <summary>
        /// _getLeft
        /// </summary>
        public double _getLeft()
		{
			return this._left;
		}
        /// <summary>
        /// _getTop
        /// </summary>
        public double _getTop()
		{
			return this._top;
		}
        /// <summary>
        /// _getRight
        /// </summary>
        public double _getRight()
		{
			return this._right;
		}
        /// <summary>
        /// _getBottom
        /// </summary>
        public double _getBottom()
		{
			return this._bottom;
		}
	}
}
