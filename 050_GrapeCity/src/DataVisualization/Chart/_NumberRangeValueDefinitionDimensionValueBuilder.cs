/*
 * Builds a minimum and a maximum dimension value for a range encoding whose lower and upper fields
 * are both numbers. _buildDimensionBuilder is the match test. _buildDimensionValues filters the
 * slices on the two bound fields and then aggregates across all remaining slices at once, rather
 * than slice by slice. The builder holds no state.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _NumberRangeValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        /// <summary>
        /// Returns this builder only for a range definition with number field definitions on both
        /// bounds, and null otherwise.
        /// </summary>
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            if (this is IDimensionValueBuilder
                && valueEncodingDefinition is IRangeValueEncodingDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition is INumberDataFieldDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition is INumberDataFieldDefinition)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Null means the definition is not a number range; an empty list means it is one, but no
        /// slices or bound fields are left to aggregate.
        /// </summary>
        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IRangeValueEncodingDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition is INumberDataFieldDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition is INumberDataFieldDefinition)
            {
                var result = new List<IDimensionValue>();
                var notNullKeys = new List<string>();

                if ((valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition != null)
                {
                    notNullKeys.push((valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition._dataField._name);
                }
                if ((valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition != null)
                {
                    notNullKeys.push((valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition._dataField._name);
                }
                // Applies the definition's exclude-nulls filter, keyed on both bound field names,
                // so the aggregates below see only the slices that pass it.
                dataSlices = new _DataSlicesKeysFilter((valueEncodingDefinition as IRangeValueEncodingDefinition)._getExcludeNullsFilter(), notNullKeys)._filter(dataSlices);

                if (dataSlices._length <= 0)
                {
                    return result;
                }

                var _lowerFieldDefinition = (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition;
                var _upperFieldDefinition = (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition;
                if (_lowerFieldDefinition == null || _upperFieldDefinition == null)
                {
                    return result;
                }

                //返回最小最大值
                var minValue = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, _lowerFieldDefinition._dataField, Aggregate.Min));
                var maxValue = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, _upperFieldDefinition._dataField, Aggregate.Max));
                result.push(minValue);
                result.push(maxValue);

                return result;

            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
