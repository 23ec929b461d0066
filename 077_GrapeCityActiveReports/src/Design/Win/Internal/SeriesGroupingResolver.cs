/*
 * Picks a default series grouping field. For Bar, Area, Spiral and Polar plots it returns the
 * first field that TextFieldFilter yields for the plot type. For any other type, or when the
 * filter yields nothing, it returns the None sentinel.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SeriesGroupingResolver
	{
		#region Methods

		public static ISchemaField ResolveGrouping( ISchemaField[] fields, DvChartTemplateType plotType )
		{
			if ( plotType is DvChartTemplateType.Bar
				or DvChartTemplateType.Area
				or DvChartTemplateType.Spiral
				or DvChartTemplateType.Polar )
			{
				var seriesFields = new TextFieldFilter( fields ).GetFields( plotType );
				// Reuses the result if it is already an array, so the filter output is enumerated
				// once before the count and the pick.
				var room = seriesFields as ISchemaField[] ?? seriesFields.ToArray();
				return room.Length > 0 ? room.FirstOrDefault() : GroupingViewModelBase.NoneSchemaField.None;
			}

			return GroupingViewModelBase.NoneSchemaField.None;
		}

		#endregion
	}
}
