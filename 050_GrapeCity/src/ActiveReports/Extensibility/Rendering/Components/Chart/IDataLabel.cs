
/*
 * Label for a data point: visibility, style, text, position and optional rotation.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IDataLabel
	{
		bool Visible { get; }
		IStyle Style { get; }
		string Value { get; }
		Position Position { get; }
		int? Rotation { get; }
	}
}
