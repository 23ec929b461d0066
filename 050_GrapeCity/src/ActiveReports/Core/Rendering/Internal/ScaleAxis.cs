/*
 * A numeric chart axis that adds logarithmic and date-time modes, label scaling, and automatic
 * range and tick calculation on top of ChartAxis. Logarithmic mode keeps ActualMin and ActualMax
 * at or above 0.0001, maps values to world positions by their logarithm, and steps ticks by powers
 * of ten through the overridden tick methods. ApplySmartAutoScale takes a data range and, as the
 * AutoScale flags allow, picks a rounded major step, sets the tick steps, widens the bounds to
 * step multiples, and can pick a label format. Labels are divided by LabelScale, or read as OLE
 * Automation dates in date-time mode, before the report's formatting service formats them.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Numeric range slice of an axis.
    /// Additionally provides autoscaling functionality
    /// </summary>
    internal class ScaleAxis : ChartAxis
    {
        private bool logarithmic;

        private bool dateTime;

        /// <summary>
        /// Lowest bound allowed in logarithmic mode; bounds at or below zero are replaced by it
        /// because their logarithm is undefined.
        /// </summary>
        private const double MIN_LOG_VALUE = 0.0001;
        /// <summary>
        /// Determines whether this is logarithmic
        /// </summary>
        public bool IsLogarithmic
        {
            get
            {
                return this.logarithmic;
            }
            set
            {
                this.logarithmic = value;
                // Turning logarithmic mode on also repairs bounds already at or below zero,
                // because the ActualMin and ActualMax setters check only values assigned later.
                if (logarithmic && this.ActualMin <= 0)
                {
                    this.ActualMin = MIN_LOG_VALUE;
                }
                if (logarithmic && this.ActualMax <= 0)
                {
                    this.ActualMax = MIN_LOG_VALUE;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is date time.
        /// </summary>
        /// <value><c>true</c> if this instance is date time; otherwise, <c>false</c>.</value>
        public bool IsDateTime
        {
            get
            {
                return this.dateTime;
            }
            set
            {
                this.dateTime = value;
            }
        }

        /// <summary>
        /// Gets or sets hole that is used in coalescing data.
        /// </summary>
        /// <value>The hole value.</value>
        public override double HoleValue
        {
            get
            {
                // In logarithmic mode with no HoleBase, the hole value becomes 1, whose logarithm
                // is 0, and reading it stores that value in the base.
                if (this.logarithmic && double.IsNaN(HoleBase))
                {
                    return base.HoleValue = 1;
                }
                return base.HoleValue;
            }
            set
            {
                base.HoleValue = value;
            }
        }
        private double labelScale = 1;

        private bool isDisplayScale = true;

        /// <summary>
        /// Gets or sets the label scale.
        /// </summary>
        /// <value>The label scale.</value>
        public double LabelScale
        {
            get
            {
                // Date-time axes are never scaled, so reading returns 1 whatever value was set.
                if (!this.IsDateTime)
                {
                    return this.labelScale;
                }
                return 1;
            }
            set
            {
                // Only exact powers of ten pass: 1000 gives a logarithm of 3, while 500 gives
                // about 2.7 and throws; a negative value gives NaN and also throws.
                double power = Math.Log10(value);
                if (Math.Round(power, 0) != power)
                {
                    throw new ArgumentException("LabelScale should be a whole degree of 10");
                }
                this.labelScale = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is display scale.
        /// </summary>
        /// <value><c>true</c> if this instance is display scale; otherwise, <c>false</c>.</value>
        public bool IsDisplayScale
        {
            get
            {
                // The scale suffix in the title is never shown on date-time axes.
                return !this.IsDateTime && this.isDisplayScale;
            }
            set
            {
                this.isDisplayScale = value;
            }
        }


        /// <summary>
        /// Gets the actual axis minimum.
        /// </summary>
        /// <value>The actual min.</value>
        public override double ActualMin
        {
            get
            {
                return base.ActualMin;
            }
            set
            {
                // In logarithmic mode, a bound at or below zero is stored as 0.0001 instead.
                if (this.IsLogarithmic)
                {
                    if (value <= 0)
                    {
                        base.ActualMin = MIN_LOG_VALUE;
                        return;
                    }
                }
                base.ActualMin = value;
            }
        }

        /// <summary>
        /// Gets the actual axis maximum.
        /// </summary>
        /// <value>The actual max.</value>
        public override double ActualMax
        {
            get
            {
                return base.ActualMax;
            }
            set
            {
                if (this.IsLogarithmic)
                {
                    if (value <= 0)
                    {
                        base.ActualMax = MIN_LOG_VALUE;
                        return;
                    }
                }
                base.ActualMax = value;
            }
        }

        public ScaleAxis(ChartComponent parent, AxisDirection axisDirection) : base(parent, axisDirection) { }

        public override float ToWorldFromValue(double val, bool isClipped)
        {
            if (this.IsLogarithmic)
            {
                if (isClipped)
                {
                    // Clipping clamps the value into [Min, Max], with Min raised to at least the
                    // smallest positive double so the logarithm stays finite.
                    double minValue = System.Math.Max(this.Min, double.Epsilon);
                    double maxValue = System.Math.Max(this.Max, minValue);

                    val = System.Math.Max(minValue, System.Math.Min(val, maxValue));
                }
                float whereOnAxis = 0;

                // Values at or below Min sit at the start of the axis; others take the fraction
                // log(val/Min)/log(Max/Min) of worldScale. With Min 1, Max 1000 and value 10, that
                // fraction is 1/3.
                if (val > this.Min)
                {
                    whereOnAxis = (float)((System.Math.Log(val) - System.Math.Log(this.Min)) / (System.Math.Log(this.Max) - System.Math.Log(this.Min))
                                        * this.worldScale);
                }
                // Reversed axes measure back from WorldEnd.
                if (!this.Reversed)
                {
                    return this.WorldStart + whereOnAxis;
                }
                else
                {
                    return this.WorldEnd - whereOnAxis;
                }
            }
            return base.ToWorldFromValue(val, isClipped);
        }

        /// <summary>
        /// Gets the best label interval.
        /// </summary>
        /// <param name="interval">The interval.</param>
        /// <param name="isCeil">if set to <c>true</c> [is ceil].</param>
        /// <returns></returns>
        private double GetBestLabelInterval(double interval, bool isCeil)
        {
            // Splits the interval into a mantissa in [1,10) times 10^power; 370 gives 3.7 × 10^2.
            int power = (int)Math.Floor(System.Math.Log10(interval));
            double mantessa = interval / Math.Pow(10, power);
            double bestInterval;
            if (!IsLogarithmic)
            {
                // Ceil mode maps the mantissa by these thresholds to 1, 2, 2.5, 5 or 10; 3.7 gives
                // 5, so 370 becomes 500.
                if (isCeil)
                {
                    if (mantessa < 1.5)
                    {
                        bestInterval = 1;
                    }
                    else if (mantessa < 2.5)
                    {
                        bestInterval = 2;
                    }
                    else if (mantessa < 3)
                    {
                        bestInterval = 2.5;
                    }
                    else if (mantessa < 7)
                    {
                        bestInterval = 5;
                    }
                    else
                    {
                        bestInterval = 10;
                    }
                }
                else
                {
                    // Floor mode takes the smallest of 1, 1.5, 2, 2.5, 5 or 10 that is not below
                    // the mantissa; 1.2 gives 1.5 and 3.7 gives 5.
                    if (mantessa <= 1)
                    {
                        bestInterval = 1;
                    }
                    else if (mantessa <= 1.5)
                    {
                        bestInterval = 1.5;
                    }
                    else if (mantessa <= 2)
                    {
                        bestInterval = 2;
                    }
                    else if (mantessa <= 2.5)
                    {
                        bestInterval = 2.5;
                    }
                    else if (mantessa <= 5)
                    {
                        bestInterval = 5;
                    }
                    else
                    {
                        bestInterval = 10;
                    }
                }
            }
            else
            {
                // Logarithmic axes use the power of ten at or below the interval, so 370 gives
                // 100.
                int ideal10Logarithm = GetExponent(interval);
                return Math.Pow(10, ideal10Logarithm);
            }
            return bestInterval * Math.Pow(10, power);
        }

        /// <summary>
        /// Applies the smart auto scale.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        public void ApplySmartAutoScale(double min, double max)
        {
            // Only the parts enabled in the AutoScale flags are recalculated; the others keep
            // their current values.
            AutoScaleType type = AutoScale;

            bool doScaleMin = (type & AutoScaleType.Min) != 0;
            bool doScaleMax = (type & AutoScaleType.Max) != 0;
            bool doScaleMajor = (type & AutoScaleType.MajorTick) != 0;

            double delta = Math.Abs(max - min);
            // With only the max automatic, a fixed min above the data max is pulled down to it;
            // the next check raises a fixed max below the data min in the same way. Both keep the
            // range from being inverted.
            if (!doScaleMin && doScaleMax && this.ActualMin > max)
            {
                this.ActualMin = max;
            }
            if (!doScaleMax && doScaleMin && this.ActualMax < min)
            {
                this.ActualMax = min;
            }
            double majorStep;
            if (doScaleMajor)
            {
                if (doScaleMin && doScaleMax)
                {
                    // The data span is rounded in floor mode, divided over NTicks − 1 gaps, and
                    // rounded again in ceil mode. For data 0..370 with NTicks 6, 370 becomes 500,
                    // then 500/5 = 100 stays 100.
                    if (min < max)
                    {
                        double interval = GetBestLabelInterval(delta, false);
                        majorStep = GetBestLabelInterval(interval / (this.NTicks - 1), true);
                    }
                    else
                    {
                        // When min is not below max, bound scaling is turned off and a fixed span
                        // with step 1 starts one below the value; value 7 with NTicks 6 gives 6 to
                        // 11.
                        doScaleMin = false;
                        doScaleMax = false;
                        majorStep = 1;
                        this.ActualMin = min - majorStep;
                        this.ActualMax = this.ActualMin + majorStep * (this.NTicks - 1);
                    }
                }
                else if (doScaleMax)
                {
                    // With only the max automatic, the span runs from the fixed min to the data
                    // max. If that min is not below the data max, the data span is used, or a step
                    // of 1 for a single value.
                    if (this.ActualMin < max)
                    {
                        double interval = GetBestLabelInterval(max - this.ActualMin, false);
                        majorStep = GetBestLabelInterval(interval / (this.NTicks - 1), true);
                    }
                    else if (delta > 0)
                    {
                        double interval = GetBestLabelInterval(delta, false);
                        majorStep = GetBestLabelInterval(interval / (this.NTicks - 1), true);
                    }
                    else
                    {
                        majorStep = 1;
                    }
                }
                else if (doScaleMin)
                {
                    // Mirror case: the min is automatic and the max is fixed.
                    if (this.ActualMax > min)
                    {
                        double interval = GetBestLabelInterval(this.ActualMax - min, false);
                        majorStep = GetBestLabelInterval(interval / (this.NTicks - 1), true);
                    }
                    else if (delta > 0)
                    {
                        double interval = GetBestLabelInterval(delta, false);
                        majorStep = GetBestLabelInterval(interval / (this.NTicks - 1), true);
                    }
                    else
                    {
                        majorStep = 1;
                    }
                }
                else
                {
                    // With neither bound automatic, the current range is split into NTicks − 1
                    // gaps and rounded in ceil mode, or the step is 1 if the range is empty or
                    // inverted.
                    majorStep = this.ActualMin < this.ActualMax ? GetBestLabelInterval((this.ActualMax - this.ActualMin) / (this.NTicks - 1), true) : 1;
                }
            }
            else
            {
                // The current major step is kept, and it still drives the bound rounding below.
                majorStep = MajorTick.Step;
            }
            // Despite its name, minorStep holds a full major step and is used as the extra margin
            // added to the bounds below. The minor tick step is set separately to a fifth of the
            // major step.
            double minorStep = majorStep;
            if (this.MajorTick != null && (type & AutoScaleType.MajorTick) != 0)
            {
                this.MajorTick.Step = majorStep;
            }
            if (this.MinorTick != null && (type & AutoScaleType.MinorTick) != 0)
            {
                // A major step of 100 gives minor ticks every 20.
                this.MinorTick.Step = majorStep / 5;
            }

            if (doScaleMin && !IsLogarithmic)
            {
                double scalingMin = min;
                // When the data min equals a fixed max, the min is pushed down NTicks − 1 steps so
                // the axis has a span, but not below zero if the data was positive; min 50 with
                // step 10 and NTicks 6 gives 0.
                if (!doScaleMax && scalingMin != 0 && Math.Abs(ActualMax - scalingMin) <= double.Epsilon)
                {
                    bool wasPositive = scalingMin > 0;
                    scalingMin -= (NTicks - 1) * majorStep;
                    if (wasPositive && scalingMin <= 0)
                    {
                        scalingMin = 0;
                    }
                }
                // Rounds down to a multiple of the step. If the result is nonzero and within 10%
                // of the data span from the data min, it moves down one more step. For min 12,
                // step 10 and span 100, the floor is 10, which is within 10, so the min becomes 0.
                ActualMin = Math.Floor(scalingMin / majorStep) * majorStep;
                if (!IsLogarithmic && ActualMin != 0 && Math.Abs(ActualMin - min) <= delta * 0.1)
                    ActualMin = ActualMin - minorStep;
            }

            if (IsLogarithmic && Max > 0)
            {
                // In logarithmic mode the min becomes the power of ten at or below the larger of
                // the data min and the current min. NTicks becomes floor(log10 Max + |log10 Min|),
                // so Min 0.01 and Max 1000 give 5; a result of 1 or less becomes 10.
                this.ActualMin = GetBestLabelInterval(Math.Max(min, this.ActualMin), true);
                double negativeAddition = 0;
                if (Min > 0)
                {
                    negativeAddition = Math.Abs(Math.Log10(Min));
                }
                this.NTicks = (int)Math.Floor(Math.Log10(Max) + negativeAddition);
                this.NTicks = this.NTicks <= 1 ? 10 : this.NTicks;
            }

            if (doScaleMax)
            {
                double scalingMax = max;
                // A max equal to the min is pushed up NTicks − 1 steps so the range is not empty.
                if (Math.Abs(ActualMin - scalingMax) <= double.Epsilon)
                {
                    scalingMax += (NTicks - 1) * majorStep;
                }
                // Rounds up to a multiple of the step and adds a step when the span would be one
                // step or less. It also adds the margin when the result is within 10% of the data
                // span from the data max. For max 370, step 100 and min 0, 400 is within 37, so
                // the max becomes 500.
                ActualMax = Math.Ceiling(scalingMax / majorStep) * majorStep;
                if (Math.Abs(ActualMax - ActualMin) <= majorStep)
                    ActualMax = ActualMax + majorStep;
                if (!IsLogarithmic && Math.Abs(ActualMax - max) <= delta * 0.1)
                    ActualMax = ActualMax + minorStep;
            }

            double power = 1;

            if ((type & AutoScaleType.SmartLabelFormat) != 0 && !IsDateTime)
            {
                // The number of decimals comes from the fractional part of the step, capped at 9.
                // For example, a step of 0.25 gives 2 digits ("0.##"), and a whole-number step gives
                // "0".
                int digits = (int)Math.Max(-Math.Floor(Math.Log10(majorStep % 1 / power)), 0);
                // A digit is added when rounding to the first estimate changes the fraction: 0.25
                // gives an estimate of 1, and Math.Round(0.25, 1) is 0.2, so the count becomes 2.
                if (digits > 0 && Math.Round(majorStep % 1, Math.Min(digits, 9)) != Math.Round(majorStep % 1, 9))
                {
                    digits++;
                }
                StringBuilder format = new StringBuilder("0");
                if (digits > 0)
                {
                    format.Append('.');
                    // At most 9 optional digits are allowed, and '#' drops trailing zeros.
                    format.Append('#', Math.Min(digits, 9));
                }
                LabelFormat = format.ToString();
            }
        }

        protected override void UpdateWorldScale()
        {
            if (this.IsLogarithmic)
            {
                // Logarithmic mode keeps worldScale as the plain world length, because
                // ToWorldFromValue applies the logarithm itself.
                this.worldScale = this.WorldEnd - this.WorldStart;
            }
            else
            {
                base.UpdateWorldScale();
            }
        }

        /// <summary>
        /// Returns label text for a major tick (without padding character).
        /// </summary>
        /// <param name="tickIndex">Index of the tick, starting from 0.</param>
        /// <param name="tickValue">Value for the tick index.</param>
        /// <returns>A string with label text for a major tick (without padding character).</returns>
        protected override string FormatLabel(int tickIndex, double tickValue)
        {
            if (this.IsDateTime)
            {
                // Tick values are read as OLE Automation dates and turned back into DateTime for
                // formatting.
                DateTime date = DateTime.FromOADate(tickValue);
                return FormatValue(date, this.LabelFormat);
            }
            if (this.labelScale != 1)
            {
                if (this.labelScale != 0)
                {
                    // Ticks are shown divided by the scale, so with scale 1000, 25000 is shown as
                    // 25.
                    tickValue /= this.labelScale;
                }
            }
            return FormatValue(tickValue, this.LabelFormat);
        }

        /// <summary>
        /// Gets the title text, with the label scale appended when it is displayed.
        /// </summary>
        /// <returns>The title text.</returns>
        protected override string GetTitleText()
        {
            string s = base.GetTitleText();
            if (this.labelScale != 1)
            {
                if (this.IsDisplayScale)
                {
                    // A title of "Sales" with scale 1000 becomes "Sales, *1000".
                    s = s + ", *" + this.labelScale;
                }
            }
            return s;
        }

        internal override double NextTickValue(double mstep, int itick, double vmajor)
        {
            if (!this.IsLogarithmic)
            {
                return base.NextTickValue(mstep, itick, vmajor);
            }
            // In logarithmic mode, each tick after the first is ten times the step. The first is
            // the power of ten at or below the step, so 0.05 gives 0.01.
            if (itick > 0)
            {
                return mstep * 10;
            }
            int power = GetExponent(mstep);
            return Math.Pow(10, power);
        }

        internal override double AddRounded(double step, double vmajor)
        {
            if (!this.IsLogarithmic)
            {
                return base.AddRounded(step, vmajor);
            }
            // In logarithmic mode, base rounding gets the power of ten at or below the step in
            // place of vmajor; a step of 300 gives 100.
            int power = GetExponent(step);
            return base.AddRounded(step, Math.Pow(10, power));
        }

        internal override double AddTickStep(double step, double vminor)
        {
            if (!this.IsLogarithmic)
            {
                return base.AddTickStep(step, vminor);
            }
            int power = GetExponent(step);
            // Same as above, but with a fifth of that power passed to AddRounded, so a step of 300
            // gives 20.
            return base.AddRounded(step, Math.Pow(10, power) / 5);
        }

        private static int GetExponent(double value)
        {
            // Zero returns exponent 0 because its logarithm would be negative infinity.
            if (value == 0)
            {
                return 0;
            }
            return (int)Math.Floor(System.Math.Log10(value));
        }

        /// <summary>
        /// Formats axis labels.
        /// </summary>
        protected string FormatValue(object data, string formatCode)
        {
            // Null and DBNull format as empty text.
            if (data == null || data is System.DBNull)
            {
                return string.Empty;
            }

            if (data is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError)
            {
                // Expression errors show the localized error message, or empty text when no
                // localization service or message is found.
                return ((ILocalizedTextService)ChartDefinition.ServiceProvider.GetService(typeof(ILocalizedTextService)))?.GetLocalizedText("ExpressionEvaluationErrorMessage") ?? "";
            }

            ITextLayoutService service = (ITextLayoutService)ChartDefinition.ServiceProvider.GetService(typeof(ITextLayoutService));
            if (service == null)
            {
                // Without a text layout service, the value's ToString is returned and formatCode
                // is ignored.
                return data.ToString();
            }
            // The service is narrowed to this chart's report item, and the result must also
            // implement IFormattingService for the cast to succeed.
            service = service.GetTextLayoutService((IReportItem)ChartDefinition.ReportItem);
            return ((IFormattingService)service).Format(data, formatCode);
        }
    }
}
