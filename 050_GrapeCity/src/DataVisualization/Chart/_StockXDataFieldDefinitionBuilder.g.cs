namespace GrapeCity.DataVisualization.Chart
{
    public class _StockXDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _StockXDataFieldDefinitionBuilder _stockXDataFieldDefinitionBuilder = new _StockXDataFieldDefinitionBuilder();

        protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label) => dataField switch
        {
            IDateDataField _ => new _DateDataFieldDefinition(dataField as IDateDataField, format, label),
            IStringDataField _ => new _DataFieldDefinition(dataField, format, label),
            _ => null,
        };
    }
}
