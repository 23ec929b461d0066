/*
 * Base for encodings: a field name and a label.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IEncodingOption : IOption
	{
		string field { get; set; }
		string label { get; set; }
	}
}
