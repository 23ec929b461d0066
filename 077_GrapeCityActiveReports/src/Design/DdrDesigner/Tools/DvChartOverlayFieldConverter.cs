using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Converter for data field value.
	/// </summary>
	internal sealed class DvChartOverlayFieldConverter : StringConverter
	{
		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides
		/// a format context.</param>
		/// <returns>true if a standard set of values is supported; 
		/// otherwise, false.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var values = GetValidValues(context);
			// Empty text passes without a check, so a field can be cleared. Any other text must
			// match one of the listed fields exactly.
			if(!string.IsNullOrEmpty(value.ToString()))
				if(!values.Contains(value.ToString()))				
					throw new ArgumentException(CommonResources.InvalidExpressionEnumerator + string.Join(", ", values));
			return value;
		}

		/// <summary>
		/// context.Instance must be an OverlayDesigner. Any other instance makes the cast throw.
		/// </summary>
		public string[] GetValidValues(ITypeDescriptorContext context)
		{
			var plot = ((OverlayDesigner)context.Instance).Parent;
			// Financial and range plots offer fixed value names instead of the fields taken from
			// the series.
			if (plot.Type == PlotType.HighLowOpenClose || plot.Type == PlotType.Candlestick)
			{
				return new string[] { "High", "Low", "Open", "Close" };
			}
			if (plot.Type == PlotType.HighLowClose)
			{
				return new string[] { "High", "Low", "Close" };
			}
			if (plot.Type == PlotType.Gantt || plot.Type == PlotType.RangeArea || plot.Type == PlotType.RangeBar || plot.Type == PlotType.RangeColumn)
			{
				return new string[] { "Lower", "Upper" };
			}
			// Each value is listed by its caption, or by its value when the caption is empty.
			// Duplicates are dropped, so two series using the same field give one entry.
			return plot.DataSeries
				.SelectMany(c => c.Values)
				.Select(d => !string.IsNullOrEmpty(d.Caption) ? d.Caption.ToString() : d.Value.ToString()).Distinct().ToArray();
		}

		public override StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context)
		{
			var values = GetValidValues(context);
			return new StandardValuesCollection(values);
		}
	}
}
