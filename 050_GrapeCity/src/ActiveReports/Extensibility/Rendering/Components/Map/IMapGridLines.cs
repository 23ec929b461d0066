/*
 * Map meridian or parallel lines: style, hidden flag, interval, label switch and label position.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapGridLines
	{
		IStyle Style { get; }
		bool Hidden { get; }
		double Interval { get; }
		bool ShowLabels { get; }
		MapLabelPositionType LabelPosition { get; }
	}
}
