/*
 * Turns a category encoding option into a parallel category encoding definition. It returns null
 * when the option has no field, has an empty field, or the field cannot be resolved against the
 * plot's data schema. Otherwise it builds a sort definition tied to the resolved field and
 * combines both with the option's excludeNulls flag.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the category encoding definition builder for parallel plot.
    /// </summary>
    public class _ParallelCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<IParallelCategoryEncodingDefinition>
    {
        /// <summary>
        /// A single shared instance.
        /// </summary>
        public static readonly _ParallelCategoryEncodingDefinitionBuilder
            _categoryEncodingDefinitionBuilder = new _ParallelCategoryEncodingDefinitionBuilder();

        public IParallelCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption categoryOption)
        {
            // A missing or empty field means there is no category to encode, so no definition is
            // built.
            if (categoryOption.field == null)
                return null;
            if (categoryOption.field.Length == 0)
                return null;
            var dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(categoryOption.field, plotDefinition._dataSchema, categoryOption.label);
            if (dataFieldDefinition == null)
                return null;
            // Passes the resolved field's name rather than the raw option text, so sorting refers
            // to the same field as the definition.
            var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(categoryOption.sort, plotDefinition._dataSchema, dataFieldDefinition._dataField._name);
            return new _ParallelCategoryEncodingDefinition(plotDefinition, dataFieldDefinition, categoryOption.excludeNulls, sortDefinition);
        }
    }
}
