using System;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
    /// <summary>
    /// Represents the Range object that defines background color for the room for "Off limits" values, e.g. unsafe zone.
    /// </summary>
    public sealed class Range
    {
        /// <summary>
        /// Element name for value in Sparkline Chart item definition
        /// </summary>
        public const string MinPropertyName = "Min";

        /// <summary>
        /// Element name for value in Sparkline Chart item definition
        /// </summary>
        public const string MaxPropertyName = "Max";

        private double _lowerValue;
        private double _upperValue;
        private FillStyle _backdrop;

        /// <summary>
        /// Initializes a new instance of the Range class
        /// </summary>
        /// <param name="lowValue">lower value</param>
        /// <param name="highValue">higher value</param>
        /// <param name="fillStyle">FillStyle object</param>
        public Range(double lowValue, double highValue, FillStyle fillStyle)
        {
            if (fillStyle == null)
            {
                // A backdrop is required; Backdrop never returns null.
                throw new ArgumentNullException("fillStyle");
            }

            // Bounds are put in order, so Range(10, 2, f) stores Lower 2 and Upper 10; callers may
            // pass them either way round.
            _lowerValue = Math.Min(lowValue, highValue);
            _upperValue = Math.Max(lowValue, highValue);
            _backdrop = fillStyle;
        }

        /// <summary>
        /// Gets flag that indicates whether the Range is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Uses float.Epsilon as the tolerance even though the values are doubles; equal
                // bounds, such as both 0 when Min and Max are unset, count as empty.
                return Math.Abs(_upperValue - _lowerValue) <= float.Epsilon;
            }
        }

        /// <summary>
        /// Gets lower bound of range of "Off limits" values.
        /// </summary>
        public double LowerBound
        {
            get
            {
                return _lowerValue;
            }
        }

        /// <summary>
        /// Gets upper bound of range of "Off limits" values.
        /// </summary>
        public double UpperBound
        {
            get
            {
                return _upperValue;
            }
        }

        /// <summary>
        /// Gets the FillStyle object
        /// </summary>
        public FillStyle Backdrop
        {
            get
            {
                return _backdrop;
            }
        }
    }
}
