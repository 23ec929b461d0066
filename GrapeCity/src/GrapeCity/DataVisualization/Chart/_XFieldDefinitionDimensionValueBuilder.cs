/*
 * Produces the dimension for an x-field encoding as one entry holding the list aggregate of the x
 * field across the remaining slices. _buildDimensionBuilder accepts any IXFieldEncodingDefinition.
 * _buildDimensionValues resolves the x data field, can drop slices using the built-in filters from
 * the plot's plugin collection, and then aggregates.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _XFieldDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IXFieldEncodingDefinition)
            {
                return this;
            }

            return null;
        }

        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            IXFieldEncodingDefinition xFieldEncodingDefinition = valueEncodingDefinition as IXFieldEncodingDefinition;
            if (xFieldEncodingDefinition is null) return null;

            List<IDimensionValue> dimensionValues = new List<IDimensionValue>();

            var xDataFieldDefinition = xFieldEncodingDefinition._getXDataFieldDefinition();
            // Without an x field there is nothing to aggregate, so an empty list is returned
            // rather than null.
            if (xDataFieldDefinition == null)
            {
                return dimensionValues;
            }

            // Only when _excludeNulls is set are the built-in filters built from the plot's
            // plugins and applied to the x field name; otherwise every slice is kept.
            if (xFieldEncodingDefinition._excludeNulls)
            {
                var buildInFilers = _BuildInValueFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, xFieldEncodingDefinition._plotDefinition._pluginCollection);
                var keysFilter = new _DataSlicesKeysFilter(buildInFilers, new List<string>() { xDataFieldDefinition._dataField._name });
                dataSlices = keysFilter._filter(dataSlices);
            }

            if (dataSlices._length <= 0d)
            {
                return dimensionValues;
            }

            {
                // One dimension value wraps the whole aggregated list, so on this path the result
                // holds exactly one entry.
                _DimensionValue dimensionValue = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, xDataFieldDefinition._dataField, Aggregate.List));
                dimensionValues.push(dimensionValue);
            }

            return dimensionValues;
        }

        /// <summary>
        /// Returns null for any name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
