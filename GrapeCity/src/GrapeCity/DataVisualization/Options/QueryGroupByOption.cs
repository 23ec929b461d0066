/*
 * Wraps a single grouping definition for a query, given at construction and replaceable later
 * through the public property.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class QueryGroupByOption
    {
        public IGroupingDefinition1 groupingDefinition { get { return _groupingDefinition; } set { _groupingDefinition = value; } }
        private IGroupingDefinition1 _groupingDefinition;

        public QueryGroupByOption(IGroupingDefinition1 groupingDefinition)
        {
            this.groupingDefinition = groupingDefinition;
        }
    }
}
