/*
 * Picks the value view model type, and the fields offered to it, from the chart plot type. Range
 * charts get start/end values, and all other types get simple values.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal static class ChartValuesViewModelFactory
	{
		public static TViewModel Create<TViewModel>(ISchemaField[] fields, DvChartTemplateType plotType) where TViewModel : ChartValuesBaseViewModel
		{
			switch (plotType)
			{
				// Gantt offers only the fields that DateValuesProvider returns for this plot type,
				// falling back to every field when it returns none. The full field array is still
				// passed as the last argument.
				case DvChartTemplateType.Gantt:
					{
						var collectionOfDateFields = new DateValuesProvider(fields);
						var types = collectionOfDateFields.GetFields(plotType);
						if (!types.Any())
						{
							types = fields;
						}
						return new ChartValuesViewModel<ChartSimpleValueViewModel>(types, plotType, fields) as TViewModel;
					}
				case DvChartTemplateType.HighLowOpenClose:
				case DvChartTemplateType.HighLowClose:
				case DvChartTemplateType.Candlestick:
					{
						var collectionOfNumericFields = new NumericValuesProvider(fields);
						var types = collectionOfNumericFields.GetFields(plotType);
						if (!types.Any())
						{
							types = fields;
						}
						return new ChartValuesViewModel<ChartSimpleValueViewModel>(types, plotType, fields) as TViewModel;
					}
				case DvChartTemplateType.RangeColumn:
				case DvChartTemplateType.RangeBar:
				case DvChartTemplateType.RangeArea:
					// The as cast yields null when the built view model is not a TViewModel.
					return new ChartValuesViewModel<ChartStartEndValueViewModel>(fields, plotType, fields) as TViewModel;
				case DvChartTemplateType.Line:
				case DvChartTemplateType.Area:
				default:
					return new ChartValuesViewModel<ChartSimpleValueViewModel>(fields, plotType, fields) as TViewModel;
			}
		}
	}
}
