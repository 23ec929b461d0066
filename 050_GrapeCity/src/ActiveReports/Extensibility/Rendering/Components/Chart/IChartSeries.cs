/*
 * Per-series chart type and subtype, and the value axis the series uses.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IChartSeries
	{
		ChartType Type { get; }
		ChartSubtype Subtype { get; }
		IAxis ValueAxis { get; }
	}
}
