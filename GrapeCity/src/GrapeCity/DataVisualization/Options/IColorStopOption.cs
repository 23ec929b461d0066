/*
 * A colour string with an optional stop value.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IColorStopOption : IOption
    {
		string color { get; set; }
		double? stop { get; set; }
	}
}
