/*
 * Specializes the data field definition builder so only bin fields produce a definition: the
 * override creates a bin definition for bin fields and returns null for any other field.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BinDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            if (dataField is IBinDataField)
            {
                return new _BinDataFieldDefinition(dataField as IBinDataField, format, label);
            }
            return default;
        }

        public static readonly _BinDataFieldDefinitionBuilder _binDataFieldDefinitionBuilder = new _BinDataFieldDefinitionBuilder();
    }
}
