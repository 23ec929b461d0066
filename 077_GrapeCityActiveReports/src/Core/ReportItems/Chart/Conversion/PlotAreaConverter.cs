/*
 * Builds a PlotArea from plot area settings by converting the axes and copying the style; a null
 * source gives an empty PlotArea.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using Definition;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using System.Linq;

	internal static class PlotAreaConverter
	{
		public static PlotArea Convert(PlotAreaSettings source)
		{
			PlotArea result = new PlotArea();
			if (source != null)
			{
				result.Axes.AddRange(source.Axes.Convert<ChartAxis, Axis>(AxisConverter.Convert));
				// Percentage-scale Y axes left without a format get "f"; axes that already have a
				// format keep it.
				foreach (var axis in result.Axes.Where(x => x.Type == AxisType.Y && x.Scale == ValueScaleType.Percentage && x.Format.IsEmptyString))
				{
					axis.Format = "f";
				}

				result.Style = source.Style;
			}
			return result;
		}
	}
}
