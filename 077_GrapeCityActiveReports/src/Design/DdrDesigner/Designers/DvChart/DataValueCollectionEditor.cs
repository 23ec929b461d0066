/*
 * Builds the list text for data values in the collection editor as "key. title", or just the title
 * when there is no key. The key is a role name such as "lower" or "high", taken from the value's
 * position in its owning series and the plot type. The title is the caption, or the value
 * expression if there is no caption.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class DataValueCollectionEditor : DesignCollectionEditor
	{
		public DataValueCollectionEditor(System.Type type) : base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			var designer = (DataValueDesigner)value;

			string key = GetKey(designer);
			string title = GetTitle(designer);

			if (string.IsNullOrEmpty(key))
				return title;

			return key + ". " + title;
		}

		/// <summary>
		/// Caption has priority over Value. If both are empty, the result is an empty string.
		/// </summary>
		private string GetTitle(DataValueDesigner designer)
		{
			DataValue dataValue = designer.Component;
			if (!dataValue.Caption.IsNullOrEmpty())
				return (string)dataValue.Caption;
			if (!dataValue.Value.IsNullOrEmpty())
				return (string)dataValue.Value;
			return string.Empty;
		}

		private string GetKey(DataValueDesigner designer)
		{
			// The owning series designer comes from the editor context, and an empty key is
			// returned when the context instance is null.
			var series = (DataSeriesDesigner)Context.Instance;
			if (series == null)
				return string.Empty;
			// An item that is not yet in the series has index -1 and gets no key.
			var index = series.DataValues.IndexOf(designer);
			if (index >= 0)
			{
				// For range plots, index 0 is "lower" and index 1 is "upper"; later values get no
				// key.
				if (designer.Plot.Type == PlotType.RangeArea || designer.Plot.Type == PlotType.RangeBar ||
					designer.Plot.Type == PlotType.RangeColumn)
				{
					switch (index)
					{
						case 0:
							return "lower";
						case 1:
							return "upper";
					}
				}
				else if (designer.Plot.Type == PlotType.Candlestick || designer.Plot.Type == PlotType.HighLowClose ||
						 designer.Plot.Type == PlotType.HighLowOpenClose)
				{
					// HighLowClose uses high, low and close, so index 3 has no key. Candlestick
					// and HighLowOpenClose put open third and close fourth. For example, a
					// HighLowOpenClose value at index 2 with caption "Open" displays as "open.
					// Open".
					switch (index)
					{
						case 0:
							return "high";
						case 1:
							return "low";
						case 2:
							return designer.Plot.Type == PlotType.HighLowClose ? "close" : "open";
						case 3:
							return designer.Plot.Type == PlotType.HighLowClose ? string.Empty : "close";
					}
				}
			}
			return string.Empty;
		}
	}
}
