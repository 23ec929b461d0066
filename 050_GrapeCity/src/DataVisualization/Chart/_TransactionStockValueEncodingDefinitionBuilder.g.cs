namespace GrapeCity.DataVisualization.Chart
{
    public class _TransactionStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _TransactionStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _TransactionStockValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption option)
        {
            if (option == null || option.type != "IFieldsValueEncodingOption")
                return null;

            var fieldsValueEncodingOption = option as GrapeCity.DataVisualization.Options.IFieldsValueEncodingOption;
            IDataFieldDefinition dateFieldDefinition = null;
            IDataFieldDefinition transactionFieldDefinition = null;
            foreach (string field in _EscapedCharacterStringUtility._split(fieldsValueEncodingOption.@field, ","))
            {
                if (dateFieldDefinition == null)
                {
                    dateFieldDefinition = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                    if (dateFieldDefinition != null)
                        continue;
                }
                if (transactionFieldDefinition == null)
                    transactionFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
            }

            if (!(transactionFieldDefinition is INumberDataFieldDefinition numberFieldDefinition) || dateFieldDefinition == null)
                return null;

            return new _TransactionStockValueEncodingDefinition(plotDefinition, numberFieldDefinition, fieldsValueEncodingOption.excludeNulls);
        }
    }
}
