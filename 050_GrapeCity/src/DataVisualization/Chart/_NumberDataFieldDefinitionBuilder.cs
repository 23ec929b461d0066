/*
 * Reuses the base builder's parsing and schema lookup but only creates definitions for number
 * fields, so any other field kind found in the schema makes _buildDataFieldDefinition return null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _NumberDataFieldDefinitionBuilder _numberDataFieldDefinitionBuilder = new _NumberDataFieldDefinitionBuilder();

        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            if (dataField is INumberDataField)
            {
                return new _NumberDataFieldDefinition((dataField as INumberDataField), format, label);
            }

            return null;
        }
    }
}
