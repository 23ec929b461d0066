/*
 * Holds the series grouping choice for a chart: the field to group by, its sorting and its layout,
 * with flags telling which layouts the plot type supports. The constructor seeds GroupBy from
 * SerieGroupingResolver, which proposes the first non-numeric field for a few plot types.
 * CreateSeriesSettings turns the choice into a model, or returns null when no grouping is chosen.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
	internal class ChartDataGroupingsSeriesViewModel : ChartDataGroupingsBaseViewModel
	{
		private LayoutType _layoutType;
		private SortingItem _sortingValue;
		private ISchemaField _groupBy;

		public List<ISchemaField> Fields { get; }

		public bool IsLayoutTypeAvailable { get; }

		public bool IsPercentageStackLayoutAvailable { get; }

		public SortingItem[] SortingValues => SortingItems.Values;

		public SortingItem SortingValue
		{
			get => _sortingValue;
			set => SetProperty(ref _sortingValue, value);
		}

		public ISchemaField GroupBy
		{
			get => _groupBy;
			set => SetProperty(ref _groupBy, value);
		}

		public LayoutType LayoutType
		{
			get => _layoutType;
			set => SetProperty(ref _layoutType, value);
		}

		public ChartDataGroupingsSeriesModel CreateSeriesSettings()
		{
			// SchemaField.None marks the no-grouping choice, for which no series settings are
			// produced.
			return GroupBy != SchemaField.None ? new ChartDataGroupingsSeriesModel()
			{
				GroupBy = GroupBy,
				Sorting = SortingValue.SortingType,
				LayoutType = LayoutType,
			} : null;
		}

		public ChartDataGroupingsSeriesViewModel(ISchemaField[] fields, DvChartTemplateType plotType)
		{
			// The copy gets SchemaField.None at index 0, so the no-grouping choice is listed
			// first, ahead of the given fields.
			Fields = new List<ISchemaField>(fields);
			Fields.Insert(0, SchemaField.None);
			GroupBy = SerieGroupingResolver.ResolveGrouping(fields, plotType) ?? SchemaField.None;
			SortingValue = SortingValues.FirstOrDefault(v => v.SortingType == SortingType.None);
			// Layout choice is offered for Polar, Spiral, Area, Column and Bar. The percentage
			// stack layout is offered for the same set minus Area.
			IsLayoutTypeAvailable = plotType == DvChartTemplateType.Polar
									|| plotType == DvChartTemplateType.Spiral
									|| plotType == DvChartTemplateType.Area
									|| plotType == DvChartTemplateType.Column
									|| plotType == DvChartTemplateType.Bar;
			IsPercentageStackLayoutAvailable = plotType == DvChartTemplateType.Bar
											   || plotType == DvChartTemplateType.Column
											   || plotType == DvChartTemplateType.Spiral
											   || plotType == DvChartTemplateType.Polar;
		}
	}

	static class SerieGroupingResolver
	{
		/// <summary>
		/// Scatter, Bubble, Bar and RadarScatter group by the first non-numeric field for the plot
		/// type, or None when there is none. Every other type starts ungrouped.
		/// </summary>
		public static ISchemaField ResolveGrouping(ISchemaField[] allSchemaFields, DvChartTemplateType plotType)
		{
			switch (plotType)
			{
				case DvChartTemplateType.Scatter:
				case DvChartTemplateType.Bubble:
				case DvChartTemplateType.Bar:
				case DvChartTemplateType.RadarScatter:
					{
						var collectionOfNonNumericFields = new NonNumericValuesProvider(allSchemaFields);
						var types = collectionOfNonNumericFields.GetFields(plotType);
						if (types.Count() > 0)
						{
							return types.FirstOrDefault();
						}
						else
						{
							return ChartDataGroupingsBaseViewModel.SchemaField.None;
						}
					}
				case DvChartTemplateType.Line:
				default:
					return ChartDataGroupingsBaseViewModel.SchemaField.None;
			}
		}
	}
}
