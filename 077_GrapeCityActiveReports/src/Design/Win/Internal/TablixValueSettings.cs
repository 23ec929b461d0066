/*
 * Plain holder for one value column's source field, with its format, aggregate and display choices
 * stored as enum values rather than names.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixValueSettings
	{
		internal string SourceFieldName;
		internal FormatType FormatType;
		internal AggregateType AggregateType;
		internal DisplayType DisplayType;
	}
}
