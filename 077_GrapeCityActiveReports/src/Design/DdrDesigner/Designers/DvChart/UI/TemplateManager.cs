/*
 * Builds and switches the chart templates of a plot in the chart designer. For each chart kind it
 * resets an existing plot and its X and Y axes, or creates them, then reshapes every data series'
 * value list to the count that kind needs. After that it sets the plot type, series arrangement,
 * axis scale and styling. ChartTemplateContext carries the plot, the axes and an optional plot
 * designer. Each of its edits goes through the designer's notifying collections when a designer is
 * present, and straight into the plot model otherwise. Both apply paths run in the same order:
 * reset, prepare series, apply the template, format both axes, then clear pointers and custom
 * labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using PlotType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

	/// <summary>
	/// Holds no state of its own; everything it changes lives in the Plot and Axis objects passed
	/// in and in the context it returns.
	/// </summary>
	internal static class TemplateManager
	{
		/// <summary>
		/// The Apply methods read and write Plot, AxisX and AxisY directly, but collection and
		/// legend edits go through the methods below. Each of those methods picks exactly one path:
		/// the plot designer's notifying operations when _PlotDesigner is set, or plain edits on
		/// Plot otherwise.
		/// </summary>
		internal class ChartTemplateContext
		{
			public Plot Plot
			{
				get;
			}

			public Axis AxisX
			{
				get;
			}

			public Axis AxisY
			{
				get;
			}

			/// <summary>
			/// Null when no designer was given or the designer has no selected plot; in that case
			/// every method below edits Plot directly.
			/// </summary>
			public PlotDesigner _PlotDesigner;

			public ChartTemplateContext(Plot plot, Axis axisX, Axis axisY, DvChartDesigner designer)
			{
				Plot = plot;
				AxisX = axisX;
				AxisY = axisY;
				// Taken from the designer's current selection, not from the plot argument;
				// whenever it is non-null, the methods below act through it instead of Plot.
				_PlotDesigner = designer?.SelectedPlot;
			}

			/// <summary>
			/// Model path unbinds the shape legend by replacing its action, emptying its field and
			/// setting its mode to None; designer path leaves that work to the shape legend
			/// designer's Clear.
			/// </summary>
			public void ClearShapes()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.ShapeLegendDesigner.Clear();
				}
				else
				{
					// A fresh Action object replaces whatever action was attached, rather than
					// editing the old one.
					Plot.ShapeSeries.Action = new Action();
					Plot.ShapeSeries.Field = ExpressionInfo.EmptyString;
					Plot.ShapeSeries.Mode = LegendMode.None;
				}
			}

			/// <summary>
			/// Same pattern as ClearShapes, applied to the size legend.
			/// </summary>
			public void ClearSizes()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.SizeLegendDesigner.Clear();
				}
				else
				{
					Plot.SizeSeries.Action = new Action();
					Plot.SizeSeries.Field = ExpressionInfo.EmptyString;
					Plot.SizeSeries.Mode = LegendMode.None;
				}
			}

			/// <summary>
			/// Same pattern as ClearShapes, applied to the color legend; ApplyDefaultTemplate and
			/// the Candlestick and high-low templates rely on it to drop color bindings.
			/// </summary>
			public void ClearColor()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.ColorLegendDesigner.Clear();
				}
				else
				{
					Plot.ColorSeries.Action = new Action();
					Plot.ColorSeries.Field = ExpressionInfo.EmptyString;
					Plot.ColorSeries.Mode = LegendMode.None;
				}
			}

			/// <summary>
			/// Designer path uses ClearWithNotify so the designer's grouping list raises change
			/// notifications; model path just empties the collection.
			/// </summary>
			public void ClearSeriesGroupings()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.SeriesGroupings.ClearWithNotify();
				}
				else
				{
					Plot.SeriesGroupings.Clear();
				}
			}

			/// <summary>
			/// Removes every category grouping; the Pie, Pyramid, Funnel and Gauge templates call
			/// this so those plots end up with no category grouping.
			/// </summary>
			public void ClearCategory()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.CategoryGroupings.ClearWithNotify();
				}
				else
				{
					Plot.CategoryGroupings.Clear();
				}
			}

			/// <summary>
			/// Sets only the mode of the color legend, keeping its field and action, unlike
			/// ClearColor.
			/// </summary>
			public void ApplyColorLegendMode(LegendMode mode)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.ColorLegendDesigner.Mode = mode;
				}
				else
				{
					Plot.ColorSeries.Mode = mode;
				}
			}

			/// <summary>
			/// Removes every data series, not just their values; only ClearTemplate calls this.
			/// </summary>
			public void ClearDataSeries()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.DataSeries.ClearWithNotify();
				}
				else
				{
					Plot.DataSeries.Clear();
				}
			}

			/// <summary>
			/// The ?. only skips a series entry that is null; seriesIndex is the series' position,
			/// as counted by the Prepare methods' loops.
			/// </summary>
			public void ClearValues(int seriesIndex)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.DataSeries[seriesIndex]?.DataValues.ClearWithNotify();
				}
				else
				{
					Plot.DataSeries[seriesIndex]?.Values.Clear();
				}
			}

			/// <summary>
			/// Designer path looks the value up at valueIndex and removes it by reference; model
			/// path removes by position.
			/// </summary>
			public void RemoveValuesAt(int seriesIndex, int valueIndex)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.DataSeries[seriesIndex]?.DataValues?.RemoveWithNotify(_PlotDesigner.DataSeries[seriesIndex]?.DataValues?[valueIndex]);
				}
				else
				{
					Plot.DataSeries[seriesIndex]?.Values?.RemoveAt(valueIndex);
				}
			}

			/// <summary>
			/// seriesIndex defaults to the first series; the Prepare methods always pass their loop
			/// index.
			/// </summary>
			public void AddValues(IEnumerable<DataValue> dataValues, int seriesIndex = 0)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.DataSeries[seriesIndex]?.DataValues?.AddRangeWithNotify(dataValues);
				}
				else
				{
					Plot.DataSeries[seriesIndex]?.Values?.AddRange(dataValues);
				}
			}

			/// <summary>
			/// Appends the given category groupings to the existing ones; nothing is cleared first.
			/// </summary>
			public void AddCategories(Collection<CategoryGrouping> categories)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.CategoryGroupings.AddRangeWithNotify(categories);
				}
				else
				{
					Plot.CategoryGroupings.AddRange(categories);
				}
			}

			/// <summary>
			/// Appends pointers to the plot configuration, through the designer's notifying list
			/// when one is present.
			/// </summary>
			public void AddPointers(Collection<Pointer> pointers)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.Config.Pointers.AddRangeWithNotify(pointers);
				}
				else
				{
					Plot.Config.Pointers.AddRange(pointers);
				}
			}

			/// <summary>
			/// Appends custom labels to the plot configuration, following the same two paths as
			/// AddPointers.
			/// </summary>
			public void AddCustomLabels(Collection<CustomLabel> customLabels)
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.Config.CustomLabels.AddRangeWithNotify(customLabels);
				}
				else
				{
					Plot.Config.CustomLabels.AddRange(customLabels);
				}
			}

			/// <summary>
			/// Called at the end of both apply paths, so every template switch leaves the plot with
			/// no pointers.
			/// </summary>
			public void ClearPointers()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.Config.Pointers.ClearWithNotify();
				}
				else
				{
					Plot.Config.Pointers.Clear();
				}
			}

			/// <summary>
			/// Also called at the end of both apply paths, so custom labels never survive a
			/// template switch.
			/// </summary>
			public void ClearCustomLabels()
			{
				if (_PlotDesigner != null)
				{
					_PlotDesigner.Config.CustomLabels.ClearWithNotify();
				}
				else
				{
					Plot.Config.CustomLabels.Clear();
				}
			}

			/// <summary>
			/// Removes only overlays of type ReferenceBand; other overlay types stay.
			/// </summary>
			public void ClearReferenceBands()
			{

				if (_PlotDesigner != null)
				{
					// ToList snapshots the matching overlays first, so the loop never enumerates
					// the collection it is removing from.
					foreach (OverlayDesigner overlay in _PlotDesigner.Config.Overlays.Where(a => a.Type == OverlayType.ReferenceBand).ToList())
					{
						_PlotDesigner.Config.Overlays.RemoveWithNotify(overlay);
					}
				}
				else
				{
					// Same snapshot-then-remove pattern on the model's overlay collection.
					foreach (Overlay overlay in Plot.Config.Overlays.Where(a => a.Type == OverlayType.ReferenceBand).ToList())
					{
						Plot.Config.Overlays.Remove(overlay);
					}
				}
			}
		}

		/// <summary>
		/// Default titles for newly created X and Y axes.
		/// </summary>
		private const string AxisXTitle = "Category";
		private const string AxisYTitle = "Value";
		/// <summary>
		/// Name given to a newly created plot; new axes list this name in their Plots collection.
		/// </summary>
		private const string PlotName = "Plot1";
		/// <summary>
		/// Border style string applied to axis lines, grid lines and series borders throughout.
		/// </summary>
		private const string SolidBorderStyle = "Solid";

		/// <summary>
		/// Passes null for plot and axes, so CreateTemplateContext builds a new plot named Plot1
		/// and two titled axes, and no designer, so every edit goes to the model.
		/// </summary>
		public static ChartTemplateContext CreateContext(Chart chart, DvChartTemplateType type)
		{
			return ApplyTemplate(chart, null, null, null, type);
		}

		/// <summary>
		/// Runs the full sequence for one template type: reset or create the plot and axes, reshape
		/// series values, apply the template's settings, then format the axes and clear pointers
		/// and custom labels. Designer-backed edits happen when designer is non-null.
		/// </summary>
		public static ChartTemplateContext ApplyTemplate(Chart chart, Plot existingPlot, Axis axisX, Axis axisY, DvChartTemplateType type, DvChartDesigner designer = null)
		{
			// The reset comes first, so settings left by a previous template (swapped axes, inner
			// radius, series opacity, marker shape) do not leak into the new one.
			ChartTemplateContext ctx = CreateTemplateContext(chart, existingPlot, axisX, axisY, designer);
			switch (type)
			{
				// Single-value kinds reduce each series to one Y value before the column settings
				// are applied.
				case DvChartTemplateType.Column:
				case DvChartTemplateType.ColumnStacked:
				case DvChartTemplateType.ColumnPercent:
					PrepareSingleValueSeries(ctx);
					ApplyColumnTemplate(ctx, type);
					break;
				// Range kinds need a lower and an upper value per series, hence 2.
				case DvChartTemplateType.RangeColumn:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeColumnTemplate(ctx);
					break;
				case DvChartTemplateType.Bar:
				case DvChartTemplateType.BarStacked:
				case DvChartTemplateType.BarPercent:
					PrepareSingleValueSeries(ctx);
					ApplyBarTemplate(ctx, type);
					break;
				case DvChartTemplateType.RangeBar:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeBarTemplate(ctx);
					break;
				case DvChartTemplateType.Line:
				case DvChartTemplateType.LineSmooth:
					// Line charts get X and Y value pairs rather than a single value.
					PrepareXYSeries(ctx);
					ApplyLineTemplate(ctx, type);
					break;
				case DvChartTemplateType.Area:
				case DvChartTemplateType.AreaStacked:
				case DvChartTemplateType.AreaPercent:
					PrepareSingleValueSeries(ctx);
					ApplyAreaTemplate(ctx, type);
					break;
				case DvChartTemplateType.RangeArea:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeAreaTemplate(ctx);
					break;
				case DvChartTemplateType.Pie:
				case DvChartTemplateType.PieStacked:
				case DvChartTemplateType.Doughnut:
				case DvChartTemplateType.DoughnutStacked:
					PrepareSingleValueSeries(ctx);
					ApplyPieTemplate(ctx, type);
					break;
				case DvChartTemplateType.Spiral:
				case DvChartTemplateType.SpiralStacked:
				case DvChartTemplateType.SpiralPercent:
					PrepareSingleValueSeries(ctx);
					ApplySpiralTemplate(ctx, type);
					break;
				case DvChartTemplateType.Polar:
				case DvChartTemplateType.PolarStacked:
				case DvChartTemplateType.PolarPercent:
					PrepareSingleValueSeries(ctx);
					ApplyPolarTemplate(ctx, type);
					break;
				case DvChartTemplateType.Pyramid:
				case DvChartTemplateType.PyramidStacked:
					PrepareSingleValueSeries(ctx);
					ApplyPyramidTemplate(ctx, type);
					break;
				case DvChartTemplateType.Funnel:
				case DvChartTemplateType.FunnelStacked:
					PrepareSingleValueSeries(ctx);
					ApplyFunnelTemplate(ctx, type);
					break;
				case DvChartTemplateType.Bubble:
					PrepareXYSeries(ctx);
					ApplyBubbleTemplate(ctx);
					break;
				// Scatter has no preparation step; series values are left exactly as they were.
				case DvChartTemplateType.Scatter:
					ApplyScatterTemplate(ctx);
					break;
				case DvChartTemplateType.Gantt:
					PrepareMultiValueSeries(ctx, 2);
					ApplyGanttTemplate(ctx);
					break;
				case DvChartTemplateType.Candlestick:
					PrepareMultiValueSeries(ctx, 4);
					ApplyCandlestickTemplate(ctx);
					break;
				case DvChartTemplateType.HighLowClose:
				case DvChartTemplateType.HighLowOpenClose:
					// HighLowClose needs high, low and close (3); HighLowOpenClose also needs open
					// (4).
					PrepareMultiValueSeries(ctx, type == DvChartTemplateType.HighLowClose ? 3 : 4);
					ApplyHighLowOpenCloseTemplate(ctx, type);
					break;
				case DvChartTemplateType.RadarArea:
					PrepareSingleValueSeries(ctx);
					// Radar kinds set grid lines on both axes before the template, overriding the
					// baseline grid from CreateTemplateContext.
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarAreaTemplate(ctx);
					break;
				case DvChartTemplateType.RadarBubble:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarBubbleTemplate(ctx);
					break;
				case DvChartTemplateType.RadarScatter:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarScatterTemplate(ctx);
					break;
				case DvChartTemplateType.RadarLine:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarLineTemplate(ctx);
					break;
				case DvChartTemplateType.Gauge:
					PrepareSingleValueSeries(ctx);
					ApplyGaugeTemplate(ctx);
					break;
				default:
					// Any template type not listed above throws, and nothing after the switch
					// runs; the plot and axes have already been reset by then.
					throw new ArgumentOutOfRangeException("type", type, null);
			}

			// Runs after the switch because Format depends on the Scale each template just chose.
			SetAxisFormat(ctx.AxisX);
			SetAxisFormat(ctx.AxisY);

			// Pointers and custom labels are cleared after every template, whatever its kind.
			ctx.ClearPointers();
			ctx.ClearCustomLabels();
			return ctx;
		}

		/// <summary>
		/// Maps an existing plot's PlotType to a template and applies it, keeping the plot's
		/// stacking, percentage scaling and inner radius. existingPlot must be non-null, because
		/// its Config is read before the context is built.
		/// </summary>
		public static ChartTemplateContext ApplyDefaultTemplate(Chart chart, Plot existingPlot, Axis axisX, Axis axisY, Core.ReportItems.Chart.Definition.PlotType plotType, DvChartDesigner designer = null)
		{
			var bodyPlot = existingPlot;
			var isSwapped = bodyPlot.Config.SwapAxes;
			var isStacked = bodyPlot.Config.SeriesArrangement == Arrangement.Stack;
			// The plot counts as scaled when any Y axis of the chart lists the plot's name and
			// uses a percentage scale.
			var isScaled = chart.PlotArea.Axes.Any(a => a.Type == AxisType.Y && a.Plots.Contains(bodyPlot.Name) && a.Scale == ValueScaleType.Percentage);
			// Captured before CreateTemplateContext, because ResetPlot puts InnerRadius back to
			// its default value.
			var innerRadius = bodyPlot.Config.InnerRadius;
			ChartTemplateContext ctx = CreateTemplateContext(chart, bodyPlot, axisX, axisY, designer);
			// Example: plotType Area, stacked and scaled gives "AreaPercent"; stacked only gives
			// "AreaStacked".
			var appropriateTemplateType = BuildAppropriateTemplateType(plotType.ToString(), isStacked, isScaled);
			// Unlike ApplyTemplate, this path always clears the color legend before the
			// type-specific work.
			ctx.ClearColor();
			switch (plotType)
			{
				case Core.ReportItems.Chart.Definition.PlotType.Bar:
					PrepareSingleValueSeries(ctx);
					ApplyBarTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Line:
					PrepareXYSeries(ctx);
					ApplyLineTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Pie:
					//Appropriate template type for Pie should be re-assigned based on Config.InnerRadius value:
					if (innerRadius > Single.Epsilon)
					{
						// Any inner radius above Single.Epsilon counts as a doughnut. The name
						// passed already ends in "Stacked", so BuildAppropriateTemplateType
						// appends nothing and returns DoughnutStacked whatever isStacked is.
						appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.DoughnutStacked.ToString(), isStacked, false);
					}
					else
					{
						// Same trace as above: "PieStacked" already ends in "Stacked", so the
						// result is PieStacked.
						appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.PieStacked.ToString(), isStacked, false);
					}
					PrepareSingleValueSeries(ctx);
					ApplyPieTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Area:
					PrepareSingleValueSeries(ctx);
					ApplyAreaTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Pyramid:
					PrepareSingleValueSeries(ctx);
					// The base name already ends in "Stacked", so the result is PyramidStacked and
					// isStacked and isScaled make no difference here.
					appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.PyramidStacked.ToString(), isStacked, isScaled);
					ApplyPyramidTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Funnel:
					PrepareSingleValueSeries(ctx);
					// Same trace as Pyramid: the result is FunnelStacked.
					appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.FunnelStacked.ToString(), isStacked, isScaled);
					ApplyFunnelTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Scatter:
					ApplyScatterTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Bubble:
					PrepareXYSeries(ctx);
					ApplyBubbleTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Gantt:
					PrepareMultiValueSeries(ctx, 2);
					ApplyGanttTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Candlestick:
					PrepareMultiValueSeries(ctx, 4);
					ApplyCandlestickTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.HighLowClose:
				case Core.ReportItems.Chart.Definition.PlotType.HighLowOpenClose:
					PrepareMultiValueSeries(ctx, plotType == Core.ReportItems.Chart.Definition.PlotType.HighLowClose ? 3 : 4);
					// The template type was built from the plot type name; for example a stacked
					// HighLowClose gives "HighLowCloseStacked", which fails to parse and falls
					// back to HighLowClose.
					ApplyHighLowOpenCloseTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.PolarColumn:
					PrepareSingleValueSeries(ctx);
					// PolarColumn plots map to the Spiral family; for example a stacked plot gives
					// SpiralStacked and a scaled one gives SpiralPercent.
					appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.Spiral.ToString(), isStacked, isScaled);
					ApplySpiralTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.PolarBar:
					PrepareSingleValueSeries(ctx);
					// PolarBar plots map to the Polar family, with the same suffix rules.
					appropriateTemplateType = BuildAppropriateTemplateType(DvChartTemplateType.Polar.ToString(), isStacked, isScaled);
					ApplyPolarTemplate(ctx, appropriateTemplateType);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RadarArea:
					PrepareSingleValueSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarAreaTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RadarBubble:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarBubbleTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RadarScatter:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarScatterTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RadarLine:
					PrepareXYSeries(ctx);
					SetUpRadarAxis(ctx.AxisX, ctx.AxisY);
					ApplyRadarLineTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RangeArea:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeAreaTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RangeBar:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeBarTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.RangeColumn:
					PrepareMultiValueSeries(ctx, 2);
					ApplyRangeColumnTemplate(ctx);
					break;
				case Core.ReportItems.Chart.Definition.PlotType.Gauge:
					PrepareSingleValueSeries(ctx);
					ApplyGaugeTemplate(ctx);
					break;
				// Column and any plot type not listed above fall back to the column template.
				case Core.ReportItems.Chart.Definition.PlotType.Column:
				default:
					PrepareSingleValueSeries(ctx);
					ApplyColumnTemplate(ctx, appropriateTemplateType);
					break;
			}

			SetAxisFormat(ctx.AxisX);
			SetAxisFormat(ctx.AxisY);

			ctx.ClearPointers();
			ctx.ClearCustomLabels();
			return ctx;
		}

		/// <summary>
		/// Builds a template type name from a plot type name plus a suffix, then parses it. Percent
		/// wins over Stacked when both flags are set. A name that already ends in either suffix is
		/// left as it is.
		/// </summary>
		public static DvChartTemplateType BuildAppropriateTemplateType(string plotType, bool isStacked, bool isScaled)
		{
			//PolarColumn should be replaced with Spiral
			if (plotType.StartsWith(Core.ReportItems.Chart.Definition.PlotType.PolarColumn.ToString()))
			{
				// The whole name is replaced, so any suffix after "PolarColumn" is dropped before
				// the suffix rules below add one back.
				plotType = DvChartTemplateType.Spiral.ToString();
			}
			//PolarBar should be replaced with Polar
			else if (plotType.StartsWith(Core.ReportItems.Chart.Definition.PlotType.PolarBar.ToString()))
			{
				plotType = DvChartTemplateType.Polar.ToString();
			}
			//Append Percent/Stacked based on Axis type:
			var templateTypeBuilder = new StringBuilder(plotType);
			// Example: ("Column", true, false) becomes "ColumnStacked"; ("Column", true, true)
			// becomes "ColumnPercent"; ("Column", false, false) stays "Column".
			if (!plotType.EndsWith("Percent") && !plotType.EndsWith("Stacked"))
			{
				if (isScaled)
				{
					templateTypeBuilder.Append("Percent");
				}
				else if (isStacked)
				{
					templateTypeBuilder.Append("Stacked");
				}
			}

			DvChartTemplateType appropriateTemplateType;
			// Two-step parse: if the suffixed name is not a member (for example "LinePercent" when
			// no such member exists), the bare name is tried. If that also fails, the result is
			// Column.
			if (!Enum.TryParse(templateTypeBuilder.ToString(), out appropriateTemplateType))
			{
				if (!Enum.TryParse(plotType, out appropriateTemplateType))
				{
					appropriateTemplateType = DvChartTemplateType.Column;
				}
			}

			return appropriateTemplateType;
		}

		/// <summary>
		/// Resets the plot and axes, then empties categories, color, series groupings, shape and
		/// size legends and all data series. The plot type is left unchanged; axis formats are
		/// recomputed from the reset (linear) scale.
		/// </summary>
		public static ChartTemplateContext ClearTemplate(Chart chart, Plot existingPlot, Axis axisX, Axis axisY, DvChartDesigner designer = null)
		{
			ChartTemplateContext ctx = CreateTemplateContext(chart, existingPlot, axisX, axisY, designer);

			ctx.ClearCategory();
			ctx.ClearColor();
			ctx.ClearSeriesGroupings();
			ctx.ClearShapes();
			ctx.ClearSizes();
			ctx.ClearDataSeries();

			SetAxisFormat(ctx.AxisX);
			SetAxisFormat(ctx.AxisY);
			return ctx;
		}

		/// <summary>
		/// Reuses the given plot and axes after resetting them in place, or creates new ones when
		/// they are null. It also sets the grid baseline that every template starts from.
		/// </summary>
		private static ChartTemplateContext CreateTemplateContext(Chart chart, Plot existingPlot, Axis axisX, Axis axisY, DvChartDesigner designer)
		{
			// ResetPlot returns the same instance it was given, so plot is null only when
			// existingPlot was null.
			var plot = existingPlot != null ? existingPlot.ResetPlot() : null;
			if (plot == null)
			{
				plot = CreatePlot();
			}
			existingPlot = plot;
			var refAxisX = axisX != null ? axisX.ResetAxis() : null;
			if (refAxisX == null)
			{
				// A new axis is linked to the plot through its Plots list, which holds the plot's
				// name.
				refAxisX = CreateAxis(chart, AxisXTitle, AxisType.X, existingPlot.Name);
			}
			axisX = refAxisX;
			var refAxisY = axisY != null ? axisY.ResetAxis() : null;
			if (refAxisY == null)
			{
				refAxisY = CreateAxis(chart, AxisYTitle, AxisType.Y, existingPlot.Name);
			}
			axisY = refAxisY;

			// Baseline grid: solid major grid on Y, none on X. The radar and spiral templates
			// later turn the X grid back on.
			axisY.MajorGrid = true;
			axisY.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
			axisX.MajorGrid = false;
			//When a Plot type is Gauge, the "Series2" field visible in the Legend when it has to be no longer visible
			if (existingPlot.Type == Core.ReportItems.Chart.Definition.PlotType.Gauge)
			{
				// Type is read after the reset; ResetPlot does not change Type, so a plot that was
				// a Gauge is still seen as one here.
				existingPlot.ColorSeries.Mode = LegendMode.None;
			}
			return new ChartTemplateContext(existingPlot, axisX, axisY, designer);
		}

		/// <summary>
		/// The returned wizard context is built from the designer alone.
		/// </summary>
		public static ChartWizardContext CreateWizardContext(Chart chart, DvChartDesigner designer)
		{
			var plot = CreatePlot();
			CreateAxis(chart, AxisXTitle, AxisType.X, plot.Name);
			CreateAxis(chart, AxisYTitle, AxisType.Y, plot.Name);
			return new ChartWizardContext(designer);
		}

		/// <summary>
		/// Plot types whose series hold an X value at index 0 followed by a Y value;
		/// PrepareSingleValueSeries uses this to tell when the first value is an X.
		/// </summary>
		private static bool IsXYChart(Core.ReportItems.Chart.Definition.PlotType type)
		{
			switch (type)
			{
				case Core.ReportItems.Chart.Definition.PlotType.Scatter:
				case Core.ReportItems.Chart.Definition.PlotType.RadarScatter:
				case Core.ReportItems.Chart.Definition.PlotType.Bubble:
				case Core.ReportItems.Chart.Definition.PlotType.RadarBubble:
				case Core.ReportItems.Chart.Definition.PlotType.Line:
				case Core.ReportItems.Chart.Definition.PlotType.RadarLine:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Column keeps series side by side (Cluster); ColumnStacked and ColumnPercent stack them,
		/// and only ColumnPercent switches Y to a percentage scale.
		/// </summary>
		private static void ApplyColumnTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Column;
			ctx.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Column ? Arrangement.Cluster : Arrangement.Stack;
			ctx.AxisY.Scale = type == DvChartTemplateType.ColumnPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
			// Reposition mode for overlapping labels is turned into Auto here and in every other
			// template; any other overlap mode is kept.
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Range columns always cluster; the Y scale stays as ResetAxis left it (linear).
		/// </summary>
		private static void ApplyRangeColumnTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RangeColumn;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Turns on major grids on both axes, hides the X axis line and gives the X grid a solid
		/// style, overriding the baseline from CreateTemplateContext.
		/// </summary>
		private static void SetUpRadarAxis(Axis axisX, Axis axisY)
		{
			axisY.MajorGrid = true;
			axisX.MajorGrid = true;
			axisX.AxisLine = false;
			axisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
		}

		/// <summary>
		/// SwapAxes set to true is what ResolveTemplateType later uses to report a Bar template
		/// rather than a Column one.
		/// </summary>
		private static void ApplyBarTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Bar;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Bar ? Arrangement.Cluster : Arrangement.Stack;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.AxisY.Scale = type == DvChartTemplateType.BarPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		private static void ApplyRangeBarTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RangeBar;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.SwapAxes = true;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Shows markers on every series, gives series lines a solid border and empties their
		/// border color. Shape and size legends are left as they are.
		/// </summary>
		private static void ApplyLineTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Line;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Marker.Visible = true;
				a.Style.BorderStyle.Default = SolidBorderStyle;
				a.Style.BorderColor.Default = ExpressionInfo.EmptyString;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			// LineSmooth selects spline interpolation; every other type passed here gets straight
			// line segments.
			ctx.Plot.Config.LineAspect = type == DvChartTemplateType.LineSmooth ? LineAspect.Spline : LineAspect.Line;
			ctx.AxisY.Scale = type == DvChartTemplateType.ColumnPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
		}

		/// <summary>
		/// Area clusters its series; AreaStacked and AreaPercent stack them, and only AreaPercent
		/// uses a percentage Y scale.
		/// </summary>
		private static void ApplyAreaTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Area;
			ctx.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Area ? Arrangement.Cluster : Arrangement.Stack;
			ctx.AxisY.Scale = type == DvChartTemplateType.AreaPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		private static void ApplyRangeAreaTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RangeArea;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Pie and Doughnut cluster their series; the stacked variants stack them and put both axes
		/// on a percentage scale. The X axis is hidden, and the bar geometry set here replaces the
		/// values ResetPlot wrote.
		/// </summary>
		private static void ApplyPieTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			var arrangement = type == DvChartTemplateType.Pie || type == DvChartTemplateType.Doughnut ? Arrangement.Cluster : Arrangement.Stack;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Pie;
			ctx.Plot.Config.SwapAxes = false;
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Config.AxisMode = AxisMode.Radial;
			// 0.5 marks a doughnut. ResolveTemplateType treats any non-zero inner radius as a
			// doughnut, and ApplyDefaultTemplate treats any radius above Single.Epsilon as one.
			ctx.Plot.Config.InnerRadius = type == DvChartTemplateType.Doughnut || type == DvChartTemplateType.DoughnutStacked ? 0.5 : 0;
			ctx.Plot.Config.SeriesArrangement = arrangement;
			ctx.AxisX.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
			ctx.AxisY.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
			ctx.AxisX.Position = AxisPosition.None;

			ctx.Plot.Config.Bar.BottomWidth = 0.55;
			ctx.Plot.Config.Bar.NeckHeight = 1;
			ctx.Plot.Config.Bar.TopWidth = 0.55;
			ctx.Plot.Config.Bar.Overlap = 0;
			ctx.Plot.Config.Bar.Width = 1;
			
			// legends:
			if (ctx.Plot.SeriesGroupings.Count == 0)
			{
				// With no series groupings, a color legend in Custom or SeriesGroups mode is
				// turned off; other modes are kept.
				if (ctx.Plot.ColorSeries.Mode == LegendMode.Custom || ctx.Plot.ColorSeries.Mode == LegendMode.SeriesGroups)
				{
					ctx.ApplyColorLegendMode(LegendMode.None);
				}
			}

			// Pie plots end up with no category groupings, so any categories the plot had are lost
			// on this switch.
			ctx.ClearCategory();
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Uses the PolarColumn plot type on a radial axis covering a full 360-degree sweep from
		/// angle 0.
		/// </summary>
		private static void ApplySpiralTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Config.AxisMode = AxisMode.Radial;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.PolarColumn;
			ctx.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Spiral ? Arrangement.Cluster : Arrangement.Stack;
			// Y grid lines get border style "None" while the X grid is turned on and solid, so
			// only the X grid is drawn with a visible border.
			ctx.AxisY.MajorGridStyle.BorderStyle.Default = "None";
			ctx.AxisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
			ctx.AxisX.MajorGrid = true;
			ctx.AxisY.Scale = type == DvChartTemplateType.SpiralPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Uses the PolarBar plot type with swapped axes on a full radial sweep; PolarStacked and
		/// PolarPercent stack the series.
		/// </summary>
		private static void ApplyPolarTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Config.AxisMode = AxisMode.Radial;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.PolarBar;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Polar ? Arrangement.Cluster : Arrangement.Stack;
			ctx.AxisY.Scale = type == DvChartTemplateType.PolarPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Same arrangement and scale rules as Pie, but with its own bar geometry; categories are
		/// cleared and the legend rule matches Pie.
		/// </summary>
		private static void ApplyPyramidTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			var arrangement = type == DvChartTemplateType.Pyramid ? Arrangement.Cluster : Arrangement.Stack;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Pyramid;
			ctx.Plot.Config.SeriesArrangement = arrangement;
			ctx.AxisX.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
			ctx.AxisY.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;

			// These five values overwrite the bar geometry that ResetPlot set.
			ctx.Plot.Config.Bar.BottomWidth = 0.9;
			ctx.Plot.Config.Bar.NeckHeight = 0;
			ctx.Plot.Config.Bar.TopWidth = 0;
			ctx.Plot.Config.Bar.Overlap = 0;
			ctx.Plot.Config.Bar.Width = 0;
			// legends:
			if (ctx.Plot.SeriesGroupings.Count == 0)
			{
				if (ctx.Plot.ColorSeries.Mode == LegendMode.Custom || ctx.Plot.ColorSeries.Mode == LegendMode.SeriesGroups)
				{
					ctx.ApplyColorLegendMode(LegendMode.None);
				}
			}

			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearCategory();
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Same structure as Pyramid with different bar geometry values.
		/// </summary>
		private static void ApplyFunnelTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			var arrangement = type == DvChartTemplateType.Funnel ? Arrangement.Cluster : Arrangement.Stack;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Funnel;
			ctx.Plot.Config.SeriesArrangement = arrangement;
			ctx.AxisX.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
			ctx.AxisY.Scale = arrangement == Arrangement.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;

			ctx.Plot.Config.Bar.BottomWidth = 0.3;
			ctx.Plot.Config.Bar.NeckHeight = 0;
			ctx.Plot.Config.Bar.TopWidth = 0.9;
			ctx.Plot.Config.Bar.Overlap = 0;
			ctx.Plot.Config.Bar.Width = 0.9;
			
			// legends:
			if (ctx.Plot.SeriesGroupings.Count == 0)
			{
				if (ctx.Plot.ColorSeries.Mode == LegendMode.Custom || ctx.Plot.ColorSeries.Mode == LegendMode.SeriesGroups)
				{
					ctx.ApplyColorLegendMode(LegendMode.None);
				}
			}
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearCategory();
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Shows dot markers at 0.7 opacity for the series fill, marker fill and marker border. The
		/// shape legend is cleared, but unlike most templates the size legend is kept.
		/// </summary>
		private static void ApplyBubbleTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Bubble;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Marker.Visible = true;
				a.Marker.Shape = MarkerShape.Dot;
				a.Opacity = 0.7;
				a.Marker.Opacity = 0.7;
				a.Marker.BorderOpacity = 0.7;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
		}

		/// <summary>
		/// Shows markers on every series; shape and size legends are cleared.
		/// </summary>
		private static void ApplyScatterTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Scatter;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Marker.Visible = true;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Gantt uses swapped axes and clustered series.
		/// </summary>
		private static void ApplyGanttTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Gantt;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.SwapAxes = true;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Besides shape and size legends, this also removes reference-band overlays, series
		/// groupings and the color legend, and draws both series borders and the Y axis line solid.
		/// </summary>
		private static void ApplyCandlestickTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Candlestick;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Style.BorderStyle.Default = SolidBorderStyle;
			});
			ctx.AxisY.LineStyle.BorderStyle.Default = SolidBorderStyle;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearReferenceBands();
			ctx.ClearShapes();
			ctx.ClearSizes();
			ctx.ClearSeriesGroupings();
			ctx.ClearColor();
		}

		/// <summary>
		/// type selects between the two plot types. As with Candlestick, it clears reference bands,
		/// groupings and legends, and it also turns the Y major grid off.
		/// </summary>
		private static void ApplyHighLowOpenCloseTemplate(ChartTemplateContext ctx, DvChartTemplateType type)
		{
			ctx.Plot.Type = type == DvChartTemplateType.HighLowClose ? Core.ReportItems.Chart.Definition.PlotType.HighLowClose : Core.ReportItems.Chart.Definition.PlotType.HighLowOpenClose;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Style.BorderStyle.Default = SolidBorderStyle;
			});
			ctx.AxisY.MajorGrid = false;
			ctx.AxisY.LineStyle.BorderStyle.Default = SolidBorderStyle;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearReferenceBands();
			ctx.ClearShapes();
			ctx.ClearSizes();
			ctx.ClearSeriesGroupings();
			ctx.ClearColor();
		}

		/// <summary>
		/// Radar kinds use a polygonal axis with swapped axes and a full sweep; area series are
		/// drawn at 0.7 opacity.
		/// </summary>
		private static void ApplyRadarAreaTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RadarArea;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.Config.AxisMode = AxisMode.Polygonal;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Opacity = 0.7;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
			ctx.ClearSizes();
		}

		/// <summary>
		/// Markers and series are drawn at 0.7 opacity; the shape legend is cleared, but the size
		/// legend is kept.
		/// </summary>
		private static void ApplyRadarBubbleTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RadarBubble;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.AxisMode = AxisMode.Polygonal;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Marker.Visible = true;
				a.Opacity = 0.7;
				a.Marker.Opacity = 0.7;
				a.Marker.BorderOpacity = 0.7;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearShapes();
		}

		/// <summary>
		/// Solid series lines with visible markers; this template clears no legends.
		/// </summary>
		private static void ApplyRadarLineTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RadarLine;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.Config.AxisMode = AxisMode.Polygonal;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Style.BorderStyle.Default = SolidBorderStyle;
				a.Style.BorderColor.Default = ExpressionInfo.EmptyString;
				a.Marker.Visible = true;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
		}

		/// <summary>
		/// Only the size legend is cleared; the shape legend is kept.
		/// </summary>
		private static void ApplyRadarScatterTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Config.StartAngle = 0;
			ctx.Plot.Config.Sweep = 360;
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.RadarScatter;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.SwapAxes = true;
			ctx.Plot.Config.AxisMode = AxisMode.Polygonal;
			ctx.Plot.DataSeries.ForEach(a =>
			{
				a.Marker.Visible = true;
				a.Style.BorderStyle.Default = SolidBorderStyle;
			});
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearSizes();
		}

		/// <summary>
		/// Draws an arc starting at -45 degrees and sweeping 270, so it ends at 225. InnerRadius
		/// 0.8 leaves a thin ring, and Bar.Overlap 1 makes series overlap. Both axis titles are
		/// blanked, and categories and series groupings are removed.
		/// </summary>
		private static void ApplyGaugeTemplate(ChartTemplateContext ctx)
		{
			ctx.Plot.Type = Core.ReportItems.Chart.Definition.PlotType.Gauge;
			ctx.Plot.Config.SeriesArrangement = Arrangement.Cluster;
			ctx.Plot.Config.SwapAxes = false;
			ctx.Plot.Config.AxisMode = AxisMode.Radial;
			ctx.Plot.Config.StartAngle = -45;
			ctx.Plot.Config.Sweep = 270;
			ctx.Plot.Config.InnerRadius = 0.8;
			ctx.Plot.Config.Bar.Overlap = 1;
			// Hidden is set back to false by ResetPlot on the next template switch.
			ctx.Plot.ColorSeries.Hidden = true;
			ctx.AxisY.Position = AxisPosition.Far;
			ctx.AxisY.MinorGrid = false;
			ctx.AxisY.MajorGrid = false;
			ctx.AxisY.AxisLine = true;
			ctx.AxisX.MinorGrid = false;
			ctx.AxisX.MajorGrid = false;
			ctx.AxisX.AxisLine = false;
			ctx.AxisX.Title = string.Empty;
			ctx.AxisY.Title = string.Empty;
			if (ctx.Plot.Config.OverlappingLabels == Core.ReportItems.Chart.Definition.OverlappingLabels.Reposition)
				ctx.Plot.Config.OverlappingLabels = Core.ReportItems.Chart.Definition.OverlappingLabels.Auto;
			ctx.ClearCategory();
			ctx.ClearSeriesGroupings();
			// After the color series is hidden, the color legend mode is set to DataValues,
			// through the designer when one is present.
			ctx.ApplyColorLegendMode(LegendMode.DataValues);
			ctx.ClearSizes();
			ctx.ClearShapes();
		}
		/// <summary>
		/// Resolves current <see cref="DvChartTemplateType"/> based on <see cref="Plot"/> and <see cref="Axis"/> instances.
		/// </summary>
		public static DvChartTemplateType ResolveCurrentTemplateType(DvChartDesigner designer)
		{
			// The Y axes considered are those in the designer's plot area whose Plots list names
			// the selected plot.
			var plot = designer.SelectedPlot?.Component;
			var axes = designer.PlotArea.Axes.Where(a => a.Component.Plots.Contains(plot.Name) && a.Component.Type == AxisType.Y).Select(d => d.Component);
			return ResolveTemplateType(plot, axes);
		}

		/// <summary>
		/// Maps a plot's current settings back to the template type that would produce them. A null
		/// plot resolves to Column.
		/// </summary>
		public static DvChartTemplateType ResolveTemplateType(Plot plot, IEnumerable<Axis> axes)
		{
			if (plot == null)
			{
				return DvChartTemplateType.Column;
			}

			var isStacked = plot.Config.SeriesArrangement == Arrangement.Stack;
			// Percent requires stacking: a clustered plot on a percentage Y axis resolves to the
			// plain, non-percent type.
			var isScaled = isStacked && axes.Any(f => f.Scale == ValueScaleType.Percentage);
			var isSwapped = plot.Config.SwapAxes;

			switch (plot.Type)
			{
				case Core.ReportItems.Chart.Definition.PlotType.Area:
					// Example: an Area plot that is stacked on a percentage Y axis gives
					// AreaPercent; stacked on a linear axis gives AreaStacked.
					if (!isScaled)
						return !isStacked ? DvChartTemplateType.Area : DvChartTemplateType.AreaStacked;
					return DvChartTemplateType.AreaPercent;
				case Core.ReportItems.Chart.Definition.PlotType.PolarBar:
					if (!isScaled)
						return !isStacked ? DvChartTemplateType.Polar : DvChartTemplateType.PolarStacked;
					return DvChartTemplateType.PolarPercent;
				case Core.ReportItems.Chart.Definition.PlotType.PolarColumn:
					if (!isScaled)
						return !isStacked ? DvChartTemplateType.Spiral : DvChartTemplateType.SpiralStacked;
					return DvChartTemplateType.SpiralPercent;
				case Core.ReportItems.Chart.Definition.PlotType.Column:
				case Core.ReportItems.Chart.Definition.PlotType.Bar:
					// Column and Bar plot types are told apart only by SwapAxes, so a Column plot
					// with swapped axes resolves to a Bar template.
					if (!isSwapped)
					{
						if (!isScaled)
							return !isStacked ? DvChartTemplateType.Column : DvChartTemplateType.ColumnStacked;
						return DvChartTemplateType.ColumnPercent;
					}
					if (!isScaled)
						return !isStacked ? DvChartTemplateType.Bar : DvChartTemplateType.BarStacked;
					return DvChartTemplateType.BarPercent;
				case Core.ReportItems.Chart.Definition.PlotType.Line:
					return plot.Config.LineAspect == LineAspect.Spline ? DvChartTemplateType.LineSmooth : DvChartTemplateType.Line;
				case Core.ReportItems.Chart.Definition.PlotType.RadarLine:
					return DvChartTemplateType.RadarLine;
				case Core.ReportItems.Chart.Definition.PlotType.RadarArea:
					return DvChartTemplateType.RadarArea;
				case Core.ReportItems.Chart.Definition.PlotType.RadarScatter:
					return DvChartTemplateType.RadarScatter;
				case Core.ReportItems.Chart.Definition.PlotType.RadarBubble:
					return DvChartTemplateType.RadarBubble;
				case Core.ReportItems.Chart.Definition.PlotType.Gantt:
					return DvChartTemplateType.Gantt;
				case Core.ReportItems.Chart.Definition.PlotType.HighLowClose:
					return DvChartTemplateType.HighLowClose;
				case Core.ReportItems.Chart.Definition.PlotType.HighLowOpenClose:
					return DvChartTemplateType.HighLowOpenClose;
				case Core.ReportItems.Chart.Definition.PlotType.Candlestick:
					return DvChartTemplateType.Candlestick;
				case Core.ReportItems.Chart.Definition.PlotType.Pyramid:
					// Pyramid and Funnel ignore the axis scale; only the arrangement decides the
					// stacked variant.
					return !isStacked ? DvChartTemplateType.Pyramid : DvChartTemplateType.PyramidStacked;
				case Core.ReportItems.Chart.Definition.PlotType.Funnel:
					return !isStacked ? DvChartTemplateType.Funnel : DvChartTemplateType.FunnelStacked;
				case Core.ReportItems.Chart.Definition.PlotType.Bubble:
					return DvChartTemplateType.Bubble;
				case Core.ReportItems.Chart.Definition.PlotType.Scatter:
					return DvChartTemplateType.Scatter;
				case Core.ReportItems.Chart.Definition.PlotType.Pie:
					// Any non-zero inner radius, positive or negative, gives a doughnut variant.
					if (plot.Config.InnerRadius != 0)
						return !isStacked ? DvChartTemplateType.Doughnut : DvChartTemplateType.DoughnutStacked;
					return !isStacked ? DvChartTemplateType.Pie : DvChartTemplateType.PieStacked;
				case Core.ReportItems.Chart.Definition.PlotType.RangeArea:
					return DvChartTemplateType.RangeArea;
				case Core.ReportItems.Chart.Definition.PlotType.RangeBar:
					return DvChartTemplateType.RangeBar;
				case Core.ReportItems.Chart.Definition.PlotType.RangeColumn:
					return DvChartTemplateType.RangeColumn;
				case Core.ReportItems.Chart.Definition.PlotType.Gauge:
					return DvChartTemplateType.Gauge;
				default:
					return DvChartTemplateType.Column;
			}
		}

		/// <summary>
		/// Reports whether a template type belongs to a family with stacked or percent variants.
		/// The Pie, Doughnut, Pyramid and Funnel families are excluded explicitly, even though they
		/// have stacked members.
		/// </summary>
		public static bool HasSubTypes(DvChartTemplateType type)
		{
			if (
				type == DvChartTemplateType.PyramidStacked ||
				type == DvChartTemplateType.Pyramid ||
				type == DvChartTemplateType.PieStacked ||
				type == DvChartTemplateType.Pie ||
				type == DvChartTemplateType.FunnelStacked ||
				type == DvChartTemplateType.Funnel ||
				type == DvChartTemplateType.DoughnutStacked ||
				type == DvChartTemplateType.Doughnut)
			{
				return false;
			}

			// Names containing "Stacked" or "Percent" are themselves sub-types, so they report
			// true.
			if (type.ToString().Contains("Stacked") || type.ToString().Contains("Percent"))
				return true;
			// Otherwise the answer is true only when a "<name>Stacked" member parses; for example
			// Column finds ColumnStacked.
			var name = type.ToString() + "Stacked";
			DvChartTemplateType result;
			if (Enum.TryParse(name, out result))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds a standalone axis with no tick marks, a linear scale and a solid axis line. It is
		/// linked to the plot only by the name in its Plots list.
		/// </summary>
		internal static Axis CreateAxis(Chart chart, string title, AxisType type, string plotName)
		{
			return new Axis
			{
				Type = type,
				Title = title,
				MajorTicks = TickMark.None,
				MinorTicks = TickMark.None,
				Plots = new Collection<string> { plotName },
				Scale = ValueScaleType.Linear,
				LineStyle =
				{
					BorderStyle =
					{
						Default = SolidBorderStyle
					}
				},
			};
		}

		/// <summary>
		/// New plots always start as a Column plot named Plot1.
		/// </summary>
		private static Plot CreatePlot()
		{
			return new Plot
			{
				Name = PlotName,
				Type = Core.ReportItems.Chart.Definition.PlotType.Column,
			};
		}

		/// <summary>
		/// Undoes the settings that templates change, in place, and returns the same plot. Axis
		/// mode, swap axes, line aspect and inner radius come from a fresh Plot's defaults. Bar
		/// geometry gets fixed values, and per-series opacity, marker shape and border style are
		/// restored. Type, arrangement, values and groupings are left as they are.
		/// </summary>
		private static Plot ResetPlot(this Plot plot)
		{
			var template = new Plot();
			var defaultDataSeries = new DataSeries();
			plot.Config.AxisMode = template.Config.AxisMode;
			plot.Config.SwapAxes = template.Config.SwapAxes;
			plot.Config.LineAspect = template.Config.LineAspect;
			plot.Config.InnerRadius = template.Config.InnerRadius;
			plot.Config.Bar.BottomWidth = 0.55;
			plot.Config.Bar.NeckHeight = 1;
			plot.Config.Bar.Overlap = 0;
			plot.Config.Bar.TopWidth = 0.55;
			// Width is 0.55 here, while the Pie template sets 1.
			plot.Config.Bar.Width = 0.55;
			plot.ColorSeries.Hidden = false;

			// Marker shape and border style are copied from a default DataSeries so that Bubble's
			// dot markers and solid line styles are undone; border color is emptied.
			plot.DataSeries.ForEach(a =>
			{
				a.Opacity = 1;
				a.Marker.Opacity = 1;
				a.Marker.BorderOpacity = 1;
				a.Marker.Shape = defaultDataSeries.Marker.Shape;
				a.Style.BorderStyle.Default = defaultDataSeries.Style.BorderStyle.Default;
				a.Style.BorderColor.Default = ExpressionInfo.EmptyString;
			});

			return plot;
		}

		/// <summary>
		/// Percentage axes get the standard numeric format "p0", so 0.25 is shown as 25% with no
		/// decimals. Any other scale gets an empty format, which replaces whatever format the axis
		/// had.
		/// </summary>
		private static void SetAxisFormat(Axis axis)
		{
			if (axis.Scale == ValueScaleType.Percentage)
				axis.Format = "p0";
			else
				axis.Format = string.Empty;
		}

		/// <summary>
		/// Resets only scale, position and axis line; grid settings and the title are left for
		/// CreateTemplateContext and the templates to set.
		/// </summary>
		private static Axis ResetAxis(this Axis axis)
		{
			axis.Scale = ValueScaleType.Linear;
			axis.Position = AxisPosition.Near;
			axis.AxisLine = true;
			return axis;
		}

		/// <summary>
		/// Gives each series an X and Y pair. A series with no values gets an empty X and the
		/// placeholder YValue{i}. A series with one value V becomes [empty X, V]. Series with two
		/// or more values are left untouched.
		/// </summary>
		private static void PrepareXYSeries(ChartTemplateContext ctx)
		{
			int i = 0;
			foreach (var dataSeries in ctx.Plot.DataSeries)
			{
				var dataValues = dataSeries.Values;
				if (dataValues.Count == 0)
				{
					ctx.AddValues(new Collection<DataValue>
					{
						new DataValue(), new DataValue { Value = string.Format("YValue{0}", i) }
					}, i); //X, Y
				}
				else if (dataValues.Count == 1)
				{
					// The single value is captured before ClearValues, so it survives the clear
					// and is re-added in the Y slot.
					DataValue value = dataValues[0];
					ctx.ClearValues(i); //remove all old values
					ctx.AddValues(new Collection<DataValue> { new DataValue(), value }, i); //X, Y
				}
				i++;
			}
		}

		/// <summary>
		/// Reduces each series to one Y value. The first non-empty value is kept; if the series has
		/// none, or no non-empty ones, the placeholder Series{i} is used, so series 2 with no
		/// values gets "Series2".
		/// </summary>
		private static void PrepareSingleValueSeries(ChartTemplateContext ctx)
		{
			// Plot.Type still holds the previous type here, because the Apply method that sets the
			// new type runs after this one.
			var isXYChart = IsXYChart(ctx.Plot.Type);
			int i = 0;
			foreach (var dataSeries in ctx.Plot.DataSeries)
			{
				DataValueCollection dataValues = dataSeries.Values;
				// When coming from an XY kind with a non-empty Y at index 1, the X at index 0 is
				// removed first, so the Y is the one kept. For example [X, Y] becomes [Y].
				if (isXYChart && dataValues.Count > 1 && !dataValues[1].Value.IsNullOrEmpty())
				{
					ctx.RemoveValuesAt(i, 0);
				}
				if (dataValues.Count == 0)
				{
					ctx.AddValues(new Collection<DataValue> { new DataValue { Value = string.Format("Series{0}", i) } }, i); //y
				}
				else
				{
					// Values whose expression is empty are skipped; FirstOrDefault returns null
					// when every value is empty, and the placeholder is used then.
					DataValue value = dataValues.Where(g => !g.Value.IsNullOrEmpty()).FirstOrDefault() ??
									  new DataValue { Value = string.Format("Series{0}", i) }; //y
					ctx.ClearValues(i); //remove all old values
					ctx.AddValues(new List<DataValue> { value }, i); //y
				}
				i++;
			}
		}

		/// <summary>
		/// Rebuilds each non-empty series to exactly numExpected values. Series with no values, or
		/// a null value collection, are skipped and stay empty.
		/// </summary>
		private static void PrepareMultiValueSeries(ChartTemplateContext ctx, int numExpected)
		{
			int i = 0;
			foreach (var dataSeries in ctx.Plot.DataSeries)
			{
				DataValueCollection dataValues = dataSeries.Values;
				if (dataValues != null && dataValues.Count > 0)
				{
					Collection<DataValue> values = CreateMultipleValues(ctx.Plot.Type, dataValues, i, numExpected);
					ctx.ClearValues(i);
					ctx.AddValues(values, i);
				}
				i++;
			}
		}

		/// <summary>
		/// Builds numExpected values, reusing captions and values by position from the old list and
		/// defaulting the rest. Only 2, 3 and 4 are handled; any other count returns an empty
		/// collection.
		/// </summary>
		private static Collection<DataValue> CreateMultipleValues(Core.ReportItems.Chart.Definition.PlotType type, DataValueCollection dataValues, int index, int numExpected)
		{
			var values = new Collection<DataValue>();
			// range area, bar, column
			if (numExpected == 2)
			{
				// Example for series 0 holding one value V with no caption: [caption Lower0, value
				// V] and [caption Upper0, value Upper0].
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 0, "Lower" + index.ToString()), Value = GetValueExpression(dataValues, 0, "Lower" + index) });
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 1, "Upper" + index.ToString()), Value = GetValueExpression(dataValues, 1, "Upper" + index) });
			}

			// Candlestick / OHLC
			if (numExpected == 4)
			{
				// High and Low default their values to the names High{i} and Low{i}; Open and
				// Close default to an empty expression. Example: one value V in series 1 gives
				// High1/V, Low1/Low1, Open1/empty, Close1/empty.
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 0, "High" + index.ToString()), Value = GetValueExpression(dataValues, 0, "High" + index) }); // high
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 1, "Low" + index.ToString()), Value = GetValueExpression(dataValues, 1, "Low" + index) }); //low
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 2, "Open" + index.ToString()), Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString) }); // open
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 3, "Close" + index.ToString()), Value = GetValueExpression(dataValues, 3, ExpressionInfo.EmptyString) });// close
			}

			// HighLowClose
			if (numExpected == 3)
			{
				// Same defaults as the four-value case, without an Open entry; Close sits at index
				// 2.
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 0, "High" + index.ToString()), Value = GetValueExpression(dataValues, 0, "High" + index) }); // high
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 1, "Low" + index.ToString()), Value = GetValueExpression(dataValues, 1, "Low" + index) }); //low
				values.Add(new DataValue { Caption = GetCaptionExpression(dataValues, 2, "Close" + index.ToString()), Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString) });// close
			}
			return values;
		}

		/// <summary>
		/// Returns the caption at position i, falling back to defValue when the position is past
		/// the end, the caption is null, or it is an empty expression.
		/// </summary>
		private static ExpressionInfo GetCaptionExpression(DataValueCollection values, int i, string defValue = null)
		{
			ExpressionInfo expression = (values.ElementAtOrDefault(i)?.Caption ?? defValue);
			if (!expression.IsEmptyString)
			{
				return expression;
			}
			return defValue;
		}
		/// <summary>
		/// Same fallback rule as GetCaptionExpression, applied to the value expression.
		/// </summary>
		private static ExpressionInfo GetValueExpression(DataValueCollection values, int i, ExpressionInfo defValue)
		{
			ExpressionInfo expression = (values.ElementAtOrDefault(i)?.Value ?? defValue);
			if (!expression.IsEmptyString)
			{
				return expression;
			}

			return defValue;
		}
	}
}
