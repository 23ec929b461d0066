namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
#if MobileUWP || MinimumChart3DSupport || MobileChart3D
#else

    public class _TransactionStockValueDefinitionDimensionValuePlugin : IDimensionValueBuilder, IPlugin
    {
        public _TransactionStockValueDefinitionDimensionValuePlugin()
        {
            this.PluginName = "TransactionStockValueBuilder";
            this.PluginType = "DimensionValueBuilder";
            this.priority = 0;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public static readonly _TransactionStockValueDefinitionDimensionValuePlugin _defaultPlugin = new _TransactionStockValueDefinitionDimensionValuePlugin();
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {

            switch (name)
            {
                case "IPlugin":
                case "IDimensionValueBuilder":
                    return this;
            }
            return null;
        }

        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueDefinition)
        {
            if (valueDefinition is ITransactionStockValueEncodingDefinition)
            {
                return this;
            }
            return null;
        }

        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (!(valueEncodingDefinition is ITransactionStockValueEncodingDefinition))
            {
                return null;
            }
            var _valueEncodingDefinition = valueEncodingDefinition as ITransactionStockValueEncodingDefinition;
            var dimensionValues = new List<IDimensionValue>();
            double open = double.NaN;
            double high = double.NaN;
            double low = double.NaN;
            double close = double.NaN;

            if (_valueEncodingDefinition._transactionDataFieldDefinition != null)
            {
                foreach (var dataSlice in dataSlices.list())
                {
                    var value = (double?)_DataSlicesAggregate._defaultAggregate._aggregate(dataSlice, _valueEncodingDefinition._transactionDataFieldDefinition._dataField, Aggregate.List);
                    if (value.HasValue)
                    {
                        double value_double = value.Value;

                        if (Functions.isNaN(open))
                        {
                            open = value_double;
                        }
                        if (Functions.isNaN(high) || value_double > high)
                        {
                            high = value_double;
                        }
                        if (Functions.isNaN(low) || value_double < low)
                        {
                            low = value_double;
                        }
                        close = value_double;
                    }
                }
            }
            dimensionValues.push(new _DimensionValue((DataValueType)high));
            dimensionValues.push(new _DimensionValue((DataValueType)low));
            dimensionValues.push(new _DimensionValue((DataValueType)open));
            dimensionValues.push(new _DimensionValue((DataValueType)close));
            return dimensionValues;
        }
    }
#endif
}
