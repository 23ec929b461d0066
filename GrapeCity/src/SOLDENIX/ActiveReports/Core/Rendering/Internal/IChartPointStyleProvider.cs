/*
 * Returns the style override for the chart point at an index.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartPointStyleProvider
	{
		SeriesStyleOverride GetPointStyle(int index);
	}
}
