/*
 * Reuses the base builder's parsing and schema lookup but only creates definitions for date
 * fields, so any other field kind found in the schema makes _buildDataFieldDefinition return null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _DateDataFieldDefinitionBuilder _dateDataFieldDefinitionBuilder = new _DateDataFieldDefinitionBuilder();
        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            if (dataField is IDateDataField)
            {
                return new _DateDataFieldDefinition((dataField as IDateDataField), format, label);
            }

            return null;
        }
    }
}
