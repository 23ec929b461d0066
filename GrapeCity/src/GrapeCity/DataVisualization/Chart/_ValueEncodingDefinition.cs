/*
 * Common base for value encodings that hold two settings fixed at construction: whether null
 * values are excluded, and an optional sort definition. Subclasses supply the identifier and the
 * label. This class builds the exclude-nulls filter from the plot's plugins and defines equality
 * over both settings plus the base encoding checks.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ValueEncodingDefinition : _EncodingDefinition, IValueEncodingDefinition
    {
        private bool _excludeNulls1;
        private ISortDefinition _sortDefinition1;

        public bool _excludeNulls
        {
            get
            {
                return _excludeNulls1;
            }
            private set
            {
                _excludeNulls1 = value;
            }
        }

        public ISortDefinition _sortDefinition
        {
            get
            {
                return this._sortDefinition1;
            }
            private set
            {
                this._sortDefinition1 = value;
            }
        }

        public abstract string _getIdentifier();

        public abstract string _getLabel();

        public virtual IFilter _getExcludeNullsFilter()
        {
            // With exclusion off no filter is produced, so callers must accept null here.
            if (!_excludeNulls)
            {
                return null;
            }

            return _BuildInValueFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _plotDefinition._pluginCollection);
        }
        public _ValueEncodingDefinition(IPlotDefinition plotDefinition, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition)
        {
            _excludeNulls = excludeNulls;
            _sortDefinition = sortDefinition;
        }
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }

            // Any definition that is not a value encoding is unequal, whatever the base class
            // would say.
            var valueEncodingDefinition = definition as IValueEncodingDefinition;

            if (valueEncodingDefinition == null)
            {
                return false;
            }

            // The cheap flag comparison runs before the base check and the sort comparison.
            if (_excludeNulls != valueEncodingDefinition._excludeNulls)
            {
                return false;
            }

            if (!base.equalsWith(definition))
            {
                return false;
            }
            // Sort definitions are compared through a shared comparer rather than directly.
            return _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(this._sortDefinition, valueEncodingDefinition._sortDefinition);
        }
    }
}
