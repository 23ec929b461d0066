/*
 * Narrows the cartesian category encoding definition for stock plots. The base definition is kept
 * only when its first hierarchical grouping field is a date or string data field; otherwise null
 * is returned.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StockCategoryEncodingDefinitionBuilder : _CartesianCategoryEncodingDefinitionBuilder
    {
        /// <summary>
        /// This shared instance is handed to the base constructor by
        /// _StockEncodingsDefinitionBuilder.
        /// </summary>
        public static readonly _StockCategoryEncodingDefinitionBuilder _categoryEncodingDefinitionBuilder = new _StockCategoryEncodingDefinitionBuilder();

        public override ICartesianCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option)
        {
            var definition = base._buildCategoryEncodingDefinition(plotDefinition, option);
            if (definition == null)
            {
                return null;
            }

            IDataFieldDefinition buildFieldDef = null;
            var hierarchicalDefs = definition._hierarchicalGroupingDefinitions;

            // Only the first grouping level is checked. An empty list leaves the field null, and
            // the method then returns null.
            if (hierarchicalDefs.Count > 0)
            {
                buildFieldDef = ArrayExtension.get<IDataFieldGroupingDefinition>(hierarchicalDefs, 0)._dataFieldDefinition;
            }

            if (buildFieldDef == null)
            {
                return null;
            }

            if (buildFieldDef._dataField is IDateDataField)
            {
                return definition;
            }

            if (buildFieldDef._dataField is IStringDataField)
            {
                return definition;
            }

            return null;
        }
    }
}
