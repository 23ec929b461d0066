using System;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// Clone copies all three properties into a new instance, so one value can be placed in several
	/// cells without sharing state.
	/// </summary>
	internal class TablixCellValue : ICloneable
	{
		/// <summary>
		/// Gets or sets expression value.
		/// </summary>
		internal string ExpressionValue { get; set; }

		/// <summary>
		/// Gets or sets field aggregation type value.
		/// </summary>
		internal AggregateType AggregateType { get; set; }

		/// <summary>
		/// Gets or sets the field type. Defines the format of the value.
		/// </summary>
		internal FormatType FormatType { get; set; }

		/// <summary>
		/// Clones the value.
		/// </summary>
		/// <returns>Cloned object.</returns>
		public object Clone()
		{
			return new TablixCellValue() { ExpressionValue = ExpressionValue, AggregateType = AggregateType, FormatType = FormatType };
		}
	}
}
