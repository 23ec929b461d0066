using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Documents.Primitives;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Represents the plot component.
	/// </summary>
	class PlotComponent : IPlot
	{
		/// <summary>
		/// These field names start with "=" so they are read as expressions; the sample data points
		/// and legends use them to recognise series, groups, sizes, colors, shapes and categories
		/// that were filled in for the preview.
		/// </summary>
		private const string STUB_SERIES_FIELDNAME = "=Series";
		private const string STUB_SERIESGROUP_FIELDNAME = "=SeriesGroup";
		private const string STUB_SIZE_FIELDNAME = "=StubSize";
		private const string STUB_COLOR_FIELDNAME = "=Color";
		private const string STUB_SHAPE_FIELDNAME = "=Shape";
		private const string STUB_CATEGORYGROUP_FIELDNAME = "=Category";

		/// <summary>
		/// Initializes a new instance of the <see cref="PlotComponent"/> class.
		/// </summary>
		/// <param name="plot">The plot.</param>
		/// <param name="evaluatorService">The expression evaluator service.</param>
		/// <param name="chart">The chart.</param>
		public PlotComponent(Plot plot, IExpressionEvaluatorService evaluatorService, Chart chart = null)
		{
			// The plot is cloned so that sample series, groupings and legend ranges can be added
			// without changing the report's own plot.
			Definition = ClonePlot(plot);
			Config = new PlotConfigComponent(plot.Config, evaluatorService, plot.Type);

			// When no category axis exists, catField is null and the "g" format is used below.
			var catField = chart!.PlotArea.Axes.Where(x => x.Type == AxisType.Category).Select(x => x.Format).FirstOrDefault();

			var flatteningLevelExpression = chart.PlotArea.Axes.Where(x => x.Type == AxisType.FlatteningLevel && x.Plots.Contains(plot.Name)).FirstOrDefault()?.Min?.Expression;
			// A missing or non-numeric minimum leaves flatteningLevel at 0, since TryParse sets
			// the out value to 0 on failure.
			int.TryParse(flatteningLevelExpression, out var flatteningLevel);
			DataPointCollection = new StubDataPointCollection(this, evaluatorService, catField.IsNullOrEmpty() ? "g" : catField.Expression, flatteningLevel);
			// The color and shape legends each get their own point collection instance built on
			// this plot.
			ColorLegend = new LegendSeriesComponent(Definition, new StubLegendPointCollection(this), Definition.ColorSeries, evaluatorService, chart);
			SizeLegend = new LegendSeriesComponent(Definition, new StubSizeLegendPointCollection(this), Definition.SizeSeries, evaluatorService, chart);
			ShapeLegend = new LegendSeriesComponent(Definition, new StubLegendPointCollection(this), Definition.ShapeSeries, evaluatorService, chart);
		}

		private Plot ClonePlot(Plot plot)
		{
			var copy = new Plot();
			copy.Type = plot.Type;
			copy.Name = plot.Name;
			// The grouping and series lists are copied with the same item objects, so editing an
			// item in the copy changes the report's plot too.
			copy.SeriesGroupings.AddRange(plot.SeriesGroupings.ToList());
			copy.CategoryGroupings.AddRange(plot.CategoryGroupings.ToList());
			Copy(plot.ColorSeries, copy.ColorSeries);
			Copy(plot.ShapeSeries, copy.ShapeSeries);
			Copy(plot.SizeSeries, copy.SizeSeries);
			copy.ColorSeries.Mode = plot.ColorSeries.Mode;
			copy.Config = plot.Config;
			copy.DataSeries.AddRange(plot.DataSeries.ToList());
			// Fill the stub if there are no data series.
			if (copy.DataSeries.Count == 0)
			{
				var ds = PlotDesigner.CreateDefaultDataSeries(plot, "Series", STUB_SERIES_FIELDNAME);
				if (plot.Type == PlotType.Funnel || plot.Type == PlotType.Pyramid || plot.Type == PlotType.Radar)
				{
					ds.Opacity = 0.7;
					ds.Marker.Opacity = 0.7;
					ds.Marker.BorderOpacity = 0.7;
				}
				copy.DataSeries.Add(ds);
				// Error plots get a second sample series built with the extra argument 1, so two
				// series are drawn.
				if (plot.Type == PlotType.Error)
				{
					ds = PlotDesigner.CreateDefaultDataSeries(plot, "Series", STUB_SERIES_FIELDNAME, 1);
					copy.DataSeries.Add(ds);
				}

				copy.CategoryGroupings.Clear();
				copy.SeriesGroupings.Clear();
				if (PlotDesigner.HasCategories(plot.Type))
				{
					var cgrouping = new CategoryGrouping();
					cgrouping.Grouping.GroupExpressions.Add(STUB_CATEGORYGROUP_FIELDNAME);
					copy.CategoryGroupings.Add(cgrouping);
				}
				// Stacked arrangement needs a series group to stack on, so one is added even for
				// plot types that would not otherwise have series groups.
				if (PlotDesigner.HasSeriesGroups(plot.Type) || plot.Config.SeriesArrangement == Arrangement.Stacked)
				{
					var sgrouping = new SeriesGrouping();
					sgrouping.Grouping.GroupExpressions.Add(STUB_SERIESGROUP_FIELDNAME);
					copy.SeriesGroupings.Add(sgrouping);
					if (plot.SupportedLegends.Contains(LegendType.Color))
					{
						copy.ColorSeries.Field = STUB_COLOR_FIELDNAME;
					}
					if (plot.SupportedLegends.Contains(LegendType.Shape))
					{
						copy.ShapeSeries.Field = !plot.ShapeSeries.Field.IsNullOrEmpty() ? STUB_SHAPE_FIELDNAME : plot.ShapeSeries.Field;
					}
				}
				if (plot.SupportedLegends.Contains(LegendType.Size))
				{
					if (plot.Type == PlotType.Funnel || plot.Type == PlotType.Pyramid)
					{
						copy.SizeSeries.Field = plot.SizeSeries.Field.IsNullOrEmpty() ? STUB_SIZE_FIELDNAME : plot.ShapeSeries.Field;
					}
					else
					{
						copy.SizeSeries.Field = plot.SizeSeries.Field.IsNullOrEmpty() ? plot.ShapeSeries.Field : STUB_SIZE_FIELDNAME;
					}
				}
			}
			else
			{
				if (plot.SupportedLegends.Contains(LegendType.Color))
				{
					copy.ColorSeries.Field = plot.ColorSeries.Field;
				}
				if (plot.SupportedLegends.Contains(LegendType.Shape))
				{
					copy.ShapeSeries.Field = plot.ShapeSeries.Field;
				}
				if (plot.SupportedLegends.Contains(LegendType.Size) && !plot.SizeSeries.Field.IsNullOrEmpty())
				{
					copy.SizeSeries.Field = STUB_SIZE_FIELDNAME;
				}
			}
			
			// Size legends with no ranges get four sample bands: 0-5, 5-10, 10-15 and 15-20, each
			// ending at its To value.
			if (plot.SupportedLegends.Contains(LegendType.Size))
			{
				copy.SizeSeries.IconColor = plot.SizeSeries.IconColor;
				if (plot.SizeSeries.RangeOptions.Count == 0)
				{
					var default1 = new LegendRangeOption() { Title = "0-5", To = 5 };
					var default2 = new LegendRangeOption() { Title = "5-10", To = 10 };
					var default3 = new LegendRangeOption() { Title = "10-15", To = 15 };
					var default4 = new LegendRangeOption() { Title = "15-20", To = 20 };
					copy.SizeSeries.RangeOptions.Add(default1);
					copy.SizeSeries.RangeOptions.Add(default2);
					copy.SizeSeries.RangeOptions.Add(default3);
					copy.SizeSeries.RangeOptions.Add(default4);
				}
				else
				{
					copy.SizeSeries.RangeOptions.AddRange(plot.SizeSeries.RangeOptions);
				}
				// Auto mode is switched to AutoRange because the sample data gives the size legend
				// nothing to build its entries from.
				if (copy.SizeSeries.Mode == LegendMode.Auto)
				{
					copy.SizeSeries.Mode = LegendMode.AutoRange;
				}
			}

			//If the plot has color legend and it has no data to build (auto mode) we will setting mode to AutoRange
			if (plot.SupportedLegends.Contains(LegendType.Color) && copy.ColorSeries.Mode == LegendMode.Auto) 
			{
				// for error mode set auto mode
				if (plot.Type == PlotType.Error)
				{
					copy.ColorSeries.Mode = LegendMode.Auto;
				}
				else
				{
					copy.ColorSeries.Mode = LegendMode.AutoRange;
				}
			}

			//If the plot has shape legend and it has no data to build (auto mode) we will setting mode to AutoRange
			if (plot.SupportedLegends.Contains(LegendType.Shape) && copy.ShapeSeries.Mode == LegendMode.Auto)
			{
				copy.ShapeSeries.Mode = LegendMode.AutoRange;
			}
			return copy;
		}

		/// <summary>
		/// Only display settings are copied here; Field, RangeOptions and IconColor are set by
		/// ClonePlot.
		/// </summary>
		private void Copy(LegendSeries original, LegendSeries clone)
		{
			clone.Title = original.Title;
			clone.TitleStyle = original.TitleStyle;
			clone.TextStyle = original.TextStyle;
			clone.Style = original.Style;
			clone.Mode = original.Mode;
			clone.Hidden = original.Hidden;
			clone.MaxWidth = original.MaxWidth;
			clone.MaxHeight = original.MaxHeight;
			clone.Position = original.Position;
			clone.Orientation = original.Orientation;
			clone.Action = original.Action;
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public PlotType Type => Definition.Type;

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name => Definition.Name;

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <value>
		/// The configuration.
		/// </value>
		public IPlotConfig Config { get; }

		/// <summary>
		/// Gets the data point collection.
		/// </summary>
		/// <value>
		/// The data point collection.
		/// </value>
		public IPointCollection<IPlotDataPoint> DataPointCollection { get; }

		/// <summary>
		/// Gets the color legend.
		/// </summary>
		/// <value>
		/// The color legend.
		/// </value>
		public ILegendSeries ColorLegend { get; }

		/// <summary>
		/// Gets the size legend.
		/// </summary>
		/// <value>
		/// The size legend.
		/// </value>
		public ILegendSeries SizeLegend { get; }

		/// <summary>
		/// Gets the shape legend.
		/// </summary>
		/// <value>
		/// The shape legend.
		/// </value>
		public ILegendSeries ShapeLegend { get; }

		/// <summary>
		/// Gets the series count.
		/// </summary>
		/// <value>
		/// The series count.
		/// </value>
		public int SeriesCount
		{
			get
			{
				// Only groupings whose expressions are all non-empty expressions are counted.
				var seriesGroupingCount = Definition.SeriesGroupings.Count(group =>
					group.Grouping.GroupExpressions.Count > 0 &&
					group.Grouping.GroupExpressions.All(x => x.IsExpression && !x.IsEmptyString));
				int count = Definition.DataSeries.Count;
				if (seriesGroupingCount > 0)
				{
					// Each counted grouping doubles the series: 2 data series with 1 grouping give
					// 2 * 1 * 2 = 4 series.
					count = count * seriesGroupingCount * 2;
				}
				// At least one series is always reported, so a plot with no data series still has
				// one to draw.
				return count == 0 ? 1 : count;
			}
		}

		/// <summary>
		/// Gets the categories count.
		/// </summary>
		/// <value>
		/// The categories count.
		/// </value>
		public int CategoriesCount =>
			Type != PlotType.Funnel &&
			Type != PlotType.Pyramid &&
			Type != PlotType.Gauge &&
			Type != PlotType.Scatter && Type != PlotType.Bubble && Type != PlotType.HighLowOpenClose && Type != PlotType.Gantt &&
			!Definition.CategoryGroupings.Any(group => group.Grouping.GroupExpressions.Count > 0 && group.Grouping.GroupExpressions.All(x => x.IsExpression && !x.IsEmptyString)) ? 1 : StubDataPoint.GetCategoriesCount(Type);

		/// <summary>
		/// Gets the definition.
		/// </summary>
		/// <value>
		/// The definition.
		/// </value>
		public Plot Definition { get; }

		/// <summary>
		/// Gets the name of the data collection.
		/// </summary>
		/// <value>
		/// The name of the data collection.
		/// </value>
		public string DataCollectionName => string.Empty;

		/// <summary>
		/// Gets the data element output.
		/// </summary>
		/// <value>
		/// The data element output.
		/// </value>
		public DataElementOutput DataElementOutput => DataElementOutput.Output;

		/// <summary>
		/// Gets the name of the data element.
		/// </summary>
		/// <value>
		/// The name of the data element.
		/// </value>
		public string DataElementName => string.Empty;
	}
}
