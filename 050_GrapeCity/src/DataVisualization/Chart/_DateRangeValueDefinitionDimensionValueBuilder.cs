/*
 * Builds two dimension values, the earliest and the latest, for a range encoding whose lower and
 * upper fields are both dates. _buildDimensionBuilder is the match test and hands back this
 * builder. _buildDimensionValues then filters the slices on the two bound fields, and _getMinMax
 * scans the remaining slices one at a time for the smallest lower date and the largest upper date.
 * The builder keeps no state between calls.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _DateRangeValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        /// <summary>
        /// Returns this builder only for a range definition with date field definitions on both
        /// bounds; any other definition, a number range included, gets null.
        /// </summary>
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            if (this is IDimensionValueBuilder
                && valueEncodingDefinition is IRangeValueEncodingDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition is IDateDataFieldDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition is IDateDataFieldDefinition)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the definition is not a date range, an empty list when no slice passes
        /// the filter, and otherwise a list holding the minimum followed by the maximum.
        /// </summary>
        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IRangeValueEncodingDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition is IDateDataFieldDefinition
                && (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition is IDateDataFieldDefinition)
            {
                var _lowerFieldDefinition = (valueEncodingDefinition as IRangeValueEncodingDefinition)._lowerFieldDefinition;
                var _upperFieldDefinition = (valueEncodingDefinition as IRangeValueEncodingDefinition)._upperFieldDefinition;
                var result = new List<IDimensionValue>();
                var notNullKeys = new List<string>();

                if (_lowerFieldDefinition != null)
                {
                    notNullKeys.push(_lowerFieldDefinition._dataField._name);
                }
                if (_upperFieldDefinition != null)
                {
                    notNullKeys.push(_upperFieldDefinition._dataField._name);
                }
                // Runs the definition's exclude-nulls filter, keyed on both bound field names,
                // before the scan, so the extremes come only from slices that pass it.
                dataSlices = new _DataSlicesKeysFilter((valueEncodingDefinition as IRangeValueEncodingDefinition)._getExcludeNullsFilter(), notNullKeys)._filter(dataSlices);

                if (dataSlices._length <= 0)
                {
                    return result;
                }

                // _getMinMax returns max at index 0 and min at index 1, the reverse of the order
                // this method puts them in the result.
                var minmax = _getMinMax(dataSlices, _lowerFieldDefinition, _upperFieldDefinition);
                var max = minmax[0];

                var minValue = new _DimensionValue((DataValueType)(Date)minmax[1]);
                var maxValue = new _DimensionValue((DataValueType)(Date)max);

                result.push(minValue);

                result.push(maxValue);

                return result;

            }

            return null;
        }

        /// <summary>
        /// Each slice's List aggregate of a field is cast to a single Date and compared by valueOf,
        /// and null dates are skipped, so if every value is null that end stays null. For example,
        /// lower values 500 and 200 with upper values 1000 and 800 give [1000, 200].
        /// </summary>
        private List<Date> _getMinMax(IDataSlices dataSlices, IDataFieldDefinition lowerFieldDefinition, IDataFieldDefinition upperFieldDefinition)
        {
            Date max = null, min = null;
            foreach (var ds in dataSlices.list())
            {
                if (lowerFieldDefinition != null && lowerFieldDefinition is IDateDataFieldDefinition)
                {
                    var lower = (Date)_DataSlicesAggregate._defaultAggregate._aggregate(ds, lowerFieldDefinition._dataField, Aggregate.List);
                    if (lower != null && (min == null || min.valueOf() > lower.valueOf()))
                    {
                        min = lower;
                    }
                }

                if (upperFieldDefinition != null && upperFieldDefinition is IDateDataFieldDefinition)
                {
                    var upper = (Date)_DataSlicesAggregate._defaultAggregate._aggregate(ds, upperFieldDefinition._dataField, Aggregate.List);
                    if (upper != null && (max == null || max.valueOf() < upper.valueOf()))
                    {
                        max = upper;
                    }
                }
            }

            return new List<Date> { max, min };
        }

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
