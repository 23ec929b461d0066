/*
 * Maps a stock value encoding definition to a linear value dimension. An HLOC definition yields
 * one dimension spanning its high, low, open and close fields, and a transaction definition yields
 * a dimension over its single transaction field. Anything else, including null, yields null. The
 * detail definitions, axis option and data slices are not read. queryInterface exposes the builder
 * only under the name "IDimensionBuilder".
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StockValueDimensionBuilder : IDimensionBuilder, IQueryInterface
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices)
        {
            switch (valueDefinition)
            {
                case null:
                    return null;
                case IHlocStockValueEncodingDefinition encodingDefinition:
                    {
                        var numberDataFieldDefinitions = new System.Collections.Generic.List<INumberDataFieldDefinition>();
                        numberDataFieldDefinitions.Add(encodingDefinition._highFieldDefinition);
                        numberDataFieldDefinitions.Add(encodingDefinition._lowFieldDefinition);
                        numberDataFieldDefinitions.Add(encodingDefinition._openFieldDefinition);
                        numberDataFieldDefinitions.Add(encodingDefinition._closeFieldDefinition);
                        // Fields the HLOC definition leaves null are dropped, so a definition with
                        // only high and low set gives a two-field dimension. The remaining fields
                        // keep the order high, low, open, close.
                        var definitions = ArrayExtension.toArray<INumberDataFieldDefinition>(ArrayExtension.filter<INumberDataFieldDefinition>(numberDataFieldDefinitions, a => a != null));
                        return new _LinearMultiDataFieldsDimension(definitions, ValueScaleType.Linear);
                    }

                case ITransactionStockValueEncodingDefinition _:
                    return new _LinearDataFieldDimension(((ITransactionStockValueEncodingDefinition)valueDefinition)._transactionDataFieldDefinition, ValueScaleType.Linear);
                default:
                    return null;
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IDimensionBuilder")
            {
                return this;
            }

            return null;
        }
    }
}
