/*
 * Filters the property grid for a chart plot designer so each plot type shows only the properties
 * that apply to it. GetProperties takes the base property list, and when the inspected object is a
 * PlotDesigner, it picks a static list of names by the plot's Type and passes it to
 * ExcludeProperties. Related plot types share a list, while radar variants have their own lists
 * that differ from their cartesian counterparts. Objects that aren't a PlotDesigner, and plot
 * types without a case, get the base list back without a plot-specific filter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	/// <summary>
	/// EditorBrowsableState.Never keeps the class out of code-completion lists.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class PlotVisibilityConverter : PropertyFilterTypeConverter
	{
		/// <summary>
		/// Used for Column, Bar and both histogram bar types; Offset, BarLines, Bar, UnpivotData
		/// and SeriesArrangement stay visible.
		/// </summary>
		private static readonly List<string> BarProperties = new List<string>
		{
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"ShapeLegendDesigner",
			"SizeLegendDesigner"
		};

		/// <summary>
		/// Gantt hides everything the bar list hides, plus Bar, UnpivotData and SeriesArrangement.
		/// </summary>
		private static readonly List<string> GanttProperties = new List<string>
		{
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"Bar",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"SeriesArrangement"
		};

		/// <summary>
		/// Shared by Area and HistogramPopulation; Bar and its bar-line settings are hidden, while
		/// LineAspect, UnpivotData and SeriesArrangement stay visible.
		/// </summary>
		private static readonly List<string> AreaProperties = new List<string>
		{
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"Offset",
			"BarLines",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"BarLineStyle",
			"Bar"
		};

		/// <summary>
		/// RadarArea differs from Area by keeping StartAngle visible and hiding SeriesArrangement.
		/// </summary>
		private static readonly List<string> RadarAreaProperties = new List<string>
		{
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"Offset",
			"BarLines",
			"Bar",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"BarLineStyle",
			"SeriesArrangement"
		};

		/// <summary>
		/// Line hides StartAngle and keeps SwapAxes; RadarLine below does the opposite, keeping
		/// StartAngle and hiding SwapAxes.
		/// </summary>
		private static readonly List<string> LineProperties = new List<string>
		{
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"SeriesArrangement",
			"InnerRadius",
			"Radial",
			"Sweep",
			"StartAngle",
			"Offset",
			"BarLines",
			"BarLineStyle",
			"Bar"
		};

		private static readonly List<string> RadarLineProperties = new List<string>
		{
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"SeriesArrangement",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"Offset",
			"BarLines",
			"BarLineStyle",
			"Bar"
		};

		/// <summary>
		/// Pie keeps InnerRadius, Sweep, StartAngle and Offset visible but hides CategoryGroupings.
		/// </summary>
		private static readonly List<string> PieProperties = new List<string>
		{
			"Pointers",
			"CustomLabels",			
			"SwapAxes",
			"LineAspect",
			"Radial",
			"BarLines",
			"Bar",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"CategoryGroupings",
			"BarLineStyle",
			"SeriesArrangement"
		};

		/// <summary>
		/// Scatter hides SizeLegendDesigner but keeps ShapeLegendDesigner, and Bubble does the
		/// reverse; each radar variant matches its cartesian list except that StartAngle stays
		/// visible.
		/// </summary>
		private static readonly List<string> ScatterProperties = new List<string>
		{
			"LineStyle",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"Offset",
			"BarLines",
			"Bar",
			"SizeLegendDesigner",
			"BarLineStyle",
			"SeriesArrangement"
		};

		private static readonly List<string> RadarScatterProperties = new List<string>
		{
			"LineStyle",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"LineAspect",
			"Offset",
			"BarLines",
			"Bar",
			"SizeLegendDesigner",
			"BarLineStyle",
			"SeriesArrangement"
		};

		private static readonly List<string> BubbleProperties = new List<string>
		{
			"LineStyle",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"Offset",
			"BarLines",
			"Bar",
			"ShapeLegendDesigner",
			"BarLineStyle",
			"SeriesArrangement"
		};

		private static readonly List<string> RadarBubbleProperties = new List<string>
		{
			"LineStyle",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"LineAspect",
			"Offset",
			"BarLines",			
			"Bar",
			"ShapeLegendDesigner",
			"BarLineStyle",
			"SeriesArrangement"
		};

		/// <summary>
		/// Used for both Funnel and Pyramid; like Pie it hides CategoryGroupings, but it also hides
		/// InnerRadius, Sweep, StartAngle and Offset.
		/// </summary>
		private static readonly List<string> PyramidProperties = new List<string>
		{
			"Pointers",
			"CustomLabels",
			"SeriesArrangement",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"Offset",
			"BarLines",
			"Bar",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"CategoryGroupings",
			"BarLineStyle"
		};

		/// <summary>
		/// Shared by OHLC, Candlestick and Boxplot; apart from Gauge, this is the only list that
		/// also hides Labels, ColorLegendDesigner and SeriesGroupings.
		/// </summary>
		private static readonly List<string> CandlestickProperties = new List<string>
		{
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"SeriesArrangement",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"Offset",
			"BarLines",
			"Bar",
			"Labels",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"ColorLegendDesigner",
			"SeriesGroupings",
			"BarLineStyle"
		};

		/// <summary>
		/// Polar and SemiPolar keep InnerRadius, Sweep, StartAngle, Offset and BarLines visible.
		/// </summary>
		private static readonly List<string> PolarProperties = new List<string>
		{
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"Radial",
			"SwapAxes",
			"LineAspect",
			"Bar",
			"ShapeLegendDesigner",
			"SizeLegendDesigner"
		};

		/// <summary>
		/// Gauge is the only plot here that hides Overlays, ShowBarLines and ShowNulls and leaves
		/// Pointers and CustomLabels visible.
		/// </summary>
		private static readonly List<string> GaugeProperties = new List<string>
		{
			"UnpivotData",
			"ShowBarLines",
			"BarLines",
			"ShowNulls",
			"Labels",
			"Bar",
			"BarLineStyle",
			"Bar",
			"Radial",
			"SwapAxes",
			"LineAspect",
			"Overlays",
			"Offset",
			"SeriesArrangement",
			"ShapeLegendDesigner",
			"SizeLegendDesigner",
			"ColorLegendDesigner",
			"SeriesGroupings",
			"CategoryGroupings"
		};

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
		{
			var plotDesigner = value as PlotDesigner;
			// Each plot case below filters this already-processed collection once more by name.
			var properties = ExcludeProperties(base.GetProperties(context, value, attributes), new string[0]);

			if(plotDesigner != null)
			{
				// For example, a Funnel plot falls into the Pyramid case and loses InnerRadius,
				// Sweep and StartAngle, while a Polar plot keeps them.
				switch(plotDesigner.Component.Type)
				{
					case PlotType.Column:
					case PlotType.Bar:
					{
						return ExcludeProperties(properties, BarProperties);
					}
					// Histogram bar plots hide the same names as ordinary bars.
					case PlotType.HistogramColumn:
					case PlotType.HistogramBar:
					{
						return ExcludeProperties(properties, BarProperties);
					}
					case PlotType.Gantt:
					{
						return ExcludeProperties(properties, GanttProperties);
					}
					case PlotType.Line:
					{
						return ExcludeProperties(properties, LineProperties);
					}
					case PlotType.Pie:
					{
						return ExcludeProperties(properties, PieProperties);
					}
					case PlotType.Area:
					case PlotType.HistogramPopulation:
					{
						return ExcludeProperties(properties, AreaProperties);
					}
					case PlotType.Funnel:
					case PlotType.Pyramid:
					{
						return ExcludeProperties(properties, PyramidProperties);
					}
					case PlotType.Scatter:
					{
						return ExcludeProperties(properties, ScatterProperties);
					}
					case PlotType.Bubble:
					{
						return ExcludeProperties(properties, BubbleProperties);
					}
					case PlotType.OHLC:
					case PlotType.Candlestick:
					case PlotType.Boxplot:
					{
						return ExcludeProperties(properties, CandlestickProperties);
					}
					case PlotType.Polar:
					case PlotType.SemiPolar:
					{
						return ExcludeProperties(properties, PolarProperties);
					}
					case PlotType.RadarArea:
					{
						return ExcludeProperties(properties, RadarAreaProperties);
					}
					case PlotType.RadarLine:
					{
						return ExcludeProperties(properties, RadarLineProperties);
					}
					case PlotType.RadarBubble:
					{
						return ExcludeProperties(properties, RadarBubbleProperties);
					}
					case PlotType.RadarScatter:
						{
						return ExcludeProperties(properties, RadarScatterProperties);
					}

					case PlotType.Gauge:
					{
						return ExcludeProperties(properties, GaugeProperties);
					}
				}
			}
			// Reached for values that aren't a PlotDesigner and for plot types with no case above.
			return properties;
		}
	}
}
