/*
 * A builder that parses like its base but accepts only number fields, so any other resolved field
 * type makes _buildDataFieldDefinition return null.
 */
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _NumberDataFieldDefinitionBuilder _numberDataFieldDefinitionBuilder = new _NumberDataFieldDefinitionBuilder ();

        /// <summary>
        /// Date, string and other fields return null here, even though the base builder accepts
        /// them.
        /// </summary>
        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            return dataField is INumberDataField ? new _NumberDataFieldDefinition(dataField as INumberDataField, format, label) : null;
        }
    }
}
