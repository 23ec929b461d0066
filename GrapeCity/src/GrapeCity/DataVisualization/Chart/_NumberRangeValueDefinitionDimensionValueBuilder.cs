/*
 * Builds a two-value dimension for a range encoding whose lower and upper fields are both numeric:
 * the minimum of the lower field and the maximum of the upper field over the remaining slices.
 * _buildDimensionBuilder decides whether this builder applies. _buildDimensionValues rechecks the
 * encoding, narrows the slices with the exclude-nulls keys filter, and then asks the default
 * aggregate for Min and Max across all slices at once. The builder keeps no state.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _NumberRangeValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueEncodingDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition is null) return null;
            if (rangeValueEncodingDefinition._lowerFieldDefinition is null || rangeValueEncodingDefinition._upperFieldDefinition is null) return null;
            // A null field also fails the is-not pattern, so the null check above only returns
            // earlier.
            if (rangeValueEncodingDefinition._lowerFieldDefinition is not INumberDataFieldDefinition || rangeValueEncodingDefinition._upperFieldDefinition is not INumberDataFieldDefinition) return null;
            return this;
        }

        /// <summary>
        /// 根据数据及配置获取维度值列表
        /// </summary>
        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueEncodingDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition is null) return null;

            // The is-not pattern alone also rejects null fields, because null is not an instance
            // of any interface.
            if (rangeValueEncodingDefinition._lowerFieldDefinition is not INumberDataFieldDefinition || rangeValueEncodingDefinition._upperFieldDefinition is not INumberDataFieldDefinition) return null;

            IDataFieldDefinition lowerFieldDefinition = rangeValueEncodingDefinition._lowerFieldDefinition;
            IDataFieldDefinition upperFieldDefinition = rangeValueEncodingDefinition._upperFieldDefinition;

            List<IDimensionValue> dimensionValues = new List<IDimensionValue>();
            List<string> excludeNulls = new List<string>();
            if (rangeValueEncodingDefinition._lowerFieldDefinition != null)
            {
                excludeNulls.push(rangeValueEncodingDefinition._lowerFieldDefinition._dataField._name);
            }
            if (rangeValueEncodingDefinition._upperFieldDefinition != null)
            {
                excludeNulls.push(rangeValueEncodingDefinition._upperFieldDefinition._dataField._name);
            }

            // The slices are narrowed by the encoding's exclude-nulls filter, applied to both
            // field names, before the emptiness check.
            var excludeNullsFilter = rangeValueEncodingDefinition._getExcludeNullsFilter();
            _DataSlicesKeysFilter keysFilter = new _DataSlicesKeysFilter(excludeNullsFilter, excludeNulls);
            dataSlices = keysFilter._filter(dataSlices);

            // An empty list, rather than null, means the encoding qualified but no slices remain.
            if (dataSlices._length <= 0d)
            {
                return dimensionValues;
            }

            // Min and Max are each aggregated over the whole slice set in a single call. For lower
            // values 4 and 2 and upper values 7 and 10, the result is [2, 10].
            _DimensionValue min = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, lowerFieldDefinition._dataField, Aggregate.Min));
            _DimensionValue max = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, upperFieldDefinition._dataField, Aggregate.Max));
            dimensionValues.push(min);
            dimensionValues.push(max);

            return dimensionValues;
        }

        /// <summary>
        /// Returns null for any name, so no further interface is exposed.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
