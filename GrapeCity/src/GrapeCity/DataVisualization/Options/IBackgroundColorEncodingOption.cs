/*
 * Background-colour encoding that adds an optional aggregate and a sort to the field and label.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IBackgroundColorEncodingOption : IEncodingOption
	{
		Aggregate? aggregate { get; set; }
		ISortEncodingOption sort { get; set; }
	}
}
