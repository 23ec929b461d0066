/*
 * Specializes the cartesian category plot data model for stock (high-low-open-close) series. X and
 * Y dimensions are first requested from a stock dimension builder, using the first axis option of
 * the matching axis type and the plot's detail definitions. When that builder returns null, the
 * base class dimensions are used instead. Points are created only for groups whose Y encoding is
 * an HLOC stock definition, each as a stock point carrying a string formatting built from the
 * default built-in builders.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StockCartesianCategoryPlotDataModel : _CartesianCategoryPlotDataModel {
        public _StockCartesianCategoryPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition) : base(dataSlices, definition, categoryEncodingDefinition) {
        }

        protected override IDimension _createXDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) {
            // Only the first X axis option is used; when there is none, null is passed to the
            // builder.
            List<IAxisOption> axisOptionsList = this._definition()._axisOptions.filter(a => a.type == AxisType.X);
            List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            IDimension dimension = new _StockDimensionBuilder().build(valueDefinition, detailDefinitions, axisOptionsList.Count > 0 ? axisOptionsList.get(0) : null, dataSlices);
            // When the stock builder yields null, the ordinary cartesian X dimension from the base
            // class is built instead.
            return dimension != null ? dimension : base._createXDimension(valueDefinition, dataSlices);
        }

        protected override IDimension _createYDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) {
            // Same lookup as for X but limited to Y axis options, with the same fallback to the
            // base class below.
            List<IAxisOption> axisOptionsList = this._definition()._axisOptions.filter(a => a.type == AxisType.Y);
            List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            IDimension dimension = new _StockDimensionBuilder().build(valueDefinition, detailDefinitions, axisOptionsList.Count > 0 ? axisOptionsList.get(0) : null, dataSlices);
            return dimension != null ? dimension : base._createYDimension(valueDefinition, dataSlices);
        }

        protected override ICartesianPointDataModel _createPoint(ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue) {
            // Points rejected by the base check, groups without a Y definition, and Y definitions
            // that are not HLOC stock definitions all yield null, so the caller gets no point
            // rather than an error.
            if (!this._canCreatePoint(xValue, yValues)) {
                return null;
            }

            IValueEncodingDefinition valueDefinition = group._yValueDefinition();
            if (valueDefinition == null) {
                return null;
            }

            IHlocStockValueEncodingDefinition hlocDefinition = valueDefinition as IHlocStockValueEncodingDefinition;
            if (hlocDefinition == null) {
                return null;
            }

            // The formatting is built with no explicit format and the plot's plugin collection,
            // and is handed to the point for the HLOC value info it returns from queryInterface.
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition()._pluginCollection);
            return new _StockValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue, stringFormatting);
        }
    }
}
