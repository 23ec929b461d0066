/*
 * Holds the point views before and after one segment, set only by the constructor since both
 * setters are private, and treats two segments as equal when both views are the same instances.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ShapeSegment : IShapeSegment, IEquatable<IShapeSegment>
    {
        private ICartesianPointView _prevView;
        public ICartesianPointView _prev
        {
            get
            {
                return this._prevView;
            }
            private set
            {
                this._prevView = value;
            }
        }

        private ICartesianPointView _nextView;
        public ICartesianPointView _next
        {
            get
            {
                return this._nextView;
            }
            private set
            {
                this._nextView = value;
            }
        }

        public _ShapeSegment(ICartesianPointView prev, ICartesianPointView next)
        {
            this._prev = prev;
            this._next = next;
        }

        public bool equalsWith(IShapeSegment other)
        {
            if (other == null)
            {
                return false;
            }
            // The views are typed as an interface, so == compares references: distinct views with
            // equal coordinates do not match.
            if (this._prev == other._prev && this._next == other._next)
            {
                return true;
            }
            return false;
        }
    }
}
