/*
 * Turns a category encoding option into a Cartesian category encoding definition. It requires a
 * field and expands the option into hierarchical grouping field definitions against the plot's
 * data schema. It then builds one sort keyed on the first grouping field and decides whether that
 * sort runs after grouping or only before grouping. Null comes back when the option has no field
 * or yields no grouping level.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class _CartesianCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition>
    {
        /// <summary>
        /// Shared instance, also reached through the base call in DefaultCategoryEncodingBuilder.
        /// </summary>
        public static readonly _CartesianCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _CartesianCategoryEncodingDefinitionBuilder();

        public virtual ICartesianCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ICategoryEncodingOption option)
        {
            if (option.field == null)
            {
                return null;
            }

            var hierarchicalGroupingDefinitions = _HierarchicalDataFieldDefinitionListBuilder._dataFieldDefinitionListBuilder._buildHierarchicalDataFieldDefinitionList(option, plotDefinition._dataSchema);

            if (hierarchicalGroupingDefinitions.Count <= 0)
            {
                return null;
            }

            // The sort is resolved against the name of the first grouping field in the list.
            ISortDefinition sort = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, hierarchicalGroupingDefinitions.get(0)._dataField._name, null);
            ISortDefinition sortedDependentOn = sort;
            ISortDefinition sortBeforeGrouping = null;

            // The single sort object fills exactly one of the two slots. With
            // onlySortBeforeGrouping set, it becomes sortBeforeGrouping and sortedDependentOn is
            // cleared. Otherwise it stays as sortedDependentOn and sortBeforeGrouping remains
            // null.
            if (option.onlySortBeforeGrouping)
            {
                sortBeforeGrouping = sort;
                sortedDependentOn = null;
            }
            return new _CartesianCategoryEncodingDefinition(plotDefinition, hierarchicalGroupingDefinitions, option.excludeNulls, sortedDependentOn, sortBeforeGrouping);
        }
    }
}
