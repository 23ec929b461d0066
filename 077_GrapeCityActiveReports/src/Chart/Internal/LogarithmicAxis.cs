/*
 * Chart axis that maps values to world coordinates linearly through the base class, or
 * logarithmically when LogBase is greater than 1. ComputeWorldScale must run before
 * ToWorldFromValue, because it sets logMin and the value-to-world coefficient. Auto-formatted
 * labels are divided by LabelScale, and the title then shows that scale.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Axis with optional logarithmic scale.</summary>
	internal sealed class LogarithmicAxis : ChartAxis
	{ // internal
		private double logBase;
		private double logMin;
		private readonly IFormatProvider formatProvider;
		private double labelScale = 1;
		private bool isDisplayScale = true;

		public bool IsLogarithmic {
			get { return logBase > 0; }
		}

		public double LogBase {
			get { return logBase; }
			set {
				// Zero switches logarithmic mode off; every other value up to 1, negatives
				// included, is rejected.
				if(value != 0 && value <= 1) {
					value = 0;
					throw new ArgumentException("LogBase value should be greater than 1");
				}
				logBase = value;
			}
		}

		public double LabelScale {
			get { 
				return labelScale; 
			}
			set {
				// Only powers of ten pass: 1000 gives 3 and is accepted, while 50 gives 1.69 and
				// throws. Zero gives negative infinity, which also passes, and FormatLabel then
				// skips the division.
				double temp = System.Math.Log10(value);
				if(System.Math.Round(temp, 0) != temp) {
					throw new ArgumentException("LabelScale should be a whole degree of 10");
				} 
				labelScale = value; 
			}
		}

		public bool IsDisplayScale {
			get { return isDisplayScale; }
			set { isDisplayScale = value; }
		}

		public LogarithmicAxis(TextElement parent, AxisDirection axisDirection, IFormatProvider formatProvider) : base(parent, axisDirection) {
			this.formatProvider = formatProvider;
		}

		public override float ToWorldFromValue(double val) {
			if(IsLogarithmic){
				// Values are clamped to [max(Min, 1), max(Max, min)] so the logarithm never sees
				// zero or negatives. With base 10, Min 1, Max 1000 and world 0..300, the
				// coefficient is 100 and logMin is 0, so 100 maps to 200.
				double min = System.Math.Max(this.Min, 1);
				double max = System.Math.Max(this.Max, min);
				val = System.Math.Log(System.Math.Max(min, System.Math.Min(val, max)), this.LogBase);
				return (float)((val - this.logMin) * this._coefficientValueToWorld) + this.worldStart;
				}
			return base.ToWorldFromValue (val); 
		}

		protected override void ComputeWorldScale(){
			if(IsLogarithmic){
				double min = System.Math.Max(this.Min, 1);
				double logRange = System.Math.Log(System.Math.Max(this.Max, min), this.LogBase) - System.Math.Log(min, this.LogBase);
				// An empty or infinite log range leaves the coefficient at 0, so every value maps
				// to worldStart.
				if (double.IsInfinity(logRange) || double.IsNaN(logRange))
					logRange = 0;
				if(logRange != 0)
					logRange = (this.worldEnd - this.worldStart) / logRange;
				this._coefficientValueToWorld = logRange;
				this.logMin = System.Math.Log(min, LogBase);
					return;
				}
			base.ComputeWorldScale ();		
		}

		protected override string FormatLabel(int index, double value) {
			string c = _labels[index];
			// Explicit label text wins; only empty labels are formatted from the value.
			if (c.Length == 0)
				{
				if (labelScale != 1)
				{
					if (labelScale != 0)
					{
						value /= labelScale;
					}
				}
				c = string.Format(formatProvider, labelFormatText, value);
				}
			return c;
		}

		protected override string GetTitleText() {
			string c = base.GetTitleText();
			if (labelScale != 1)
			{
				if(IsDisplayScale) {
					c += ", *" + labelScale.ToString();
				}
			}
			return c;
		}

	}//LogarithmicAxis
}
