using GrapeCity.ActiveReports.Chart.Graphics;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Direction = GrapeCity.ActiveReports.Dashboard.Rendering.Bullet.Direction;
    using System;
    using System.Drawing;
    using GrapeCity.ActiveReports.Dashboard.Rendering.Bullet;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Bullet;
    using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

    internal class BulletChartModel
    {
        #region Fields 

        private const int DefaultTicksCount = 6;     // used for computing interval if the latter is not set
        private const float DefaultInterval = 1.0f;     // used for computing interval if range is 0

        private bool _calibrated;

        private double _min;
        private double _max;
        private double _interval;
        private Direction _direction;

        private readonly IBulletChart _chart;
        #endregion

        #region Constructors 


        /// <summary>
        /// Initializes a new instance of the <see cref="BulletChartModel"/> class.
        /// </summary>
        /// <param name="chart">The <see cref="IBulletChart"/> for which the model is created.</param>
        /// <exception cref="System.ArgumentNullException">The chart must be not null.</exception>
        public BulletChartModel(IBulletChart chart)
        {
            if (chart == null)
                throw new ArgumentNullException(nameof(chart));

            _chart = chart;
        }
        #endregion

        #region Public Properties 

        /// <summary>
        /// Returns a value indicating whether the bullet type is <see cref="GrapeCity.ActiveReports.Rendering.Components.Bullet.BulletType.Horizontal"/>.
        /// </summary>
        public bool IsHorizontal => _chart.BulletType == BulletType.Horizontal;

        /// <summary>
        /// Gets the value of the linked <see cref="IBulletChart"/>.
        /// </summary>
        public double Value => _chart.Value;

        /// <summary>
        /// Returns a value indicating whether a value has been assigned to the linked <see cref="IBulletChart"/>
        /// </summary>
        public bool HasValue => _chart.HasValue;

        public double? MarkerValue => _chart.MarkerValue;

        public RangeCollection Ranges => _chart.Ranges;

        /// <summary>
        /// Gets the marker shape for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public MarkerShape MarkerShape => _chart.MarkerShape;

        /// <summary>
        /// Gets the value color for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public Color ValueColor => _chart.ValueColor;

        /// <summary>
        /// Gets the background color of the linked <see cref="IBulletChart"/>.
        /// </summary>
        public Color BackgroundColor => _chart.BackgroundColor;

        /// <summary>
        /// Gets the marker's line style.
        /// </summary>
        public LineStyle MarkerStyle => _chart.MarkerStyle;

        /// <summary>
        /// Derives the scale once, on first read of Min, Max, Interval or Direction. The limits are
        /// fitted around the value and, when present, the marker value; any limit or interval set
        /// on the chart is kept.
        /// </summary>
        private void Calibrate()
        {
            double lowerBound, upperBound;
            if (_chart.MarkerValue.HasValue)
            {
                lowerBound = Math.Min(_chart.Value, _chart.MarkerValue.Value);
                upperBound = Math.Max(_chart.Value, _chart.MarkerValue.Value);
            }
            else
                lowerBound = upperBound = _chart.Value;

            double range = upperBound - lowerBound;

            _min = _chart.Min ?? 0;
            _max = _chart.Max ?? 0;
            _interval = _chart.Interval ?? 0;

            bool computesMin = !_chart.Min.HasValue;
            bool computesMax = !_chart.Max.HasValue;
            bool computesInterval = !_chart.Interval.HasValue;

            // Explicit limits given in reverse order are swapped and flagged Backward, so _min <=
            // _max from here on.
            if (!computesMin && !computesMax && _min > _max)
            {
                _direction = Direction.Backward;
                double temp = _min;
                _min = _max;
                _max = temp;
            }
            else
                _direction = Direction.Forward;

            // With only min fixed, it is clamped so the data still lies above it.
            if (!computesMin && computesMax && _min > upperBound)
                _min = upperBound;

            // With only max fixed, it is clamped so the data still lies below it.
            if (!computesMax && computesMin && _max < lowerBound)
                _max = lowerBound;

            if (computesInterval)
            {
                if (computesMin && computesMax)
                {
                    if (lowerBound < upperBound)
                    {
                        double range2 = RenderHelpers.CalculateNiceNumber(range, false);
                        // The rounded span is split into DefaultTicksCount - 1 nice steps.
                        // Example: span 37 rounds to 50, giving an interval near 10.
                        _interval = RenderHelpers.CalculateNiceNumber(range2 / (DefaultTicksCount - 1), true);
                    }
                    else
                    {
                        // Value and marker coincide, so a fixed window of five unit steps starting
                        // one step below the value is used, and both limits are treated as set.
                        computesMin = computesMax = false;
                        _interval = DefaultInterval;
                        _min = lowerBound - _interval;
                        _max = _min + _interval * (DefaultTicksCount - 1);
                    }
                }
                else if (computesMax)
                {
                    if (_min < upperBound)
                    {
                        double range2 = RenderHelpers.CalculateNiceNumber(upperBound - _min, false);
                        _interval = RenderHelpers.CalculateNiceNumber(range2 / (DefaultTicksCount - 1), true);
                    }
                    else
                    {
                        if (range > 0)
                        {
                            double range2 = RenderHelpers.CalculateNiceNumber(range, false);
                            _interval = RenderHelpers.CalculateNiceNumber(range2 / (DefaultTicksCount - 1), true);
                        }
                        else
                            _interval = DefaultInterval;
                    }
                }
                else if (computesMin)
                {
                    if (_max > lowerBound)
                    {
                        double range2 = RenderHelpers.CalculateNiceNumber(_max - lowerBound, false);
                        _interval = RenderHelpers.CalculateNiceNumber(range2 / (DefaultTicksCount - 1), true);
                    }
                    else
                    {
                        if (range > 0)
                        {
                            double range2 = RenderHelpers.CalculateNiceNumber(range, false);
                            _interval = RenderHelpers.CalculateNiceNumber(range2 / (DefaultTicksCount - 1), true);
                        }
                        else
                            _interval = DefaultInterval;
                    }
                }
                else
                    _interval = _min >= _max ? DefaultInterval : RenderHelpers.CalculateNiceNumber((_max - _min) / (DefaultTicksCount - 1), true);
            }

            // The extra padding step added below or above equals one interval.
            double epsilon = _interval;

            if (computesMin)
            {
                double v0 = lowerBound;

                if (!computesMax) // If max is explicitly set then avoid pushing the lower bound onto it
                {
                    // When the value sits on an explicit max, min drops five intervals below it,
                    // floored at zero when the value was positive.
                    if (v0 != 0 && Math.Abs(_max - v0) <= double.Epsilon)
                    {
                        bool lowPositive = v0 > 0;
                        v0 -= (DefaultTicksCount - 1) * _interval;
                        if (lowPositive && v0 <= 0)  // Don't go negative!
                            v0 = 0;
                    }
                }

                // Adjust the lower bound to be at a division
                _min = Math.Floor(v0 / _interval) * _interval;

                // A floored min within 10% of the data span of the lowest value gets one more step
                // below, unless it is zero.
                if (_min != 0 && Math.Abs(_min - lowerBound) <= range * .1)
                    _min -= epsilon;
            }

            if (computesMax)
            {
                double v1 = upperBound;

                // Prevents a zero-height scale when min already equals the upper bound.
                if (Math.Abs(_min - v1) <= double.Epsilon)
                    v1 += (DefaultTicksCount - 1) * _interval;

                // Adjust the upper bound to be at a division
                _max = Math.Ceiling(v1 / _interval) * _interval;

                // Keeps at least two intervals between the limits.
                if (Math.Abs(_max - _min) <= _interval)
                    _max += _interval;

                //Make sure if the top value is close to the upper bound then add 1 extra step at the top
                if (Math.Abs(_max - upperBound) <= range * .1)
                    _max += epsilon;
            }

            // Set only after all fields are written; the later ranges never recalibrate, so
            // changes on the chart after the first read are not seen.
            _calibrated = true;
        }

        /// <summary>
        /// Gets the min value for the linked <see cref="IBulletChart"/>
        /// </summary>
        public double Min
        {
            get
            {
                if (!_calibrated)
                    Calibrate();
                return _min;
            }
        }

        /// <summary>
        /// Gets the max value for the linked <see cref="IBulletChart"/>
        /// </summary>
        public double Max
        {
            get
            {
                if (!_calibrated)
                    Calibrate();
                return _max;
            }
        }

        /// <summary>
        /// Gets the interval for the linked <see cref="IBulletChart"/>
        /// </summary>
        public double Interval
        {
            get
            {
                if (!_calibrated)
                    Calibrate();
                return _interval;
            }
        }

        /// <summary>
        /// Gets the direction for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public Direction Direction
        {
            get
            {
                if (!_calibrated)
                    Calibrate();
                return _direction;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to show the ticks for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public bool ShowTicks => _chart.TickMark != TickMark.None;

        private static readonly Length DefaultTickLength = new Length("3pt");

        /// <summary>
        /// Gets the length of the ticks for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public Length TickLength => DefaultTickLength;

        /// <summary>
        /// Gets the line style for the ticks for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public LineStyle TickStyle => _chart.TickLineStyle;

        /// <summary>
        /// Gets the way the tick will be positioned for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public TickMark TickMark => _chart.TickMark;

        /// <summary>
        /// Gets a value indicating whether to show the labels for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public bool ShowLabels => _chart.ShowLabels;

        /// <summary>
        /// Gets the format for the labels for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public string LabelFormat
        {
            get
            {
                // Only the default "F0" is replaced. The G precision counts integer digits of the
                // larger limit plus one, plus the decimals needed for 1/100 of the span. Example:
                // 0..1000 gives 3 + 1 + 1, which is "G5". It calibrates first when needed, then
                // reads _min and _max.
                if (_chart.LabelFormat.Equals("F0", StringComparison.InvariantCultureIgnoreCase)) //if user doesn't change default value for `F0`
                {
                    if (!_calibrated)
                        Calibrate();

                    int maxPowOf10 = 0;

                    double v = Math.Abs(_min);
                    if (v > 1)
                        maxPowOf10 = Math.Max(maxPowOf10, (int)Math.Ceiling(Math.Log10(v)));

                    v = Math.Abs(_max);
                    if (v > 1)
                        maxPowOf10 = Math.Max(maxPowOf10, (int)Math.Ceiling(Math.Log10(v)));

                    maxPowOf10++;

                    double step = Math.Abs(_max - _min) / 100.0;
                    int decimalPlaces = step > 0 ? (int)Math.Ceiling(Math.Abs(Math.Log10(step))) : 0;

                    return "G" + (maxPowOf10 + decimalPlaces);
                }
                return _chart.LabelFormat;
            }
        }

        /// <summary>
        /// Gets the style for the labels for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public TextStyle LabelStyle => _chart.LabelStyle;

        /// <summary>
        /// Gets the color for the labels for the linked <see cref="IBulletChart"/>.
        /// </summary>
        public Color LabelColor => _chart.LabelStyle.FontColor;
        #endregion
    }
}
