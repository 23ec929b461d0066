/*
 * Chart legend settings: visibility, smart-settings switch, placement inside the plot area, style,
 * layout and position.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface ILegend
	{
		bool Visible { get; }
		bool UseSmartSettings { get; }
		bool InsidePlotArea { get; }
		IStyle Style { get; }
		LegendLayout Layout { get; }
		LegendPosition Position { get; }
	}
}
