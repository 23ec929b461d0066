/*
 * Chart title: caption text, style, alignment position and a vertical-text switch.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface ITitle
	{
		string Caption { get; }
		IStyle Style { get; }
		TitlePosition Position { get; }
		bool Vertical { get; }
	}
}
