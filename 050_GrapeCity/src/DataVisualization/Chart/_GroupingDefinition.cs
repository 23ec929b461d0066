/*
 * Describes one grouping: the data field to group by, plus an optional sort and an optional
 * filter. All three are set in the constructor. Their private setters leave them unchanged after
 * construction, so an instance can be shared once built.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _GroupingDefinition : IGroupingDefinition1
    {
        private ISortDefinition? sortDefinition;
        private IDataFieldDefinition groupingFieldDefinition;
        private IFilter? filter;

        /// <summary>
        /// Only the grouping field is required; omitting the sort or the filter stores null.
        /// </summary>
        public _GroupingDefinition(IDataFieldDefinition groupingFieldDefinition, ISortDefinition? sortDefinition = null, IFilter? filter = null)
        {
            _groupingFieldDefinition = groupingFieldDefinition;
            _sortDefinition = sortDefinition;
            _filter = filter;
        }

        public ISortDefinition? _sortDefinition
        {
            get => sortDefinition;
            private set => sortDefinition = value;
        }

        public IDataFieldDefinition _groupingFieldDefinition
        {
            get => groupingFieldDefinition;
            private set => groupingFieldDefinition = value;
        }

        public IFilter? _filter
        {
            get => filter;
            private set => filter = value;
        }
    }
}
