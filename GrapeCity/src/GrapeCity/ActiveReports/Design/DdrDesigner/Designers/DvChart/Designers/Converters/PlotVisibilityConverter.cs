/*
 * Decides which properties the property grid shows for a chart plot. GetProperties takes the
 * default expandable descriptors and copies them through ExcludeProperties. When the value is a
 * PlotDesigner, it picks one static name list by the component's PlotChartType and drops every
 * descriptor whose Name appears in it. The lists are filled once at type initialization and shared
 * by all instances and calls. Every list contains "Type", so each chart type that has a case hides
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	/// <summary>
	/// Property-grid converter for a plot. It hides the properties listed for the plot's
	/// PlotChartType, and types with no case show every property.
	/// </summary>
	public class PlotVisibilityConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Names are matched against PropertyDescriptor.Name. The compiler checks entries written
		/// with nameof against PlotDesigner but not plain string entries, so after a property is
		/// renamed its string matches nothing and the property shows again.
		/// </summary>
		private static readonly List<string> BarProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size"
		};

		private static readonly List<string> GanttProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"LineAspect",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size"
		};

		/// <summary>
		/// Used for Area and RangeArea. It hides Offset, BarLines and BarLineStyle, which the bar
		/// list leaves visible, but it keeps LineAspect visible, which the bar list hides.
		/// </summary>
		private static readonly List<string> AreaProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"StartAngle",
			"Offset",
			"BarLines",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size",
			"BarLineStyle"
		};

		private static readonly List<string> RadarAreaProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"Offset",
			"BarLines",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size",
			"BarLineStyle"
		};

		/// <summary>
		/// Line plots keep Symbols, SymbolOpacity, SymbolSize, Shape, Size, LineAspect and SwapAxes
		/// visible, and they hide BackgroundColor and UnpivotData instead.
		/// </summary>
		private static readonly List<string> LineProperties = new List<string>
		{
			"Type",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"StartAngle",
			"Offset",
			"BarLines",
			"BarLineStyle"
		};

		private static readonly List<string> RadarLineProperties = new List<string>
		{
			"Type",
			"BackgroundColor",
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"InnerRadius",
			"Radial",
			"Sweep",
			"SwapAxes",
			"Offset",
			"BarLines",
			"BarLineStyle"
		};

		/// <summary>
		/// Pie keeps InnerRadius, Sweep, StartAngle, Offset and UnpivotData visible.
		/// PyramidProperties equals this list plus InnerRadius, Sweep, StartAngle and Offset.
		/// </summary>
		private static readonly List<string> PieProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"Pointers",
			"CustomLabels",
			"SwapAxes",
			"LineAspect",
			"Radial",
			"BarLines",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size",
			"Category",
			"BarLineStyle"
		};

		/// <summary>
		/// Scatter and Bubble both hide Opacity. Scatter also hides Size but keeps Shape and
		/// SymbolSize visible, and BubbleProperties does the reverse for those three names.
		/// </summary>
		private static readonly List<string> ScatterProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.LineStyle ),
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
			"Opacity",
			"Size",
			"BarLineStyle"
		};

		private static readonly List<string> RadarScatterProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.LineStyle ),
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
			"Opacity",
			"Size",
			"BarLineStyle"
		};

		private static readonly List<string> BubbleProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.LineStyle ),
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
			"Opacity",
			"Shape",
			"BarLineStyle",
			"SymbolSize"
		};

		private static readonly List<string> RadarBubbleProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.LineStyle ),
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
			"Opacity",
			"Shape",
			"BarLineStyle",
			"SymbolSize"
		};

		private static readonly List<string> PyramidProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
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
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size",
			"Category",
			"BarLineStyle"
		};

		private static readonly List<string> CandlestickProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"UnpivotData",
			"Texts",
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
			nameof( PlotDesigner.Labels ),
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size",
			"Color",
			"Details",
			"BarLineStyle"
		};

		/// <summary>
		/// Polar column and bar plots keep InnerRadius, Sweep and StartAngle visible, which the bar
		/// list hides, and they also hide UnpivotData.
		/// </summary>
		private static readonly List<string> PolarProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"UnpivotData",
			"Pointers",
			"CustomLabels",
			"Radial",
			"SwapAxes",
			"LineAspect",
			"SymbolOpacity",
			"SymbolSize",
			"Shape",
			"Size"
		};

		/// <summary>
		/// This is the only list without Pointers and CustomLabels, so a gauge plot is the one case
		/// where both stay visible.
		/// </summary>
		private static readonly List<string> GaugeProperties = new List<string>
		{
			"Type",
			nameof( PlotDesigner.Symbols ),
			"UnpivotData",
			"ShowBarLines",
			"BarLines",
			"ShowNulls",
			nameof( PlotDesigner.Labels ),
			"Bar",
			"BarLineStyle",
			"Template",
			"Radial",
			"SwapAxes",
			"LineAspect",
			"SymbolOpacity",
			"SymbolSize",
			"Overlays",
			"Offset",
			"Shape",
			"Size",
			"Texts",
			"Color",
			"Details",
			"Category"
		};

		/// <summary>
		/// Same exact-name filtering as in the axis converter. It returns a new collection every
		/// time.
		/// </summary>
		private PropertyDescriptorCollection ExcludeProperties( PropertyDescriptorCollection properties, IEnumerable<string> propertiesToExclude )
		{
			// A descriptor is kept unless its Name equals an entry exactly, with case counted. A
			// duplicate entry changes nothing, and an empty list gives an element-by-element copy.
			return new PropertyDescriptorCollection( properties.Cast<PropertyDescriptor>()
				.Where( by => !propertiesToExclude.Contains( by.Name ) )
				.ToArray() );
		}

		/// <summary>
		/// The collection is rebuilt on every call, so the hidden set follows the PlotChartType the
		/// component has at that moment.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context,
			object value, Attribute[] attributes )
		{
			PlotDesigner plotDesigner = value as PlotDesigner;
			PropertyDescriptorCollection descriptorCollection =
				ExcludeProperties( base.GetProperties( context, value, attributes ), new string[0] );
			// A null value, or any object that is not a PlotDesigner, skips the switch and
			// receives the unfiltered copy.
			if( plotDesigner != null )
			{
				// Each type shares one list with the others in its group, so editing a list
				// changes every type that maps to it. The pairs Radar and non-Radar differ only in
				// StartAngle, which the Radar lists leave visible.
				switch( plotDesigner.Component.PlotChartType )
				{
					// Example: a Column plot drops SwapAxes, StartAngle, InnerRadius and Symbols
					// but still shows UnpivotData, BackgroundColor and Offset, because those are
					// not in BarProperties.
					case PlotChartType.Column:
					case PlotChartType.Bar:
					case PlotChartType.RangeBar:
					case PlotChartType.RangeColumn:
						// Gantt uses its own list, which differs from this one by also hiding
						// UnpivotData.
						return ExcludeProperties( descriptorCollection, BarProperties );
					case PlotChartType.Gantt:
						return ExcludeProperties( descriptorCollection, GanttProperties );

					case PlotChartType.Line:
						return ExcludeProperties( descriptorCollection, LineProperties );
					case PlotChartType.Pie:
						return ExcludeProperties( descriptorCollection, PieProperties );
					case PlotChartType.Area:
					case PlotChartType.RangeArea:
						return ExcludeProperties( descriptorCollection, AreaProperties );
					case PlotChartType.Pyramid:
					case PlotChartType.Funnel:
						// Funnel and Pyramid share one list.
						return ExcludeProperties( descriptorCollection, PyramidProperties );
					case PlotChartType.Scatter:
						return ExcludeProperties( descriptorCollection, ScatterProperties );
					case PlotChartType.Bubble:
						return ExcludeProperties( descriptorCollection, BubbleProperties );
					case PlotChartType.Candlestick:
					case PlotChartType.HighLowClose:
					case PlotChartType.HighLowOpenClose:
						// All three financial types share one list, which also hides Labels,
						// Texts, Color and Details.
						return ExcludeProperties( descriptorCollection, CandlestickProperties );
					case PlotChartType.PolarColumn:
					case PlotChartType.PolarBar:
						return ExcludeProperties( descriptorCollection, PolarProperties );
					case PlotChartType.RadarArea:
						return ExcludeProperties( descriptorCollection, RadarAreaProperties );
					// RadarLine hides SwapAxes and keeps StartAngle visible, while Line hides
					// StartAngle and keeps SwapAxes visible.
					case PlotChartType.RadarLine:
						return ExcludeProperties( descriptorCollection, RadarLineProperties );
					case PlotChartType.RadarBubble:
						return ExcludeProperties( descriptorCollection, RadarBubbleProperties );
					case PlotChartType.RadarScatter:
						return ExcludeProperties( descriptorCollection, RadarScatterProperties );
					case PlotChartType.Gauge:
						// Gauge keeps SwapAxes hidden and also hides bar, label and template
						// related entries.
						return ExcludeProperties( descriptorCollection, GaugeProperties );
				}
			}

			// Also reached by chart types with no case. Those keep every descriptor, Type
			// included.
			return descriptorCollection;
		}
	}
}
