/*
 * Holds the settings shared by category encodings: whether null values are excluded, a sort
 * definition and a data slice sort definition. Encoding equality is extended so two category
 * encodings match only when the plot, the null exclusion setting and both sorts agree.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CategoryEncodingDefinition : _EncodingDefinition, ICategoryEncodingDefinition
    {
        public _CategoryEncodingDefinition(IPlotDefinition plotDefinition, bool excludeNulls, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
            : base(plotDefinition)
        {
            _excludeNulls = excludeNulls;
            _sortDefinition = sortDefinition;
            _dataSliceSortDefinition = dataSliceSortDefinition;
        }

        public bool _excludeNulls { get; private set; }

        public ISortDefinition _sortDefinition { get; private set; }

        public ISortDefinition _dataSliceSortDefinition { get; private set; }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }
            if (!(definition is ICategoryEncodingDefinition))
            {
                return false;
            }
            if (_excludeNulls != ((ICategoryEncodingDefinition)definition)._excludeNulls)
            {
                return false;
            }
            // Both sort definitions go through one shared comparer. The checks stop at the first
            // mismatch, in this order: plot, type, null exclusion, main sort, then data slice
            // sort.
            if (!_SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(_sortDefinition, ((ICategoryEncodingDefinition)definition)._sortDefinition))
            {
                return false;
            }
            return _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(_dataSliceSortDefinition, ((ICategoryEncodingDefinition)definition)._dataSliceSortDefinition);
        }
    }
}
