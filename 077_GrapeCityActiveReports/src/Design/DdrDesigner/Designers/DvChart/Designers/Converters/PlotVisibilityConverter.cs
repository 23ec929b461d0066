/*
 * Chooses which plot properties the chart designer's property grid shows for each plot type.
 * GetProperties switches on the type of the plot definition behind the PlotDesigner and removes
 * that type's list of names from the base collection. Each case returns at once, so exactly one
 * list applies. Unlisted plot types, and components that are not a PlotDesigner, keep every base
 * property. Most lists hide the names that belong to other plot families, such as the radius and
 * angle names on bar and line plots, or the bar names on line and scatter plots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class PlotVisibilityConverter : GrapeCity.ActiveReports.Design.Win.Internal.ExcludablePropertiesConverter
    {
        //Plot "Pointers" Visiblity actions are stored here.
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
        /// Gantt hides every name the Column and Bar list hides, plus UnpivotData, Bar and
        /// SeriesArrangement.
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
        /// Area and RangeArea keep LineAspect, UnpivotData, SeriesArrangement and StartAngle-free
        /// layout names out of view except the bar ones: Offset, BarLines, BarLineStyle and Bar go,
        /// while LineAspect, UnpivotData and SeriesArrangement stay.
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
        /// Compared with the Area list, RadarArea leaves StartAngle and LineAspect visible and also
        /// hides SeriesArrangement.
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
        
        //Plot "BackgroundColor" Visiblity actions are stored here.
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

        /// <summary>
        /// Differs from the Line list by also hiding SwapAxes while leaving StartAngle visible.
        /// Both hide BackgroundColor and the bar names, and both keep LineAspect.
        /// </summary>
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

        //Plot "Pointers" Visiblity actions are stored here.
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

        //Plot "LineStyle", "BackgroundColor", "UnpivotData", "Pointers", "CustomLabels", "InnerRadius", "Radial", "Sweep", "SwapAxes", "StartAngle", "LineAspect", "Offset", "BarLines", "Bar", "SizeLegendDesigner", "BarLineStyle", "SeriesArrangement" Visiblity actions are stored here.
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

        /// <summary>
        /// Same as the Scatter list except that StartAngle stays visible. Like Scatter, it keeps
        /// ShapeLegendDesigner and hides SizeLegendDesigner.
        /// </summary>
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

        //Plot "LineStyle", "BackgroundColor", "UnpivotData", "Pointers", "CustomLabels", "InnerRadius", "Radial", "Sweep", "SwapAxes", "StartAngle", "LineAspect", "Offset", "BarLines", "Bar", "ShapeLegendDesigner", "BarLineStyle", "SeriesArrangement"  Visiblity actions are stored here.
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
        
        /// <summary>
        /// Same as the Bubble list except that StartAngle stays visible. The bubble lists keep
        /// SizeLegendDesigner and hide ShapeLegendDesigner, the reverse of the scatter lists.
        /// </summary>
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

        //Plot "Pointers" Visiblity actions are stored here.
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

        //Plot "UnpivotData", "Pointers", "CustomLabels", "SeriesArrangement", "InnerRadius", "Radial", "Sweep", "SwapAxes", "StartAngle", "LineAspect", "Offset", "BarLines", "Bar", "Labels", "ShapeLegendDesigner", "SizeLegendDesigner", "ColorLegendDesigner", "SeriesGroupings", "BarLineStyle" Visiblity actions are stored here.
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
        /// PolarColumn and PolarBar keep InnerRadius, Sweep, StartAngle, Offset, BarLines,
        /// BarLineStyle and SeriesArrangement. They hide Radial, SwapAxes, LineAspect, Bar,
        /// UnpivotData and the shape and size legends.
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
        /// This is the only list here that leaves Pointers, CustomLabels and the radius and angle
        /// names visible. It is also the only one that removes ShowBarLines, ShowNulls and
        /// Overlays. Like the candlestick list, it hides Labels, SeriesGroupings and
        /// ColorLegendDesigner, and it also drops CategoryGroupings.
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

		/// <summary>
		/// Returns the base collection minus the list chosen by plot type. For a Pie plot, for
		/// example, InnerRadius, Sweep, StartAngle and Offset stay, while SwapAxes, LineAspect and
		/// CategoryGroupings go.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object component, Attribute[] attributes)
		{
			PlotDesigner designer = component as PlotDesigner;
			// Every component passes through ExcludeProperties with no names first, so a component
			// that is not a PlotDesigner gets this collection back with nothing removed.
			PropertyDescriptorCollection pdc = ExcludeProperties(base.GetProperties(context, component, attributes), new string[0]);
			if(designer != null)
			{
                // Reads the type from the plot definition held in the designer's Component, not
                // from the designer itself.
                switch (designer.Component.Type)
                {
                    // Column and Bar use the same list as RangeBar and RangeColumn in the next
                    // case group.
                    case PlotType.Column:
                    case PlotType.Bar:
                        return ExcludeProperties(pdc, BarProperties);
                    case PlotType.RangeBar:
                    case PlotType.RangeColumn:
                        return ExcludeProperties(pdc, BarProperties);
                    case PlotType.Gantt:
                        return ExcludeProperties(pdc, GanttProperties);
                    // Line hides BackgroundColor, UnpivotData and the bar names. Unlike RadarLine,
                    // it keeps SwapAxes visible and hides StartAngle.
                    case PlotType.Line:
                        return ExcludeProperties(pdc, LineProperties);
                    // Pie keeps its radius, sweep, start angle and offset names and hides
                    // CategoryGroupings and SeriesArrangement.
                    case PlotType.Pie:
                        return ExcludeProperties(pdc, PieProperties);
                    // Area and RangeArea select the same list from separate cases.
                    case PlotType.Area:
                        return ExcludeProperties(pdc, AreaProperties);
                    case PlotType.RangeArea:
                        return ExcludeProperties(pdc, AreaProperties);
                    // Pyramid and Funnel hide CategoryGroupings as Pie does, and unlike Pie they
                    // also hide InnerRadius, Sweep, StartAngle and Offset.
                    case PlotType.Pyramid:
                    case PlotType.Funnel:
                        return ExcludeProperties(pdc, PyramidProperties);
                    // Scatter removes seventeen names but leaves ShapeLegendDesigner visible.
                    case PlotType.Scatter:
                        return ExcludeProperties(pdc, ScatterProperties);
                    // Bubble removes the same number of names as Scatter but swaps which legend
                    // designer stays: SizeLegendDesigner remains.
                    case PlotType.Bubble:
                        return ExcludeProperties(pdc, BubbleProperties);
                    // Candlestick, HighLowClose and HighLowOpenClose share one list, which also
                    // removes Labels, SeriesGroupings and ColorLegendDesigner.
                    case PlotType.Candlestick:
                    case PlotType.HighLowClose:
                    case PlotType.HighLowOpenClose:
                        return ExcludeProperties(pdc, CandlestickProperties);
                    case PlotType.PolarColumn:
                    case PlotType.PolarBar:
                        return ExcludeProperties(pdc, PolarProperties);
                    case PlotType.RadarArea:
                        return ExcludeProperties(pdc, RadarAreaProperties);
                    case PlotType.RadarLine:
                        return ExcludeProperties(pdc, RadarLineProperties);
                    case PlotType.RadarBubble:
                        return ExcludeProperties(pdc, RadarBubbleProperties);
                    case PlotType.RadarScatter:
                        return ExcludeProperties(pdc, RadarScatterProperties);
                    // Gauge uses the list that keeps Pointers and CustomLabels.
                    case PlotType.Gauge:
                        return ExcludeProperties(pdc, GaugeProperties);
                }
			}
			// Reached for a null designer or a plot type with no case, with nothing removed.
			return pdc;
		}
	}
}
