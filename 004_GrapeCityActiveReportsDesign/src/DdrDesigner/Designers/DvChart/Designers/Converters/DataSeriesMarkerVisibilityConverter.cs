/*
 * Hides the marker Visible property in the property grid when the marker's plot is a bubble,
 * radar, candlestick or OHLC plot. Every other value and plot type gets the base property list
 * after passing it through ExcludeProperties with an empty name list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class DataSeriesMarkerVisibilityConverter : PropertyFilterTypeConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			DataSeriesMarkerDesigner markers = value as DataSeriesMarkerDesigner;
			PropertyDescriptorCollection properties = ExcludeProperties(base.GetProperties(context, value, attributes), new string[0]);
			if (markers != null)
			{
				// A value that is not a DataSeriesMarkerDesigner leaves markers null, so this plot
				// type check is skipped.
				if (markers.Plot.Type == PlotType.Bubble || markers.Plot.Type == PlotType.Radar
					|| markers.Plot.Type == PlotType.Candlestick || markers.Plot.Type == PlotType.OHLC)
				{
					return ExcludeProperties(properties, UnsupportedProperties);
				}
			}
			return properties;
		}

		/// <summary>
		/// These are the names removed for the four plot types checked above.
		/// </summary>
		static readonly List<string> UnsupportedProperties = new List<string>(new string[] { "Visible" });
	}
}
