/*
 * Thin wrapper that always delegates to a new _StockValueDimensionBuilder and passes every
 * argument through unchanged, so its result is null exactly when that builder's result is null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _StockDimensionBuilder
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices)
        {
            IDimensionBuilder builder = new _StockValueDimensionBuilder();
            return builder.build(valueDefinition, detailDefinitions, axisOption, dataSlices);
        }
    }
}
