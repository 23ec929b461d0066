/*
 * Holds the definition of one grouping: the field to group by, plus an optional sort and an
 * optional filter. Every setter is private, so the three values are fixed at construction. Readers
 * see exactly what the caller passed, including nulls.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _GroupingDefinition : IGroupingDefinition1
    {
        private ISortDefinition _sortDefinitionInternal;
        private IDataFieldDefinition _groupingFieldDefinitionInternal;
        private IFilter _filterInternal;

        /// <summary>
        /// Only the grouping field is required by the signature. A null sort or filter is stored as
        /// given, so readers must handle null.
        /// </summary>
        public _GroupingDefinition(IDataFieldDefinition groupingFieldDefinition, ISortDefinition sortDefinition = null, IFilter filter = null)
        {
            this._groupingFieldDefinition = groupingFieldDefinition;
            this._sortDefinition = sortDefinition;
            this._filter = filter;
        }

        public ISortDefinition _sortDefinition
        {
            get
            {
                return this._sortDefinitionInternal;
            }
            private set
            {
                this._sortDefinitionInternal = value;
            }
        }

        public IDataFieldDefinition _groupingFieldDefinition
        {
            get
            {
                return this._groupingFieldDefinitionInternal;
            }
            private set
            {
                this._groupingFieldDefinitionInternal = value;
            }
        }

        public IFilter _filter
        {
            get
            {
                return this._filterInternal;
            }
            private set
            {
                this._filterInternal = value;
            }
        }
    }
}
