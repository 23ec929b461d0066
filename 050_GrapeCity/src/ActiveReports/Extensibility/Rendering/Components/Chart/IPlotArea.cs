/*
 * Two styles for a chart's plot area: one for the area and one for series lines.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IPlotArea
	{
		IStyle Style { get; }
		IStyle SeriesLineStyle { get; }
	}
}
