using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{
	/// <summary>
	/// Provides options for <see cref="BarCodeType">BarCodeType.RssExpandedStacked</see>.
	/// </summary>
	public class RssExpandedStackedOptions : BarCodeOptionsBase
	{
		private int m_RowCount;

		/// <summary>
		/// Constructs a new <see cref="RssExpandedStackedOptions" />.
		/// </summary>
		public RssExpandedStackedOptions()
		{
			m_RowCount = 2;
		}

		/// <summary>
		/// Constructs a new <see cref="RssExpandedStackedOptions" />.
		/// </summary>
		/// <param name="str">A optional string that specifies the RssExpandedStacked options.</param>
		public RssExpandedStackedOptions(string? str) : this()
		{
			if (string.IsNullOrEmpty(str))
				return;
			// Only a single "RowCount=" entry is read; it goes through the setter, so a value
			// outside 1..11 throws here.
			if (str!.Length > 9 && str.StartsWith("rowcount=", System.StringComparison.OrdinalIgnoreCase))
				RowCount = int.Parse(str.Substring(9));
		}

		/// <summary>
		/// Gets the string that specifies the RssExpandedStacked options.
		/// </summary>
		public override string ToString()
		{
			// The default of 2 is written as an empty string.
			if (RowCount != 2)
				return "RowCount=" + RowCount.ToString();
			return string.Empty;
		}

		/// <summary>
		/// Specifies the number of rows to stack.
		/// </summary>
		[DefaultValue(2)]
		[NotifyParentProperty(true)]
		public int RowCount
		{
			get => m_RowCount;
			set
			{
				if (m_RowCount == value)
					return;
				// Allowed range is 1 to 11 rows.
				if (value < 1 || value > 11)
					throw new BarCodeException(BarCodeException.ErrorCodes.RSSExpandedStackedCount);
				m_RowCount = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Creates a copy of this <see cref="RssExpandedStackedOptions" />.
		/// </summary>
		/// <returns>Returns the clone.</returns>
		public override object Clone()
		{
			return new RssExpandedStackedOptions
			{
				RowCount = RowCount
			};
		}
	}
}
