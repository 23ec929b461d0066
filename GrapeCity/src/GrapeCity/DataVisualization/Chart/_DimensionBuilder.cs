/*
 * Picks a dimension for a value encoding by trying builders in a fixed order: ordinal, then
 * linear, then empty. The first non-null result wins. The empty builder always returns a new
 * dimension, so build never returns null.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DimensionBuilder
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices)
        {
            // Ordinal goes first, so input that both ordinal and linear could handle becomes
            // ordinal.
            IDimension dimension = ((IDimensionBuilder)new _OrdinalDimensionBuilder()).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
            if (dimension != null)
                return dimension;
            IDimension _dimension = ((IDimensionBuilder)new _LinearDimensionBuilder()).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
            if (_dimension != null)
                return _dimension;
            return ((IDimensionBuilder)new _EmptyDimensionBuilder()).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
        }
    }
}
