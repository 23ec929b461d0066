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
		private static readonly List<string> BarProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size )
		};

		private static readonly List<string> GanttProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size )
		};

		private static readonly List<string> AreaProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> RadarAreaProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> LineProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> RadarLineProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> PieProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.Category ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> ScatterProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.LineStyle ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.Opacity ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> RadarScatterProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.LineStyle ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.Opacity ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> BubbleProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.LineStyle ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.Opacity ),
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.BarLineStyle ),
			"SymbolSize"
		};

		private static readonly List<string> RadarBubbleProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.LineStyle ),
			nameof( PlotDesigner.BackgroundColor ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.Opacity ),
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.BarLineStyle ),
			"SymbolSize"
		};

		private static readonly List<string> PyramidProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.Category ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> CandlestickProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Texts ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.InnerRadius ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.Sweep ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.StartAngle ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.Labels ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.Color ),
			nameof( PlotDesigner.Details ),
			nameof( PlotDesigner.BarLineStyle )
		};

		private static readonly List<string> PolarProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.Pointers ),
			nameof( PlotDesigner.CustomLabels ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size )
		};

		private static readonly List<string> GaugeProperties = new List<string>
		{
			nameof( PlotDesigner.Type ),
			nameof( PlotDesigner.Symbols ),
			nameof( PlotDesigner.UnpivotData ),
			nameof( PlotDesigner.ShowBarLines ),
			nameof( PlotDesigner.BarLines ),
			nameof( PlotDesigner.ShowNulls ),
			nameof( PlotDesigner.Labels ),
			nameof( PlotDesigner.Bar ),
			nameof( PlotDesigner.BarLineStyle ),
			nameof( PlotDesigner.Template ),
			nameof( PlotDesigner.Radial ),
			nameof( PlotDesigner.SwapAxes ),
			nameof( PlotDesigner.LineAspect ),
			nameof( PlotDesigner.SymbolOpacity ),
			"SymbolSize",
			nameof( PlotDesigner.Overlays ),
			nameof( PlotDesigner.Offset ),
			nameof( PlotDesigner.Shape ),
			nameof( PlotDesigner.Size ),
			nameof( PlotDesigner.Texts ),
			nameof( PlotDesigner.Color ),
			nameof( PlotDesigner.Details ),
			nameof( PlotDesigner.Category )
		};

		/// <summary>
		/// Same exact-name filtering as in the axis converter. It returns a new collection every
		/// time.
		/// </summary>
		private PropertyDescriptorCollection ExcludeProperties( PropertyDescriptorCollection properties, IEnumerable<string> propertiesToExclude )
		{
			return new PropertyDescriptorCollection( properties.Cast<PropertyDescriptor>()
				.Where( by => !propertiesToExclude.Contains( by.Name ) )
				.ToArray() );
		}

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context,
			object value, Attribute[] attributes )
		{
			PlotDesigner plotDesigner = value as PlotDesigner;
			PropertyDescriptorCollection descriptorCollection =
				ExcludeProperties( base.GetProperties( context, value, attributes ), new string[0] );
			if( plotDesigner != null )
			{
				// Each type shares one list with the others in its group, so editing a list
				// changes every type that maps to it. The pairs Radar and non-Radar differ only in
				// StartAngle, which the Radar lists leave visible.
				switch( plotDesigner.Component.PlotChartType )
				{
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

			return descriptorCollection;
		}
	}
}
