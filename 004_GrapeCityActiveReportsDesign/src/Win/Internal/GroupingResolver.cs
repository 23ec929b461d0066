/*
 * Picks a default series grouping for polar, spiral, area and bar plots, taking the first field
 * that NonNumericFieldProvider gives; for other plot types, or when no field is found, it returns
 * the shared "none" placeholder.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GroupingResolver
	{
		public static ISchemaField ResolveGrouping(ISchemaField[] allSchemaFields, DvChartTemplateType plotType)
		{
			if (plotType == DvChartTemplateType.Polar ||
			    plotType == DvChartTemplateType.Spiral ||
			    plotType == DvChartTemplateType.Area ||
			    plotType == DvChartTemplateType.Bar)
			{
				ISchemaField[] fields = new NonNumericFieldProvider(allSchemaFields).GetFields(plotType);

				if (fields.Count() > 0)
				{
					return fields.FirstOrDefault();
				}

				return ChartFieldContext.NoneField.None;
			}

			return ChartFieldContext.NoneField.None;
		}
	}
}
