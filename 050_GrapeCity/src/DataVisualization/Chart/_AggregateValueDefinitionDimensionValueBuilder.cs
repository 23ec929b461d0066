/*
 * Turns an aggregate value encoding definition into at most one dimension value. The data slices
 * are filtered on the definition's data field, and if any remain they are aggregated with the
 * definition's aggregate through the shared default aggregator. _buildDimensionBuilder picks this
 * builder only for aggregate definitions, and _buildDimensionValues repeats that type check.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueDefinition)
        {
            // A null definition also fails the 'is' test, so it yields null too.
            if (valueDefinition is IAggregateValueEncodingDefinition) { return this; }
            return null;
        }

        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IAggregateValueEncodingDefinition)
            {
                var aggregateValueEncodingDefinition = valueEncodingDefinition as IAggregateValueEncodingDefinition;
                var dimensionValues = new List<IDimensionValue>();

                // The filter gets the definition's exclude-nulls filter and a one-item key list
                // holding the name of the definition's data field.
                var filter = new _DataSlicesKeysFilter(aggregateValueEncodingDefinition._getExcludeNullsFilter(), new List<string>() { aggregateValueEncodingDefinition._getDataFieldDefinition()._dataField._name });

                dataSlices = filter._filter(dataSlices);
                // If no slices remain, an empty list is returned, which differs from the null
                // returned for non-aggregate definitions.
                if (dataSlices._length > 0)
                {
                    var dimensionValue = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, aggregateValueEncodingDefinition._getDataFieldDefinition()._dataField, aggregateValueEncodingDefinition._getAggregate()));
                    dimensionValues.push(dimensionValue);
                }
                return dimensionValues;
            }
            // Reached only for definitions that are not aggregate definitions.
            return null;
        }

        /// <summary>
        /// No extra interfaces are exposed, so every name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
