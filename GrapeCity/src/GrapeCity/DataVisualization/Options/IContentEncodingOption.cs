/*
 * Content encoding that adds only an optional aggregate to the field and label.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IContentEncodingOption : IEncodingOption
	{
		Aggregate? aggregate { get; set; }
	}
}
