/*
 * Turns a range encoding whose lower and upper fields are both date fields into a two-entry
 * dimension: the earliest lower date and the latest upper date. _buildDimensionBuilder returns
 * this builder only when the encoding qualifies, and otherwise returns null so a caller can move
 * on. _buildDimensionValues repeats the same checks, narrows the slices by both field names, and
 * then scans them through _extents. No state is kept between calls, so one instance can serve any
 * number of encodings.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _DateRangeValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            // Any encoding that is not a range with two date fields gives null rather than an
            // exception.
            IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueEncodingDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition is null) return null;
            if (rangeValueEncodingDefinition._lowerFieldDefinition is null || rangeValueEncodingDefinition._upperFieldDefinition is null) return null;
            if (!(rangeValueEncodingDefinition._lowerFieldDefinition is IDateDataFieldDefinition) || !(rangeValueEncodingDefinition._upperFieldDefinition is IDateDataFieldDefinition)) return null;
            return this;
        }

        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueEncodingDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition is null) return null;

            if (rangeValueEncodingDefinition._lowerFieldDefinition is null || rangeValueEncodingDefinition._upperFieldDefinition is null) return null;
            if (!(rangeValueEncodingDefinition._lowerFieldDefinition is IDateDataFieldDefinition) || !(rangeValueEncodingDefinition._upperFieldDefinition is IDateDataFieldDefinition)) return null;

            List<IDimensionValue> dimensionValues = new List<IDimensionValue>();
            // The names of both fields are passed, with the encoding's exclude-nulls filter, to
            // _DataSlicesKeysFilter, which narrows the slices before any extent is computed.
            List<string> excludeNulls = new List<string>();
            if (rangeValueEncodingDefinition._lowerFieldDefinition != null)
            {
                excludeNulls.push(rangeValueEncodingDefinition._lowerFieldDefinition._dataField._name);
            }
            if (rangeValueEncodingDefinition._upperFieldDefinition != null)
            {
                excludeNulls.push(rangeValueEncodingDefinition._upperFieldDefinition._dataField._name);
            }

            var excludeNullsFilter = rangeValueEncodingDefinition._getExcludeNullsFilter();
            _DataSlicesKeysFilter keysFilter = new _DataSlicesKeysFilter(excludeNullsFilter, excludeNulls);
            dataSlices = keysFilter._filter(dataSlices);

            // With no slices left, an empty list is returned rather than null; null means the
            // encoding does not qualify.
            if (dataSlices._length <= 0d)
            {
                return dimensionValues;
            }

            // _extents returns max first and min second, so the indices read here are the reverse
            // of the push order below, and the result comes out as [min, max].
            var extentsList = _extents(dataSlices, rangeValueEncodingDefinition._lowerFieldDefinition, rangeValueEncodingDefinition._upperFieldDefinition);
            var max = extentsList[0];
            var min = extentsList[1];
            // min or max stays null when every slice's aggregated date for that field is null, and
            // that null is passed on, cast to DataValueType.
            _DimensionValue minValue = new _DimensionValue((DataValueType)min);
            _DimensionValue maxValue = new _DimensionValue((DataValueType)max);
            dimensionValues.push(minValue);
            dimensionValues.push(maxValue);

            return dimensionValues;
        }

        /// <summary>
        /// Scans each slice once, keeping the smallest lower-field date and the largest upper-field
        /// date by comparing valueOf(). Example: slices with lower/upper valueOf 300/900 and
        /// 100/500 give min 100 and max 900.
        /// </summary>
        private List<Date> _extents(IDataSlices dataSlices, IDataFieldDefinition lowerFieldDefinition, IDataFieldDefinition upperFieldDefinition)
        {
            Date max = null;
            Date min = null;

            foreach (var slice in dataSlices.list())
            {
                if (lowerFieldDefinition is not null && lowerFieldDefinition is IDateDataFieldDefinition)
                {
                    // Each slice's value comes from the Aggregate.List aggregate and is cast
                    // straight to Date; a null result is skipped, so it never replaces min.
                    Date lowerValue = (Date)_DataSlicesAggregate._defaultAggregate._aggregate(slice, lowerFieldDefinition._dataField, Aggregate.List);
                    if (lowerValue is not null)
                    {
                        // The strict comparison keeps the first date seen when several dates are
                        // equal.
                        if (min is null || min.valueOf() > lowerValue.valueOf())
                        {
                            min = lowerValue;
                        }
                    }
                }

                if (upperFieldDefinition is not null && upperFieldDefinition is IDateDataFieldDefinition)
                {
                    Date upperValue = (Date)_DataSlicesAggregate._defaultAggregate._aggregate(slice, upperFieldDefinition._dataField, Aggregate.List);
                    if (upperValue is not null)
                    {
                        if (max is null || max.valueOf() < upperValue.valueOf())
                        {
                            max = upperValue;
                        }
                    }
                }
            }

            // The order is [max, min], so index 0 must be read as the maximum.
            return new List<Date>() { max, min };
        }

        /// <summary>
        /// Returns null for every name, so this builder exposes no further interface.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
