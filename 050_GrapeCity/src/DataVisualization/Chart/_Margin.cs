/*
 * Holds four independent margin distances as mutable doubles behind the IMargin properties, with
 * no validation or clamping of the values.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _Margin : IMargin
    {
        private double _left, _top, _right, _bottom;
            
        public double left
        {
            get { return _left; }
            set { _left = value; }
        }

        public double top
        {
            get { return _top; }
            set { _top = value; }
        }

        public double right
        {
            get { return _right; }
            set { _right = value; }
        }

        public double bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        /// <summary>
        /// Assigns through the properties, so any value, including a negative one, is stored
        /// exactly as given.
        /// </summary>
        public _Margin(double left, double top, double right, double bottom) {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
       
    }
}
