/*
 * Chooses which field-selection model to build for a chart template type. Gantt charts offer only
 * date fields and bubble charts only numeric fields, and each falls back to every field when the
 * filter finds none. Bullet charts get start-and-end range items, and all other types get
 * single-field items, with the full field list always passed last.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ViewModelFactory
	{
		/// <summary>
		/// Because of the as casts, the result is null when TViewModel is not compatible with the
		/// ChartValueList that gets built.
		/// </summary>
		public static TViewModel Create<TViewModel>(ISchemaField[] fields, DvChartTemplateType plotType) where TViewModel : FieldSelectionBase
		{
			switch (plotType)
			{
				case DvChartTemplateType.Gantt:
					{
						ISchemaField[] fields2 = new DateFieldProvider(fields).GetFields(plotType);
						if (!fields2.Any())
						{
							fields2 = fields;
						}
						return new ChartValueList<ChartValueViewModel>(fields2, plotType, fields) as TViewModel;
					}
				case DvChartTemplateType.BubbleBasic:
				case DvChartTemplateType.BubbleTimeSeries:
				case DvChartTemplateType.BubbleSeriesGroup:
					{
						ISchemaField[] fields3 = new NumericFieldSelector(fields).GetFields(plotType);
						if (!fields3.Any())
						{
							fields3 = fields;
						}
						return new ChartValueList<ChartValueViewModel>(fields3, plotType, fields) as TViewModel;
					}
				default:
					switch (plotType)
					{
						case DvChartTemplateType.Bullet:
						case DvChartTemplateType.Bullet1:
						case DvChartTemplateType.Bullet2:
							// Bullet variants pair two fields for each value, so their list holds
							// FieldRangeViewModel items.
							return new ChartValueList<FieldRangeViewModel>(fields, plotType, fields) as TViewModel;
						default:
							return new ChartValueList<ChartValueViewModel>(fields, plotType, fields) as TViewModel;
					}
			}
		}
	}
}
