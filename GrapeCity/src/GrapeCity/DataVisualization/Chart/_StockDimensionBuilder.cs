/*
 * Delegates to _StockValueDimensionBuilder and returns its dimension, or null when it finds no
 * stock value definition; the stock plot model treats null as the cue to fall back to the base
 * dimension.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _StockDimensionBuilder {

        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices) {

            IDimension dim = new _StockValueDimensionBuilder().build(valueDefinition, detailDefinitions, axisOption, dataSlices);
            if (dim != null) {
                return dim;
            }

            return null;
        }
    }
}
