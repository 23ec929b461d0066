/*
 * Trims the property grid for a data series to the properties that fit its plot type.
 * GetProperties switches on the DataSeriesDesigner's Type and removes the names in the list for
 * that type. Plot types with no case, and components that are not a DataSeriesDesigner, keep the
 * full base collection. Several plot types share one list, and several lists hold the same names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	/// <summary>
	/// Each static list below holds property names to hide, and one or more cases of the switch in
	/// GetProperties select it.
	/// </summary>
	internal sealed class DataSeriesVisibilityConverter : GrapeCity.ActiveReports.Design.Win.Internal.ExcludablePropertiesConverter
    {
        //DataSeries "Marker" Visiblity actions are stored here.
		private static readonly List<string> BarProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Gantt series hide only Marker, the same name the bar types hide.
        /// </summary>
        private static readonly List<string> GanttProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Area and RangeArea hide only Marker and keep BackgroundColor.
        /// </summary>
        private static readonly List<string> AreaProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// RadarArea hides the same single name as Area.
        /// </summary>
        private static readonly List<string> RadarAreaProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Pie series lose Marker and keep every other base property.
        /// </summary>
        private static readonly List<string> PieProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Used for both Pyramid and Funnel series.
        /// </summary>
        private static readonly List<string> PyramidProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Candlestick, HighLowClose and HighLowOpenClose series hide DataToolTip as well as
        /// Marker; no other list here removes DataToolTip.
        /// </summary>
        private static readonly List<string> CandlestickProperties = new List<string>
        {
            "Marker",
            "DataToolTip"
        };
        /// <summary>
        /// Shared by PolarColumn and PolarBar series.
        /// </summary>
        private static readonly List<string> PolarProperties = new List<string>
        {
            "Marker"
        };
        /// <summary>
        /// Gauge series hide only Marker.
        /// </summary>
        private static readonly List<string> GaugeProperties = new List<string>
        {
            "Marker"
        };

		//DataSeries "BackgroundColor" Visiblity actions are stored here.
        private static readonly List<string> LineProperties = new List<string>
        {
            "BackgroundColor"
        };
        /// <summary>
        /// Like LineProperties, this list keeps Marker visible and hides only BackgroundColor, the
        /// reverse of the bar and area lists.
        /// </summary>
        private static readonly List<string> RadarLineProperties = new List<string>
        {
            "BackgroundColor"
        };

		//DataSeries "LineStyle", "BackgroundColor", "Opacity", "Border", "Visible" Visiblity actions are stored here.
        private static readonly List<string> ScatterProperties = new List<string>
        {
            "LineStyle",
            "BackgroundColor",
            "Opacity",
            "Border",
            "Visible"
        };
        /// <summary>
        /// RadarScatter hides the same five names as Scatter, including Visible.
        /// </summary>
        private static readonly List<string> RadarScatterProperties = new List<string>
        {
            "LineStyle",
            "BackgroundColor",
            "Opacity",
            "Border",
            "Visible"
        };

		//DataSeries "LineStyle", "BackgroundColor", "Opacity", "Border" Visiblity actions are stored here.
        private static readonly List<string> BubbleProperties = new List<string>
        {
            "LineStyle",
            "BackgroundColor",
            "Opacity",
            "Border"
        };
        /// <summary>
        /// Bubble and RadarBubble hide the scatter names except Visible, so a bubble series keeps
        /// its Visible property in the grid.
        /// </summary>
        private static readonly List<string> RadarBubbleProperties = new List<string>
        {
            "LineStyle",
            "BackgroundColor",
            "Opacity",
            "Border"
        };

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object component, Attribute[] attributes)
		{
			DataSeriesDesigner designer = component as DataSeriesDesigner;
			PropertyDescriptorCollection pdc = ExcludeProperties(base.GetProperties(context, component, attributes), new string[0]);
			if(designer != null)
			{
                // The type comes from the series designer itself. Each case returns at once, so
                // only one list applies. For example, a RangeColumn series drops Marker and keeps
                // BackgroundColor, while a Line series does the reverse.
                switch (designer.Type)
                {
                    // The four bar and column types share one list.
                    case PlotType.Column:
                    case PlotType.Bar:
                    case PlotType.RangeBar:
                    case PlotType.RangeColumn:
                        return ExcludeProperties(pdc, BarProperties);
                    case PlotType.Gantt:
                        return ExcludeProperties(pdc, GanttProperties);
                    case PlotType.Line:
                        return ExcludeProperties(pdc, LineProperties);
                    case PlotType.Pie:
                        return ExcludeProperties(pdc, PieProperties);
                    case PlotType.Area:
                    case PlotType.RangeArea:
                        return ExcludeProperties(pdc, AreaProperties);
                    case PlotType.Pyramid:
                    case PlotType.Funnel:
                        return ExcludeProperties(pdc, PyramidProperties);
                    // Scatter and RadarScatter remove the most names of any case here, five each.
                    case PlotType.Scatter:
                        return ExcludeProperties(pdc, ScatterProperties);
                    case PlotType.Bubble:
                        return ExcludeProperties(pdc, BubbleProperties);
                    // All three of these types share the list that also removes DataToolTip.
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
                    case PlotType.Gauge:
                        return ExcludeProperties(pdc, GaugeProperties);
                }
			}
			// Reached for a null designer or a PlotType with no case, with nothing removed.
			return pdc;
		}
	}
}
