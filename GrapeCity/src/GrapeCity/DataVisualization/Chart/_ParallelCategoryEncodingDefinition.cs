/*
 * Defines the category encoding for parallel plots, which carries the data field each category
 * axis reads. The builder turns a category option into this definition: it resolves the field
 * against the plot's data schema, builds a sort definition keyed on that field's name, then wraps
 * both with the option's excludeNulls flag. When no field is configured, the builder yields no
 * definition at all.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelCategoryEncodingDefinition : _CategoryEncodingDefinition, IParallelCategoryEncodingDefinition
    {
        private readonly IDataFieldDefinition _dataFieldDefinition;

        public _ParallelCategoryEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, bool excludeNulls, ISortDefinition sortDefinition) :
            base(plotDefinition, excludeNulls, sortDefinition, null)
        {
            _dataFieldDefinition = dataFieldDefinition;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return _dataFieldDefinition;
        }
    }

    public class _ParallelCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<IParallelCategoryEncodingDefinition>
    {
        public static readonly _ParallelCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _ParallelCategoryEncodingDefinitionBuilder();

        /// <summary>
        /// Returns null when the option's field is null or an empty array, or when the field
        /// builder itself yields null, so callers must handle a missing category encoding.
        /// </summary>
        public IParallelCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption categoryOption)
        {
            var categoryDataFieldDefinition = categoryOption.field != null && categoryOption.field.Length != 0 ?
                _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(categoryOption.field, plotDefinition._dataSchema, categoryOption.label)
                : null;
            if (categoryDataFieldDefinition == null)
            {
                return null;
            }
            // The sort is resolved against the resolved category field's name, so sorting follows
            // the same column the category reads.
            var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(categoryOption.sort, plotDefinition._dataSchema, categoryDataFieldDefinition._dataField._name, null);
            return new _ParallelCategoryEncodingDefinition(plotDefinition, categoryDataFieldDefinition, categoryOption.excludeNulls, sortDefinition);
        }
    }
}
