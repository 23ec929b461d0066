using System;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class LogarithmicAxis : Axis2
	{
		/// <summary>
		/// Returns a value indicating whether logarithmic scaling is on for this axis
		/// </summary>
		public bool IsLogarithmic
		{
			get
			{
				return isLogarithmic;
			}
			set
			{
				isLogarithmic = value;
				// reset invalid axis limits
				if (isLogarithmic && ActualMin <= 0)
				{
					ActualMin = MIN_LOG_VALUE;
				}
				if (isLogarithmic && ActualMax <= 0)
				{
					ActualMax = MIN_LOG_VALUE;
				}
			}
		}

		/// <summary>
		/// Returns a value indicating whether this instance is used to display datetime values
		/// </summary>
		public bool IsDateTime
		{
			get
			{
				return isDateTime;
			}
			set
			{
				isDateTime = value;
			}
		}

		public override double HoleValue
		{
			get
			{
				// A log axis has no zero, so an unset (NaN) hole value falls back to 1, whose log
				// is 0. This getter also stores that 1 in the base value.
				if (isLogarithmic && double.IsNaN(HoleRawValue))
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

		/// <summary>
		/// Gets/sets a value indicating a multiplier applied to a value being rendered
		/// before it is formatted to display as a label, and should be an integral
		/// power of 10
		/// </summary>
		public double LabelScale
		{
			get
			{
				return IsDateTime ? 1 : labelScale;
			}
			set
			{
				// Math.Log10 of zero gives negative infinity and of a negative value gives NaN;
				// neither equals its rounded self, so zero and negatives throw here. Example: 1000
				// gives degree 3 and is accepted, 300 gives about 2.48 and throws.
				var degree = Math.Log10(value);
				if (Math.Round(degree, 0) != degree)
				{
					throw new ArgumentException("LabelScale should be a whole degree of 10");
				}
				labelScale = value;
			}
		}

		/// <summary>
		/// Actually display the scale value sufix?
		/// </summary>
		public bool IsDisplayScale
		{
			get
			{
				return !IsDateTime ? displayScale : false;
			}
			set
			{
				displayScale = value;
			}
		}

		public override double ActualMin
		{
			get
			{
				return base.ActualMin;
			}
			set
			{
				// don't analuse is NaN is set
				if(IsLogarithmic && value <= 0)
				{
					base.ActualMin = MIN_LOG_VALUE;
					return;
				}
				base.ActualMin = value;
			}
		}

		public override double ActualMax
		{
			get
			{
				return base.ActualMax;
			}
			set
			{
				// don't analuse is NaN is set
				if (IsLogarithmic && value <= 0)
				{
					base.ActualMax = MIN_LOG_VALUE;
					return;
				}
				base.ActualMax = value;
			}
		}

		#region Ctor
		public LogarithmicAxis(AxisBase2 chart, AxisDirection direction) : base(chart, direction) {
		}

		#endregion

		#region Scaling and Drawing
		public override float ToWorldFromValue(double value, bool clamp)
		{
			if (IsLogarithmic)
			{
				if (clamp)
				{
					// Clamping keeps the lower bound above zero so Math.Log never sees zero or a
					// negative value, and keeps the upper bound from falling below the lower one.
					var effMin = Math.Max(Min, double.Epsilon);
					var effMax = Math.Max(Max, effMin);
					value = Math.Max(effMin, Math.Min(value, effMax));
				}
				var result = 0f;
				if (value > Min)
				{
					// Position is the share of the log range the value covers, times the axis
					// length. Example: Min 1, Max 1000, value 10 gives (ln 10 - 0) / ln 1000 = 1/3
					// of worldScale. Values at or below Min stay at offset 0.
					result = (float)((Math.Log(value) - Math.Log(Min)) / (Math.Log(Max) - Math.Log(Min)) * worldScale);
				}
				return Reversed ? WorldEnd - result : WorldStart + result;
			}
			return base.ToWorldFromValue(value, clamp);
		}

		/// <summary>
		/// Rounds the specified value to 1, 1.5, 2, 2.5, 5 or 10 multiplied
		/// by an integral power of 10; on a logarithmic axis returns the integral
		/// power of 10 not above the value.
		/// </summary>
		/// <param name="value">The value to bound</param>
		/// <param name="round"><see langword="true"/> to round the value to a coarse
		/// step; <see langword="false"/> to pick the smallest step that is not less
		/// than the value</param>
		private double RoundToNiceValue(double value, bool round)
		{
			// Pow(10, degree) * value_between_1_and_10 == value
			var degree = (int)Math.Floor(Math.Log10(value));
			// value_between_1_and_10 stroed in m
			var m = value / Math.Pow(10, degree);
			double factor;
			if(!IsLogarithmic)
			{
				// Coarse rounding maps the mantissa to a step of 1, 2, 2.5, 5 or 10. Example: 0.34
				// gives degree -1 and m 3.4, which maps to 0.5.
				if (round)
				{
					if (m < 1.5)
					{
						factor = 1;
					}
					else if (m < 2.5)
					{
						factor = 2;
					}
					else if (m < 3)
					{
						factor = 2.5;
					}
					else if (m < 7)
					{
						factor = 5;
					}
					else
					{
						factor = 10;
					}
				}
				else
				{
					// Ceiling rounding picks the smallest listed factor not below the mantissa.
					// Example: 730 gives m 7.3, which maps to 10, so the result is 1000.
					if (m <= 1)
					{
						factor = 1;
					}
					else if (m <= 1.5)
					{
						factor = 1.5;
					}
					else if (m <= 2)
					{
						factor = 2;
					}
					else if (m <= 2.5)
					{
						factor = 2.5;
					}
					else if (m <= 5)
					{
						factor = 5;
					}
					else
					{
						factor = 10;
					}
				}
			}
			else
			{
				// On a log axis the value is brought down to the power of 10 not above it.
				// Example: 350 gives 100.
				var l = Exp10Log10Up(value);
				// what is left of integer part is used as power
				return Math.Pow(10, l);
			}
			// integer part of log10
			return factor * Math.Pow(10, degree);
		}

		public void ApplySmartAutoScale(double seriesMin, double seriesMax)
		{
			var value = AutoScale;
			var autoMin = (value & AutoScaleType.Min) != 0;
			var autoMax = (value & AutoScaleType.Max) != 0;
			var autoMajor = (value & AutoScaleType.MajorTick) != 0;
			var range = Math.Abs(seriesMax - seriesMin);
			// With only one end fixed, that fixed end is pulled to the series edge so the computed
			// range does not come out inverted.
			if(!autoMin && autoMax && ActualMin > seriesMax)
			{
				// don't intersect
				ActualMin = seriesMax;
			}
			if (!autoMax && autoMin && ActualMax < seriesMin)
			{
				// don't intersect
				ActualMax = seriesMin;
			}

			double factor;
			if (autoMajor)
			{
				if (autoMin && autoMax)
				{
					if(seriesMin < seriesMax)
					{
						var r = RoundToNiceValue(range, false);
						// The range is first raised to a tidy value, then split into NTicks - 1
						// intervals, and that interval is rounded to a coarse step.
						factor = RoundToNiceValue(r / (NTicks - 1), true);
					}
					else
					{
						// invalid series
						autoMax = autoMin = false;
						// When min is not below max, the span has no usable width. A unit step is
						// used instead, and the range runs from one step below the value for
						// NTicks - 1 steps.
						factor = 1;
						ActualMin = seriesMin - factor;
						ActualMax = ActualMin + factor * (NTicks - 1);
					}
				}
				else if(autoMax)
				{
					if (ActualMin < seriesMax)
					{
						var r = RoundToNiceValue(seriesMax - ActualMin, false);
						factor = RoundToNiceValue(r / (NTicks - 1), true);
					}
					else if (range > 0)
					{
						var r = RoundToNiceValue(range, false);
						factor = RoundToNiceValue(r / (NTicks - 1), true);
					}
					else
					{
						factor = 1;
					}
				}
				else if (autoMin)
				{
					if (ActualMax > seriesMin)
					{
						var r = RoundToNiceValue(ActualMax - seriesMin, false);
						factor = RoundToNiceValue(r / (NTicks - 1), true);
					}
					else if (range > 0)
					{
						var r = RoundToNiceValue(range, false);
						factor = RoundToNiceValue(r / (NTicks - 1), true);
					}
					else
					{
						factor = 1;
					}
				}
				else // (!autoMin && !autoMax)
				{
					factor = ActualMin < ActualMax ? RoundToNiceValue((ActualMax - ActualMin) / (NTicks - 1), true) : 1;
				}
			}
			else
			{
				factor = MajorTick.Step;
			}
			var majorTickFactor = factor;
			if (MajorTick != null && (value & AutoScaleType.MajorTick) != 0)
			{
				MajorTick.Step = factor;
			}
			if (MinorTick != null && (value & AutoScaleType.MinorTick) != 0)
			{
				// The minor step is always a fifth of the major step.
				MinorTick.Step = factor / 5;
			}
			// round min/max to factor
			if (autoMin && !IsLogarithmic)
			{
				var minV = seriesMin;
				// When max is fixed and equals the series minimum, min is moved down by a full
				// span of ticks. It stops at zero if the data was positive.
				if (!autoMax && minV != 0 && Math.Abs(ActualMax - minV) <= double.Epsilon)
				{
					bool positiveV = minV > 0;
					minV -= factor * (NTicks - 1);
					if (positiveV && minV <= 0)
					{
						minV = 0;
					}
				}
				ActualMin = Math.Floor(minV / factor) * factor;
				// A minimum within 10% of the range from the data is pushed down one more major
				// step.
				if (!IsLogarithmic && ActualMin != 0 && Math.Abs(ActualMin - seriesMin) <= range * 0.1)
				{
					// adjust ActualMin if it calculates close to min val to avoid overlaping with left axis line
					ActualMin -= majorTickFactor;
				}
			}
			if (IsLogarithmic && Max > 0)
			{
				ActualMin = RoundToNiceValue(Math.Max(seriesMin, ActualMin), true);
				var minLogPow = 0.0;
				if(Min > 0)
				{
					minLogPow = Math.Abs(Math.Log10(Min));
				}
				// For a log axis the tick count comes from the number of decades the range covers.
				// A result of 0 or 1 is replaced by 10.
				NTicks = (int)Math.Floor(Math.Log10(Max) + minLogPow);
				// avoid one tick or zero
				NTicks = NTicks <= 1 ? 10 : NTicks;
			}
			if (autoMax)
			{
				var maxV = seriesMax;
				if (Math.Abs(ActualMin - maxV) <= double.Epsilon)
				{
					maxV += (NTicks - 1) * factor;
				}
				ActualMax = Math.Ceiling(maxV / factor) * factor;
				// special case - when min,max must not be rounded but calculated
				if(Math.Abs(ActualMax - ActualMin) <= factor)
				{
					ActualMax = ActualMax + factor;
				}
				if (!IsLogarithmic && Math.Abs(ActualMax - seriesMax) <= range * 0.1)
				{
					ActualMax = ActualMax + majorTickFactor;
				}
			}

			double decimalPointScale = 1;
			if ((value & AutoScaleType.SmartLabelFormat) != 0 && !IsDateTime)
			{
				// Decimal places follow the fraction part of the step. Example: step 2.25 has
				// fraction 0.25, giving d = 2 and format "0.##". A whole step has fraction 0, so
				// log10 is negative infinity, d is 0 and the format is "0". At most 9 '#' digits
				// are used.
				var d = (int)Math.Max(-Math.Floor(Math.Log10((majorTickFactor % 1) / decimalPointScale)), 0d);
				if (d > 0 && Math.Round(majorTickFactor % 1, Math.Min(d, 9)) != Math.Round(majorTickFactor % 1, 9))
				{
					d++;
				}
				var sbFormat = new StringBuilder("0");
				if (d > 0)
				{
					sbFormat.Append('.');
					sbFormat.Append('#', Math.Min(d, 9));
				}
				LabelFormat = sbFormat.ToString();
			}
		}
		#endregion

		#region LogCalc
		protected override void UpdateWorldScale()
		{
			if (IsLogarithmic)
			{
				// On a logarithmic axis only the full world length is kept; the log mapping in
				// ToWorldFromValue does the rest, so the linear coefficients from the base class
				// are not used.
				worldScale = WorldEnd - WorldStart;
				return;
			}
			base.UpdateWorldScale();
		}

		#endregion

		#region VisualHelpers

		protected override string FormatLabel(int index, double value)
		{
			if (IsDateTime)
			{
				var dt = DateTime.FromOADate(value);
				return FormatValue(dt, LabelFormat);
			}
			if(labelScale != 1)
			{
				// A label scale of zero is skipped to avoid dividing by zero.
				if (labelScale != 0)
				{
					value = value / labelScale;
				}
			}
			return FormatValue(value, LabelFormat);
		}

		protected override string GetTitleText()
		{
			var l = base.GetTitleText();
			if(labelScale != 1)
			{
				if (IsDisplayScale)
				{
					l += (", *" + labelScale.ToString()) ;
				}
			}
			return l;
		}

		internal override double NextTickValue(double value, int layerIndex, double min)
		{
			if (!IsLogarithmic)
			{
				return base.NextTickValue(value, layerIndex, min);
			}
			if (layerIndex > 0)
			{
				// Layers above the first step up by one decade each.
				return value * 10;
			}
			var d = Exp10Log10Up(value);
			return Math.Pow(10, d);
		}

		internal override double AddRounded(double value, double step)
		{
			if (!IsLogarithmic)
			{
				return base.AddRounded(value, step);
			}
			var d = Exp10Log10Up(value);
			return base.AddRounded(value, Math.Pow(10, d));
		}

		internal override double AdvanceTickValue(double value, double step)
		{
			if (!IsLogarithmic)
			{
				return base.AdvanceTickValue(value, step);
			}
			var d = Exp10Log10Up(value);
			// Minor ticks on a log axis move a fifth of the current decade. Example: from 300 the
			// step is 20.
			return base.AddRounded(value, Math.Pow(10, d) / 5);
		}

		private static int Exp10Log10Up(double value)
		{
			// Zero returns power 0 rather than the value Math.Log10 gives for it.
			if (value == 0)
			{
				return 0;
			}
			return (int)Math.Floor(Math.Log10(value));
		}

		#endregion

		protected string FormatValue(object value, string format)
		{
			var fmt = Model.ServiceProvider.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
			if (fmt == null)
			{
				// With no text layout service available, labels fall back to the value's own
				// ToString.
				return value.ToString();
			}
			fmt = fmt.GetTextLayoutService((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem)Model.Chart);
			return ((IFormattingService)fmt).Format(value, format);
		}

		private bool isLogarithmic;
		private bool isDateTime;
		private const double MIN_LOG_VALUE = 0.0001;
		private double labelScale = 1;
		private bool displayScale = true;
	}

	internal sealed class ScaleException : Exception
	{
		public ScaleException(string s) : base(s)
		{

		}
	}
}
