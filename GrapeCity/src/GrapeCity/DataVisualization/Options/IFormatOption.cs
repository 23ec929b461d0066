/*
 * A format given as a type string and a value string.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public interface IFormatOption : IOption
	{
		string type { get; set; }
		string value { get; set; }
	}
}
