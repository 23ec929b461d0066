/*
 * Describes one value cell of a tablix by its expression and its aggregate, display and format
 * types. Clone returns a new instance with the same four property values.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixValue : ICloneable
	{
		internal string ExpressionValue { get; set; }

		internal AggregateType AggregateType { get; set; }

		internal DisplayType DisplayType { get; set; }

		internal FormatType FormatType { get; set; }

		public object Clone()
		{
			return new TablixValue
			{
				ExpressionValue = this.ExpressionValue,
				AggregateType = this.AggregateType,
				DisplayType = this.DisplayType,
				FormatType = this.FormatType
			};
		}
	}
}
