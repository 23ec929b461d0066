/*
 * Reference line at a fixed value, with style, legend label and visibility switch.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IReferenceLine
	{
		IStyle Style { get; }
		double Value { get; }
		string LegendLabel { get; }
		bool Visible { get; }
	}
}
