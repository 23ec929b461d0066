/*
 * Holds one high, low, open and close set of nullable doubles as a chart value, exposes each field
 * read-only, and renders all four as comma-separated text, either raw or through an optional
 * string formatter.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HLOCValueInfo: _ValueInfo, IHLOCValue
	{
		private readonly double? highValue;
		private readonly double? lowValue;
		private readonly double? openValue;
		private readonly double? closeValue;
		private readonly IStringFormatting stringFormatting;

		/// <summary>
		/// Returns a new copy with the same four numbers but no formatter, so the copy's _toString
		/// always takes the raw branch.
		/// </summary>
		public IHLOCValue value
		{
			get
			{
				return new _HLOCValueInfo(highValue, lowValue, openValue, closeValue, null);
			}
		}

		public _HLOCValueInfo(double? high, double? low, double? open, double? close, IStringFormatting stringFormatting)
		{
			this.highValue = high;
			this.lowValue = low;
			this.openValue = open;
			this.closeValue = close;
			this.stringFormatting = stringFormatting;
		}

		public double? high
		{
			get
			{
				return highValue;
			}
		}

		public double? low
		{
			get
			{
				return lowValue;
			}
		}

		public double? open
		{
			get
			{
				return openValue;
			}
		}

		public double? close
		{
			get
			{
				return closeValue;
			}
		}

		public override string _toString(string format = null, string type = null)
		{
			if (this.stringFormatting == null)
			{
				// Missing fields become empty text but keep their separators, so a high of 5 with
				// the rest null gives "5, , , ".
				return "" +
					(highValue.HasValue ? highValue.toString() : "") + ", " +
					(lowValue.HasValue ? lowValue.toString() : "") + ", " +
					(openValue.HasValue ? openValue.toString() : "") + ", " +
					(closeValue.HasValue ? closeValue.toString() : "");
			}
			else
			{
				if (format == null)
				{
					// If no format is given, the default comes from the Number data type.
					format = this.stringFormatting.defaultFormat(Options.DataType.Number, false);
				}

				// All four values share one format and type and always appear in high, low, open,
				// close order.
				return this.stringFormatting.format(format, this.highValue, type) + ", " +
					this.stringFormatting.format(format, this.lowValue, type) + ", " +
					this.stringFormatting.format(format, this.openValue, type) + ", " +
					this.stringFormatting.format(format, this.closeValue, type);
			}
		}
	}
}
