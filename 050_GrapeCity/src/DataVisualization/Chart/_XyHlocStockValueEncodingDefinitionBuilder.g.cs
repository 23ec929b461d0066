namespace GrapeCity.DataVisualization.Chart
{
    public class _XyHlocStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _XyHlocStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _XyHlocStockValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption option)
        {
            if (option == null)
                return null;

            if (option.type == "IFieldsValueEncodingOption")
            {
                var fieldsValueEncodingOption = option as GrapeCity.DataVisualization.Options.IFieldsValueEncodingOption;
                IDataFieldDefinition xFieldDefinition = null;
                IDataFieldDefinition highFieldDefinition = null;
                IDataFieldDefinition lowFieldDefinition = null;
                IDataFieldDefinition openFieldDefinition = null;
                IDataFieldDefinition closeFieldDefinition = null;
                foreach (string field in _EscapedCharacterStringUtility._split(fieldsValueEncodingOption.@field, ","))
                {
                    if (xFieldDefinition == null)
                    {
                        xFieldDefinition = _StockXDataFieldDefinitionBuilder._stockXDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                        if (xFieldDefinition != null)
                            continue;
                    }
                    if (highFieldDefinition == null)
                    {
                        highFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                        if (highFieldDefinition != null)
                            continue;
                    }
                    if (lowFieldDefinition == null)
                    {
                        lowFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                        if (lowFieldDefinition != null)
                            continue;
                    }
                    if (openFieldDefinition == null)
                    {
                        openFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                        if (openFieldDefinition != null)
                            continue;
                    }
                    if (closeFieldDefinition == null)
                        closeFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, null);
                }

                if (xFieldDefinition == null || highFieldDefinition == null || lowFieldDefinition == null)
                    return null;

                var xFieldEncodingDefinition = new _XFieldEncodingDefinition(plotDefinition, xFieldDefinition, null, fieldsValueEncodingOption.excludeNulls);
                return new _XyHlocStockValueEncodingDefinition(plotDefinition, xFieldEncodingDefinition, (INumberDataFieldDefinition)highFieldDefinition, (INumberDataFieldDefinition)lowFieldDefinition, (INumberDataFieldDefinition)openFieldDefinition, (INumberDataFieldDefinition)closeFieldDefinition, fieldsValueEncodingOption.excludeNulls);
            }

            if (option.type != "IStockFieldValueEncodingOption")
                return null;

            var stockFieldValueEncodingOption = option as GrapeCity.DataVisualization.Options.IStockFieldValueEncodingOption;
            var stockHighFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(stockFieldValueEncodingOption.@field.high, plotDefinition._dataSchema, null);
            var stockLowFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(stockFieldValueEncodingOption.@field.low, plotDefinition._dataSchema, null);
            var stockOpenFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(stockFieldValueEncodingOption.@field.open, plotDefinition._dataSchema, null);
            var stockCloseFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(stockFieldValueEncodingOption.@field.close, plotDefinition._dataSchema, null);
            var stockXFieldDefinition = _StockXDataFieldDefinitionBuilder._stockXDataFieldDefinitionBuilder._buildDataFieldDefinition(stockFieldValueEncodingOption.@field.x, plotDefinition._dataSchema, null);
            if (stockXFieldDefinition == null)
                return null;

            var stockXFieldEncodingDefinition = new _XFieldEncodingDefinition(plotDefinition, stockXFieldDefinition, null, stockFieldValueEncodingOption.excludeNulls);
            return new _XyHlocStockValueEncodingDefinition(plotDefinition, stockXFieldEncodingDefinition, (INumberDataFieldDefinition)stockHighFieldDefinition, (INumberDataFieldDefinition)stockLowFieldDefinition, (INumberDataFieldDefinition)stockOpenFieldDefinition, (INumberDataFieldDefinition)stockCloseFieldDefinition, stockFieldValueEncodingOption.excludeNulls);
        }
    }
}
