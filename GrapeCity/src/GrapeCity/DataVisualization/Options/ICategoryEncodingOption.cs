/*
 * Category encoding that adds a sort, null exclusion and a switch to sort only before grouping.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface ICategoryEncodingOption : IEncodingOption
	{
		ISortEncodingOption sort { get; set; }
        bool excludeNulls { get; set; }
        bool onlySortBeforeGrouping { get; set; }
	}
}
