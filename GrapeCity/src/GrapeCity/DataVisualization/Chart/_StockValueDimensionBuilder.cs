/*
 * Turns a stock value definition into a linear numeric dimension. An HLOC definition merges its
 * high, low, open and close fields into one multi-field dimension, so a single scale covers all
 * four values. A transaction definition uses its single transaction field. A null definition or
 * any other type yields null. queryInterface exposes this builder only under the exact name
 * "IDimensionBuilder".
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _StockValueDimensionBuilder : IDimensionBuilder, IQueryInterface {

        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices) {

            if (valueDefinition == null) {
                return null;
            }

            // HLOC is tested before transaction, so a definition implementing both interfaces is
            // treated as HLOC.
            if (valueDefinition is IHlocStockValueEncodingDefinition) {

                IHlocStockValueEncodingDefinition encodingDefinition = valueDefinition as IHlocStockValueEncodingDefinition;

                //4 value fields
                List<INumberDataFieldDefinition> valueFields = new List<INumberDataFieldDefinition>();
                valueFields.Add(encodingDefinition._highFieldDefinition);
                valueFields.Add(encodingDefinition._lowFieldDefinition);
                valueFields.Add(encodingDefinition._openFieldDefinition);
                valueFields.Add(encodingDefinition._closeFieldDefinition);

                // Unset fields are dropped first, keeping the high, low, open, close order; for
                // example, a definition with only high and low produces a dimension over those two
                // fields.
                return new _LinearMultiDataFieldsDimension(ArrayExtension.toArray(ArrayExtension.filter(valueFields, a => a != null)), ValueScaleType.Linear);
            }

            if (valueDefinition is ITransactionStockValueEncodingDefinition) {

                return new _LinearDataFieldDimension((valueDefinition as ITransactionStockValueEncodingDefinition)._transactionDataFieldDefinition, ValueScaleType.Linear);
            }

            return null;
        }

        public IQueryInterface queryInterface(string name) {
            // Any other name returns null, including "IQueryInterface".
            if (name == "IDimensionBuilder") {
                return this;
            }

            return null;
        }

    }
}
