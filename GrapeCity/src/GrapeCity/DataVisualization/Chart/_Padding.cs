/*
 * Stores four edge distances for an IPadding and returns them unchanged through both the
 * properties and the _get methods. There is no validation, so negative or zero values pass through
 * exactly as given.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _Padding : IPadding
    {
        private double _leftValue;
        private double _rightValue;
        private double _topValue;
        private double _bottomValue;
        public double _left
        {
            get
            {
                return this._leftValue;
            }
            set
            {
                this._leftValue = value;
            }
        }

        public double _right
        {
            get
            {
                return this._rightValue;
            }
            set
            {
                this._rightValue = value;
            }
        }

        public double _top
        {
            get
            {
                return this._topValue;
            }
            set
            {
                this._topValue = value;
            }
        }

        public double _bottom
        {
            get
            {
                return this._bottomValue;
            }
            set
            {
                this._bottomValue = value;
            }
        }

        /// <summary>
        /// The arguments run left, top, right, bottom, which differs from the left, right, top,
        /// bottom order of the fields. For example, new _Padding(1, 2, 3, 4) gives _top 2 and
        /// _right 3.
        /// </summary>
        public _Padding(double left, double top, double right, double bottom)
        {
            this._left = left;
            this._top = top;
            this._right = right;
            this._bottom = bottom;
        }

        /// <summary>
        /// Each _get method returns the matching property, so its result always agrees with a
        /// direct read or a later write.
        /// </summary>
        public double _getLeft()
        {
            return this._left;
        }

        public double _getTop()
        {
            return this._top;
        }

        public double _getRight()
        {
            return this._right;
        }

        public double _getBottom()
        {
            return this._bottom;
        }
    }
}
