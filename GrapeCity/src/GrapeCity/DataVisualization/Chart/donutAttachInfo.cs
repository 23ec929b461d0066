/*
 * Holds the donut geometry that an attachment agent hands out: center, outer and inner radius,
 * start angle and sweep, plus whether the plot swaps its axes and whether x or y is reversed. Each
 * public property reads and writes one private field directly, with no checks, conversion or
 * defaults beyond the field's zero or null. Values are stored exactly as given, so any units or
 * ranges are those of the caller that fills them in. A new instance has a null center until one is
 * set.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class DonutAttachInfo
    {
        private IPoint _center;
        private double _radius;
        public IPoint center
        {
            get
            {
                return this._center;
            }
            set
            {
                this._center = value;
            }
        }
        /// <summary>
        /// Fields sit one property ahead of their use: this one backs innerRadius further down, not
        /// the radius property that follows.
        /// </summary>
        private double _innerRadius;
        /// <summary>
        /// Outer radius; innerRadius holds the hole's radius.
        /// </summary>
        public double radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
            }
        }
        private double _startAngle;
        public double innerRadius
        {
            get
            {
                return this._innerRadius;
            }
            set
            {
                this._innerRadius = value;
            }
        }
        private double _sweep;
        public double startAngle
        {
            get
            {
                return this._startAngle;
            }
            set
            {
                this._startAngle = value;
            }
        }
        private bool _swapAxes;
        public double sweep
        {
            get
            {
                return this._sweep;
            }
            set
            {
                this._sweep = value;
            }
        }
        private bool _xReversed;
        /// <summary>
        /// True when the plot swaps its x and y axes, so readers must use the swapped orientation
        /// when placing items.
        /// </summary>
        public bool swapAxes
        {
            get
            {
                return this._swapAxes;
            }
            set
            {
                this._swapAxes = value;
            }
        }
        private bool _yReversed;
        /// <summary>
        /// Paired with yReversed; each says whether that axis runs in reverse direction on the
        /// plot.
        /// </summary>
        public bool xReversed
        {
            get
            {
                return this._xReversed;
            }
            set
            {
                this._xReversed = value;
            }
        }
        public bool yReversed
        {
            get
            {
                return this._yReversed;
            }
            set
            {
                this._yReversed = value;
            }
        }
    }
}
