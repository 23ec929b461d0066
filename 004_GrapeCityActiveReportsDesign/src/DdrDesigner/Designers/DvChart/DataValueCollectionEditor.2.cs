/*
 * Builds each data value row's label in the collection editor from an optional role key and a
 * title, joined as "key. title". The title is the caption, else the value expression, else empty.
 * The key depends on the value's position in the owning series and on the plot type.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class DataValueCollectionEditor : DesignCollectionEditor
	{
		public DataValueCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			var cfg = (DataValueDesigner)value;
			var key = GetKey(cfg);
			var title = GetTitle(cfg);
			// When there is no role key, only the title shows; for example, the third value of a
			// box plot.
			if (string.IsNullOrEmpty(key))
				return title;
			return $@"{key}. {title}";
		}
		private string GetTitle(DataValueDesigner cfg)
		{
			DataValue c = cfg.Component;
			if (!c.Caption.IsNullOrEmpty())
				return (string)c.Caption;
			if (!c.Value.IsNullOrEmpty())
				return (string)c.Value;
			return string.Empty;
		}
		private string GetKey(DataValueDesigner cfg)
		{
			var series = (DataSeriesDesigner)Context.Instance;
			if (series == null)
				return string.Empty;
			var index = series.DataValues.IndexOf(cfg);
			if (index >= 0)
			{
				// Box, BPlot and whisker plots key the first two values lower and upper; later
				// positions get no key.
				if (cfg.Plot.Type == PlotType.BoxPlot || cfg.Plot.Type == PlotType.BPlot || cfg.Plot.Type == PlotType.WhiskerPlot)
				{
					switch (index)
					{
						case 0:
							return "lower";
						case 1:
							return "upper";
						default: break;
					}
				}
				else if (cfg.Plot.Type == PlotType.StockPlot || cfg.Plot.Type == PlotType.HiLoPlot || cfg.Plot.Type == PlotType.CandleStickPlot)
				{
					// Stock and candlestick plots key values as high, low, open, close; a HiLo
					// plot uses high, low, close and gives a fourth value no key.
					switch (index)
					{
						case 0:
							return "high";
						case 1:
							return "low";
						case 2:
							return cfg.Plot.Type == PlotType.HiLoPlot ? "close" : "open";
						case 3:
							return cfg.Plot.Type == PlotType.HiLoPlot ? string.Empty : "close";
					}
				}
			}
			return string.Empty;
		}
	}
}
