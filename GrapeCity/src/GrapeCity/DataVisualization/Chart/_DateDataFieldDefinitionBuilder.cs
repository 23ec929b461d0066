/*
 * A builder that parses like its base but accepts only date fields, so any other resolved field
 * type makes _buildDataFieldDefinition return null.
 */
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _DateDataFieldDefinitionBuilder _dateDataFieldDefinitionBuilder = new _DateDataFieldDefinitionBuilder ();

        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            return dataField is IDateDataField ? new _DateDataFieldDefinition(dataField as IDateDataField, format, label) : null;
        }
    }
}
