/*
 * Abstract base for category encodings that are tied to a plot. It holds a null-exclusion flag and
 * two sort definitions, one for categories and one for data slices. All three values are fixed at
 * construction. Equality extends the base plot comparison with checks on these values.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CategoryEncodingDefinition : _EncodingDefinition, ICategoryEncodingDefinition
    {
        public bool _excludeNulls{get;private set;}
        public ISortDefinition _sortDefinition{get;private set;}
        public ISortDefinition _dataSliceSortDefinition{get;private set;}
        public _CategoryEncodingDefinition(IPlotDefinition plotDefinition, bool excludeNulls, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
            :base(plotDefinition)
        {

            _excludeNulls = excludeNulls;
            _sortDefinition = sortDefinition;
            _dataSliceSortDefinition = dataSliceSortDefinition;

        }

        /// <summary>
        /// Checks run in this order: the base plot check, the ICategoryEncodingDefinition type, the
        /// flag, the main sort, then the data-slice sort. Both sorts are compared through the
        /// shared comparer.
        /// </summary>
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
            var def = definition as ICategoryEncodingDefinition;
            if (this._excludeNulls != def._excludeNulls)
            {
                return false;
            }
            if (!_SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(this._sortDefinition, def._sortDefinition))
            {
                return false;
            }
            return _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(this._dataSliceSortDefinition, def._dataSliceSortDefinition);
        }
    }
}
