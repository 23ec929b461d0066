/*
 * Detail encoding that adds a sort, a cluster, stack or mirror group, null exclusion and a switch
 * to sort only before grouping.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IDetailEncodingOption : IEncodingOption {
        ISortEncodingOption sort { get; set;}
        Group group {get; set;}
        bool excludeNulls { get; set; }
        bool onlySortBeforeGrouping { get; set; }
    }
}
