/*
 * Picks a default grouping field for a chart. For Bar and Column plots it returns the first field
 * that is not already assigned. For any other plot type, or when every field is assigned, it
 * returns the None sentinel.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GroupingResolver
	{
		#region Methods

		public static ISchemaField ResolveGrouping( IEnumerable<ISchemaField> assignedFields, ISchemaField[] fields,
			DvChartTemplateType plotType )
		{
			if ( plotType is DvChartTemplateType.Bar or DvChartTemplateType.Column )
			{
				// Except uses the fields' equality and also removes duplicates; for example,
				// fields A, B, C with A assigned yields B.
				var seriesFields = fields.Except( assignedFields );
				return seriesFields.Count() > 0 ? seriesFields.FirstOrDefault() : GroupingViewModelBase.NoneSchemaField.None;
			}

			return GroupingViewModelBase.NoneSchemaField.None;
		}

		#endregion
	}
}
