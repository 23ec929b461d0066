/*
 * One range of a map color scale: start, middle and end values, style and a scalar flag.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapColorScaleElement
	{
		object Start { get; }
		object Middle { get; }
		object End { get; }
		IStyle Style { get; }
		bool IsScalar { get; }
	}
}
