/*
 * Narrows the base cartesian category encoding to the ones a stock chart accepts. The base
 * builder's result is kept only when its first hierarchical grouping field is a date or string
 * data field; otherwise null is returned. The shared static instance is what
 * _StockEncodingsDefinitionBuilder passes to its base constructor.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _StockCategoryEncodingDefinitionBuilder : _CartesianCategoryEncodingDefinitionBuilder {

        public static readonly _StockCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _StockCategoryEncodingDefinitionBuilder();

        public override ICartesianCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option) {

            ICartesianCategoryEncodingDefinition categoryEncodingDefinition = base._buildCategoryEncodingDefinition(plotDefinition, option);

            if (categoryEncodingDefinition == null) {
                return null;
            }

            IDataFieldDefinition field = null;
            List<IDataFieldGroupingDefinition> groupingDefinitions = categoryEncodingDefinition._hierarchicalGroupingDefinitions;

            // Only the first grouping level is checked. An empty list leaves the field null, which
            // rejects the whole category.
            if (groupingDefinitions.Count > 0) {
                field = ArrayExtension.get(groupingDefinitions, 0)._dataFieldDefinition;
            }

            if (field != null) {
                // A numeric first field, for example, rejects the encoding and returns null, the
                // same result as a missing field.
                if (field._dataField is IDateDataField || field._dataField is IStringDataField) {
                    return categoryEncodingDefinition;
                }
                return null;
            }

            return null;
        }
    }
}
