/*
 * Turns a category encoding option into a Cartesian category encoding definition. It returns null
 * when the option has no field or when the field resolves to no data fields. Otherwise it builds
 * one sort definition keyed on the first resolved data field and places it in either the internal
 * or the group sort slot, depending on onlySortBeforeGrouping.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCategoryEncodingDefinitionBuilder : ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition>
    {
        /// <summary>
        /// The builder has no fields, so this one shared instance serves every caller.
        /// </summary>
        public static readonly _CartesianCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _CartesianCategoryEncodingDefinitionBuilder();

        public virtual ICartesianCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option)
        {
            List<IDataFieldDefinition> _dataFieldDefintions;
            ISortDefinition _groupSortDefinition;
            ISortDefinition _internalSortDefinition;
            ISortDefinition _sortDefinition;

            // Without a field there is nothing to encode, so the category encoding is omitted.
            if(option.@field == null)
            {
                return null;
            }

            _dataFieldDefintions = _HierarchicalDataFieldDefinitionListBuilder._dataFieldDefinitionListBuilder._buildHierarchicalDataFieldDefinitionList(option, plotDefinition._dataSchema);

            if(_dataFieldDefintions.Count > 0)
            {
                // Only the first data field's name keys the sort, even when the hierarchy holds
                // several fields.
                _sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, _dataFieldDefintions.get(0)._dataField._name, null);

                // Exactly one of the two slots gets the sort. With onlySortBeforeGrouping set, it
                // becomes the group sort and the internal sort stays null.
                if(!option.onlySortBeforeGrouping)
                {
                    _internalSortDefinition = _sortDefinition;
                    _groupSortDefinition = null;
                }
                else
                {
                    _internalSortDefinition = null;
                    _groupSortDefinition = _sortDefinition;
                }

                return new _CartesianCategoryEncodingDefinition(
                    plotDefinition,
                    _dataFieldDefintions,
                    option.excludeNulls,
                    _internalSortDefinition,
                    _groupSortDefinition
                    );
            }

            // This is reached when the field resolves to an empty list.
            return null;
        }
    }
}
