using System;
using System.Drawing;
using GrapeCity.ActiveReports.Dashboard.Rendering.Bullet;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    // Helper class for calculating Min, Max, Interval etc
    /// <exclude/>
    internal class BulletChartScale
    {
        #region Private members

        private const int DefaultTicksCount = 6;
        private const float DefaultInterval = 1f;
        private bool isCalculated;
        private double minValue;
        private double maxValue;
        private double tickInterval;
        private Direction direction;
        private readonly IBulletChart bulletChart;
        #endregion

        #region Constructors

        /// <summary>
        /// Throws on a null chart, so every later read of bulletChart can assume it is set.
        /// </summary>
        public BulletChartScale(IBulletChart chart)
        {
            if (chart == null)
            {
                throw new ArgumentNullException("chart");
            }

            bulletChart = chart;
        }
        #endregion

        #region Public members
        #region Chart

        /// <summary>
        /// Gets state of the type of chart.
        /// </summary>
        public bool IsHorizontal
        {
            get { return bulletChart.BulletType == BulletType.Horizontal; }
        }

        /// <summary>
        /// Gets the value that should be represented on the chart.
        /// </summary>
        public double Value
        {
            get { return bulletChart.Value; }
        }

        /// <summary>
        /// Gets flag indicating if a value has been assigned.
        /// </summary>
        public bool HasValue
        {
            get { return bulletChart.HasValue; }
        }

        /// <summary>
        /// Gets the value that should be represented by the Marker.
        /// </summary>
        public double? MarkerValue
        {
            get { return bulletChart.MarkerValue; }
        }

        /// <summary>
        /// Gets the collection of Ranges that provide different background shading for the bullet chart.
        /// </summary>
        public RangeCollection Ranges
        {
            get { return bulletChart.Ranges; }
        }

        /// <summary>
        /// Gets the type of the Marker that is displayed.
        /// </summary>
        public MarkerShape MarkerShape
        {
            get { return bulletChart.MarkerShape; }
        }

        /// <summary>
        /// Gets the color of the bullet value bar.
        /// </summary>
        public Color ValueColor
        {
            get { return bulletChart.ValueColor; }
        }

        /// <summary>
        /// Gets the color of the chart background.
        /// </summary>
        public Color BackgroundColor
        {
            get { return bulletChart.BackgroundColor; }
        }

        /// <summary>
        /// Gets the style of the marker line.
        /// </summary>
        public LineStyle MarkerStyle
        {
            get { return bulletChart.MarkerStyle; }
        }

        /// <summary>
        /// Computes min, max, interval and direction once; the four public getters call it lazily
        /// and cache through isCalculated. Explicit Min/Max/Interval on the chart win; only the
        /// missing ones are derived from the value and marker.
        /// </summary>
        private void CalculateScale()
        {
            double lowValue, highValue;
            // The data span covers both the value and the marker, so an auto scale always leaves
            // room for the target.
            if (bulletChart.MarkerValue.HasValue)
            {
                lowValue = Math.Min(bulletChart.Value, bulletChart.MarkerValue.Value);
                highValue = Math.Max(bulletChart.Value, bulletChart.MarkerValue.Value);
            }
            else
            {
                lowValue = highValue = bulletChart.Value;
            }

            double valueRange = highValue - lowValue;
            minValue = bulletChart.Min ?? 0;
            maxValue = bulletChart.Max ?? 0;
            tickInterval = bulletChart.Interval ?? 0;
            bool autoMin, autoMax, autoInterval;
            autoMin = !bulletChart.Min.HasValue;
            autoMax = !bulletChart.Max.HasValue;
            autoInterval = !bulletChart.Interval.HasValue;
            // Direction turns Backward only when both Min and Max are given with Min greater than
            // Max; the pair is then swapped so minValue <= maxValue holds from here on.
            if ((autoMin || autoMax) || (minValue <= maxValue))
            {
                direction = Direction.Forward;
            }
            else
            {
                direction = Direction.Backward;
                var temp = minValue;
                minValue = maxValue;
                maxValue = temp;
            }

            // A fixed Min above all data with an auto Max is pulled down to the highest data
            // value, so the axis still reaches the data.
            if (!autoMin && autoMax && minValue > highValue)
            {
                minValue = highValue;
            }

            if (!autoMax && autoMin && maxValue < lowValue)
            {
                maxValue = lowValue;
            }

            // An auto interval rounds the span to a nice number and divides by five, aiming for
            // about five intervals (six ticks).
            if (autoInterval)
            {
                if (autoMin && autoMax)
                {
                    if (lowValue < highValue)
                    {
                        double niceRange = ReportRenderHelpers.CalculateNiceNumber(valueRange, false);
                        tickInterval = ReportRenderHelpers.CalculateNiceNumber(niceRange / 5.0, true);
                    }
                    else
                    {
                        // Value and marker are equal (or no marker), so there is no span to scale
                        // from; a fixed window of five unit steps is built instead. With value 7:
                        // min 6, max 11, interval 1. Clearing autoMin/autoMax keeps the code below
                        // from reshaping it.
                        autoMin = autoMax = false;
                        tickInterval = 1;
                        minValue = lowValue - tickInterval;
                        maxValue = minValue + 5 * tickInterval;
                    }
                }
                else if (autoMax)
                {
                    if (minValue < highValue)
                    {
                        double niceRange = ReportRenderHelpers.CalculateNiceNumber(highValue - minValue, false);
                        tickInterval = ReportRenderHelpers.CalculateNiceNumber(niceRange / 5.0, true);
                    }
                    else if (valueRange > 0)
                    {
                        double niceRange = ReportRenderHelpers.CalculateNiceNumber(valueRange, false);
                        tickInterval = ReportRenderHelpers.CalculateNiceNumber(niceRange / 5.0, true);
                    }
                    else
                    {
                        // The fixed Min is at or above the data and the data span is zero, so one
                        // unit is used to avoid a zero interval.
                        tickInterval = 1;
                    }
                }
                else if (autoMin)
                {
                    if (maxValue > lowValue)
                    {
                        double niceRange = ReportRenderHelpers.CalculateNiceNumber(maxValue - lowValue, false);
                        tickInterval = ReportRenderHelpers.CalculateNiceNumber(niceRange / 5.0, true);
                    }
                    else if (valueRange > 0)
                    {
                        double niceRange = ReportRenderHelpers.CalculateNiceNumber(valueRange, false);
                        tickInterval = ReportRenderHelpers.CalculateNiceNumber(niceRange / 5.0, true);
                    }
                    else
                    {
                        tickInterval = 1;
                    }
                }
                else
                {
                    // Both bounds given: the interval is a nice fifth of their distance, or 1 when
                    // they are equal.
                    tickInterval = minValue < maxValue ? ReportRenderHelpers.CalculateNiceNumber((maxValue - minValue) / 5, true) : 1;
                }
            }

            // Keeps the interval for the padding steps below.
            double step = tickInterval;
            if (autoMin)
            {
                double start = lowValue;
                // With a fixed Max equal to the data, starting at the data would give an empty
                // axis, so the start is moved five intervals lower, but not below zero when the
                // data is positive.
                if (!autoMax && start != 0 && Math.Abs(maxValue - start) <= double.Epsilon)
                {
                    var isPositive = start > 0;
                    start -= 5 * tickInterval;
                    if (isPositive)
                    {
                        if (start <= 0) start = 0;
                    }
                }

                // Rounds down to a multiple of the interval. Example: low 23, interval 5 gives 20;
                // 20 is within 10% of a span of 30, so one more step gives 15.
                minValue = Math.Floor(start / tickInterval) * tickInterval;
                if (minValue != 0 && (Math.Abs(minValue - lowValue) <= valueRange * 0.1))
                {
                    minValue = minValue - step;
                }
            }

            if (autoMax)
            {
                double end = highValue;
                // If min ended up equal to the data high, five intervals are added so the axis has
                // length.
                if (Math.Abs(minValue - end) <= double.Epsilon)
                {
                    end += 5 * tickInterval;
                }

                maxValue = Math.Ceiling(end / tickInterval) * tickInterval;
                // Guarantees at least two intervals between min and max.
                if (Math.Abs(maxValue - minValue) <= tickInterval) maxValue = maxValue + tickInterval;

                // Adds a step when the data high sits within 10% of the span from max, leaving
                // headroom at the end.
                if (Math.Abs(maxValue - highValue) <= valueRange * 0.1) maxValue = maxValue + step;
            }

            isCalculated = true;
        }

        /// <summary>
        /// Gets the minimum value of the axis scale.
        /// </summary>
        public double Min
        {
            get
            {
                if (!isCalculated)
                {
                    CalculateScale();
                }

                return minValue;
            }
        }

        /// <summary>
        /// Gets the maximum value of the axis scale.
        /// </summary>
        public double Max
        {
            get
            {
                if (!isCalculated)
                {
                    CalculateScale();
                }

                return maxValue;
            }
        }

        /// <summary>
        /// Gets the interval between ticks of the axis scale.
        /// </summary>
        public double Interval
        {
            get
            {
                if (!isCalculated)
                {
                    CalculateScale();
                }

                return tickInterval;
            }
        }

        /// <summary>
        /// Gets the ticks progress direction.
        /// </summary>
        public Direction Direction
        {
            get
            {
                if (!isCalculated)
                {
                    CalculateScale();
                }

                return direction;
            }
        }
        #endregion

        #region TickMarks
        /// <summary>
        /// Gets flag indicating whether the ticks should be shown.
        /// </summary>
        public bool ShowTicks
        {
            get { return (bulletChart.TickMark != TickMark.None); }
        }

        /// <summary>
        /// Gets the length of each tick mark.
        /// </summary>
        public PageReportModel.Length TickLength
        {
            get { return DefaultTickLength; }
        }

        /// <summary>
        /// Gets the style of tick lines.
        /// </summary>
        public LineStyle TickStyle
        {
            get { return bulletChart.TickLineStyle; }
        }

        /// <summary>
        /// Gets the type of tick marks.
        /// </summary>
        public TickMark TickMark
        {
            get { return bulletChart.TickMark; }
        }
        #endregion

        #region Labels
        /// <summary>
        /// Gets flag indicating whether the ticks labels should be shown next to main ticks.
        /// </summary>
        public bool ShowLabels
        {
            get { return bulletChart.ShowLabels; }
        }

        /// <summary>
        /// Gets the format string that is applied to the value labels displayed next to the ticks.
        /// </summary>
        public string LabelFormat
        {
            get
            {
                // F0 is replaced by a G format whose precision covers the integer digits of the
                // larger bound plus enough decimals for one hundredth of the range. Example: min
                // 0, max 250: ceil(log10 250)=3, +1 gives 4; range/100 = 2.5, ceil(|log10 2.5|)=1;
                // result "G5".
                if (bulletChart.LabelFormat.Equals("F0", StringComparison.InvariantCultureIgnoreCase))
                {
                    int integerPrecision = 0;
                    // Reads the cached fields directly, so Min or Max must have been read first or
                    // the bounds are still zero.
                    double absValue = Math.Abs(minValue);
                    if (absValue > 1)
                        integerPrecision = Math.Max(integerPrecision, (int)Math.Ceiling(Math.Log10(absValue)));
                    absValue = Math.Abs(maxValue);
                    if (absValue > 1)
                        integerPrecision = Math.Max(integerPrecision, (int)Math.Ceiling(Math.Log10(absValue)));
                    integerPrecision++;
                    double interval = Math.Abs(maxValue - minValue) / 100;
                    var decimalPrecision = interval > 0 ? (int)Math.Ceiling(Math.Abs(Math.Log10(interval))) : 0;
                    return "G" + (integerPrecision + decimalPrecision);
                }
                return bulletChart.LabelFormat;
            }
        }

        /// <summary>
        /// Gets the text style of the labels applied next to ticks.
        /// </summary>
        public TextStyle LabelStyle
        {
            get { return bulletChart.LabelStyle; }
        }

        /// <summary>
        /// Gets the color of the labels displayed next to main ticks.
        /// </summary>
        public Color LabelColor
        {
            get { return bulletChart.LabelStyle.FontColor; }
        }
        #endregion
        #endregion

        private static readonly PageReportModel.Length DefaultTickLength = new PageReportModel.Length("3pt");
    }
}
