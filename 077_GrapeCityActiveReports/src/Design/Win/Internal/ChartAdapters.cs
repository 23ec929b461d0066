/*
 * Converts chart wizard settings (ChartSettings) into chart definition objects: plots with their
 * series and category groupings, data series, gauge pointers, gauge ranges and a gauge label.
 * ChartPlotBuilder.AddPlots drives the process: it renames the template plot, adds a series
 * grouping when series settings exist, then a category grouping, then data series, fills unset
 * color/shape/size series fields, and finally appends the plot to the chart. Both grouping
 * factories follow one pattern: a Grouping named after the split field name with a default
 * aggregate expression, plus a sort entry when Sorting is non-zero. Data series builders use a
 * template method, where the base walks the values and each subclass builds one series per value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using ChartDefinition = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ChartTemplateContext = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
	using CategoryGrouping = global::GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;
	using SeriesGrouping = global::GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;
	/// <summary>
	/// Builds gauge pointers and the gauge label from the values whose ValueType is Default.
	/// </summary>
	internal class ChartPointerBuilder
	{
		private readonly ChartSettings _vm;

		public ChartPointerBuilder(ChartSettings vm)
		{
			_vm = vm;
		}

		internal IEnumerable<Pointer> BuildPointers()
		{
			// The filter is lazy, so both Any and the foreach below run it again over
			// ValuesSettings.Values.
			var values = _vm.ValuesSettings.Values.Where(v => v.ValueType == ChartValueType.Default);
			// With no Default values the sequence holds one null element rather than being empty,
			// so callers receive a single null pointer.
			if (!values.Any())
				yield return null;
			foreach (var valueItem in values)
			{
				// Each Default value becomes one pointer whose End is that value's aggregate
				// expression.
				yield return
					new Pointer
					{
						End = ChartDataSeriesBuilder.GetExpressionValue(valueItem as AggregateValueSettings)
					};
			}
		}

		internal CustomLabel BuildLabel()
		{
			// The label needs at least one Default value. With exactly one, its Caption is used;
			// with two or more, the shared gauge label text is used; with none, First throws.
			var values = _vm.ValuesSettings.Values.Where(v => v.ValueType == ChartValueType.Default);
			return new CustomLabel
			{
				Text = values.Count() > 1 ? DataBindingWizardResources.GaugeChartLabelText : values.First().Caption,
				OffsetY = LengthUnitConverter.ConvertToGlobalUnits(new Length(0.5, Length.Unit.Inches))
			};
		}
	}

	internal class RangeSeriesBuilder
	{
		private readonly ChartSettings _vm;

		public RangeSeriesBuilder(ChartSettings vm)
		{
			_vm = vm;
		}

		/// <summary>
		/// Yields one DataSeries per configured range, in order, each holding a single DataValue
		/// that aggregates the range's schema field.
		/// </summary>
		internal IEnumerable<DataSeries> BuildRanges()
		{
			foreach (var item in _vm.ChartRangesSettings.Ranges)
			{
				var dataValue = new DataValue
				{
					Value = ChartDataSeriesBuilder.GetExpressionValue(item.Aggregate, item.SchemaField.Name)
				};
				var res = new DataSeries
				{
					Name = CaseSplitter.Convert(item.Name),
					Style = new Style
					{
						BackgroundColor = item.Color.Name
					}
				};
				res.Values.Add(dataValue);
				yield return res;
			}
		}
	}

	internal static class ChartPlotBuilder
	{
		private static void UpdateNameProperties(ChartDefinition chartDefinition, ChartTemplateContext templateContext)
		{
			// The new plot name combines the chart name and the template's plot name. The two
			// lines after it read this updated name, so this assignment must run first.
			templateContext.Plot.Name = string.Format(ReportDefaults.ChartPlotNamePattern, chartDefinition.Name, templateContext.Plot.Name);
			templateContext.Plot.DataCollectionName = string.Format(ReportDefaults.ChartPlotDataCollectionNamePattern, templateContext.Plot.Name);
			templateContext.Plot.DataElementName = templateContext.Plot.Name;
		}

		private static void UpdateCategoryGroupings(ChartTemplateContext templateContext,
			CategoriesGrouping categoriesSettings)
		{
			// Null category settings add no category grouping, unlike CreateCategoryGrouping,
			// which throws on null.
			if (categoriesSettings == null)
				return;

			var categoryGrouping =
				CategoryGroupingFactory.CreateCategoryGrouping(categoriesSettings);
			templateContext.Plot.CategoryGroupings.Add(categoryGrouping);
		}

		private static void UpdateValues(ChartTemplateContext templateContext, ChartSettings vm)
		{
			if (vm.ValuesSettings == null)
				return;
			IEnumerable<DataSeries> dataSeries;
			// Gauge plots get range series from ChartRangesSettings instead of value series. The
			// dataSeries variable is set only in the other branch.
			if (vm.PlotType == DvChartTemplateType.Gauge)
			{
				var list = new RangeSeriesBuilder(vm).BuildRanges().ToList();
				templateContext.Plot.DataSeries.AddRange(list);
			}
			else
			{
				dataSeries = ChartSeriesFactory.Build(vm);
				templateContext.Plot.DataSeries.AddRange(dataSeries);
			}
		}

		/// <summary>
		/// Only fields the template left null are filled. The color series is bound to the series
		/// grouping's expression, while shape and size get an empty string.
		/// </summary>
		private static void UpdateSeries(ChartTemplateContext templateContext,string seriesField)
		{
			if (templateContext.Plot.ColorSeries != null && templateContext.Plot.ColorSeries.Field == null)
				templateContext.Plot.ColorSeries.Field = seriesField;
			if (templateContext.Plot.ShapeSeries != null && templateContext.Plot.ShapeSeries.Field == null)
				templateContext.Plot.ShapeSeries.Field = String.Empty;
			if (templateContext.Plot.SizeSeries != null && templateContext.Plot.SizeSeries.Field == null)
				templateContext.Plot.SizeSeries.Field = String.Empty;
		}


		internal static void AddPlots(ChartDefinition chartDefinition, ChartTemplateContext templateContext,
			ChartSettings vm)
		{
			// If any input or the template plot is null, the method returns without adding a plot.
			if (chartDefinition == null || templateContext == null || vm == null || templateContext.Plot == null)
				return;

			UpdateNameProperties(chartDefinition, templateContext);

			SeriesGrouping seriesGrouping = null;

			if (vm.SeriesSettings != null)
			{
				seriesGrouping = SeriesGroupingFactory.CreateSeriesGrouping(
					templateContext.Plot, vm.SeriesSettings);
				templateContext.Plot.SeriesGroupings.Add(seriesGrouping);
			}

			// Groupings are added before values, and UpdateSeries runs after them because it reads
			// the series grouping built above. The plot is attached to the chart last.
			UpdateCategoryGroupings(templateContext, vm.CategoriesSettings);
			UpdateValues(templateContext, vm);
			if (seriesGrouping != null)
				UpdateSeries(templateContext, (string)seriesGrouping.Grouping.GroupExpressions.FirstOrDefault());
			chartDefinition.Plots.Add(templateContext.Plot);
		}
	}

	internal static class CategoryGroupingFactory
	{
		internal static CategoryGrouping CreateCategoryGrouping(CategoriesGrouping categoriesSettings)
		{
			// Because of this check, the null guards in SetGrouping and SetSorting are never
			// reached from this path.
			if (categoriesSettings == null)
				throw new ArgumentNullException();

			var result =
				new CategoryGrouping();
			SetGrouping(result, categoriesSettings);
			SetSorting(result, categoriesSettings);

			return result;
		}

		private static void SetSorting(CategoryGrouping result, CategoriesGrouping categoriesSettings)
		{
			// A Sorting value of zero adds no sort entry. Otherwise the sort is keyed on the raw
			// GroupBy field name.
			if (categoriesSettings == null || categoriesSettings.Sorting == 0)
				return;
			
			var sorting = SortingFactory.GetSorting(new SortingOption(categoriesSettings.Sorting, null), categoriesSettings.GroupBy.Name);
			result.Sorting.Add(sorting);
		}

		private static void SetGrouping(CategoryGrouping categoryGrouping, CategoriesGrouping categoriesSettings)
		{
			if (categoriesSettings == null)
				return;

			if (categoriesSettings.GroupBy == null)
				throw new ArgumentNullException("GroupBy");

			// Name and Label share the split form of the field name, while the group expression
			// uses the raw name.
			var groupingName = CaseSplitter.Convert(categoriesSettings.GroupBy.Name);
			categoryGrouping.Grouping = new Grouping
			{
				Label = groupingName,
				Name = groupingName
			};

			categoryGrouping.Grouping.GroupExpressions
				.Add(AggregationExpressionBuilder2.CreateDefaultExpression(categoriesSettings.GroupBy.Name, true));
		}
	}

	internal static class SeriesGroupingFactory
	{
		internal static SeriesGrouping CreateSeriesGrouping(Plot plot, SeriesGrouping2 seriesSettings)
		{
			if (seriesSettings == null || plot == null)
				throw new ArgumentNullException();

			var result =
				new SeriesGrouping();
			SetGrouping(result, seriesSettings);
			SetSorting(result, seriesSettings);

			return result;
		}

		private static void SetGrouping(SeriesGrouping seriesGrouping, SeriesGrouping2 seriesSettings)
		{
			if (seriesSettings == null)
				return;

			if (seriesSettings.GroupBy == null)
				throw new ArgumentNullException("GroupBy");

			var groupingName = CaseSplitter.Convert(seriesSettings.GroupBy.Name);
			seriesGrouping.Grouping = new Grouping
			{
				Label = groupingName,
				Name = groupingName,
			};
			seriesGrouping.Grouping.GroupExpressions
				.Add(AggregationExpressionBuilder2.CreateDefaultExpression(seriesSettings.GroupBy.Name, true));
		}

		/// <summary>
		/// These chart types always stack their series, whatever the series layout setting says.
		/// </summary>
		private static bool IsStackedArrangementType(DvChartTemplateType chartType)
		{
			return chartType == DvChartTemplateType.DoughnutStacked
				   || chartType == DvChartTemplateType.PieStacked
				   || chartType == DvChartTemplateType.Gauge
				   || chartType == DvChartTemplateType.FunnelStacked
				   || chartType == DvChartTemplateType.Funnel
				   || chartType == DvChartTemplateType.Pyramid
				   || chartType == DvChartTemplateType.PyramidStacked;
		}

		public static void SetLayoutType(Plot plot, ChartSettings vm)
		{
			// A null vm counts as Column, which is not a stacking type, so control moves to the
			// series check. With no series settings, the arrangement is left as it was.
			if (IsStackedArrangementType(vm?.PlotType ?? DvChartTemplateType.Column))
			{
				plot.Config.SeriesArrangement = Arrangement.Stack;
				return;
			}

			if (vm?.SeriesSettings != null)
			{
				// A Joint layout clusters the series side by side, and any other layout stacks
				// them.
				plot.Config.SeriesArrangement = vm.SeriesSettings.LayoutType == SeriesLayoutType.Joint
					? Arrangement.Cluster
					: Arrangement.Stack;
			}
		}

		private static void SetSorting(SeriesGrouping result, SeriesGrouping2 seriesSettings)
		{
			if (seriesSettings == null || seriesSettings.Sorting == 0)
				return;

			var sorting = SortingFactory.GetSorting(new SortingOption(seriesSettings.Sorting, null), seriesSettings.GroupBy.Name);
			result.Sorting.Add(sorting);
		}
	}

	internal abstract class DataSeriesBuilderBase
	{
		private IEnumerable<ChartValueSettingsBase> _values;

		protected abstract DataSeries CreateDataSeries(ChartValueSettingsBase valueItem,
			DataSeries dataSeries = null);

		protected DataSeriesBuilderBase(IEnumerable<ChartValueSettingsBase> values)
		{
			_values = values;
		}

		internal virtual IEnumerable<DataSeries> CreateValues()
		{
			// Walks the values by index, so Count and ElementAt enumerate the source again on each
			// pass. One series is yielded per value, in order.
			for (int i = 0; i < _values.Count(); i++)
			{
				var valueSettings = _values.ElementAt(i);
				var dataSeries = CreateDataSeries(valueSettings);
				yield return dataSeries;
			}
		}
	}

	internal sealed class SpanSeriesBuilder : DataSeriesBuilderBase
	{
		public SpanSeriesBuilder(IEnumerable<ChartValueSettingsBase> values) : base(values)
		{
		}

		protected override DataSeries CreateDataSeries(ChartValueSettingsBase valueItem,
			DataSeries dataSeries = null)
		{
			// Values that are not Default or not RangeValueSettings produce an empty DataSeries.
			// This keeps the number of output series equal to the number of inputs.
			if (valueItem.ValueType != ChartValueType.Default || !(valueItem is RangeValueSettings value))
				return new DataSeries();
			// Each range series holds two values, start first and then end. Captions are the split
			// field names, and values are default aggregate expressions over the raw names.
			return
				new DataSeries
				{
					Name = value.Caption,
					Values =
					{
						new DataValue
						{
							Caption = CaseSplitter.Convert(value.StartField.Name),
							Value = AggregationExpressionBuilder2.CreateDefaultExpression(value.StartField.Name, true)
						},
						new DataValue
						{
							Caption = CaseSplitter.Convert(value.EndField.Name),
							Value = AggregationExpressionBuilder2.CreateDefaultExpression(value.EndField.Name, true)
						}
					}
				};
		}
	}
}
