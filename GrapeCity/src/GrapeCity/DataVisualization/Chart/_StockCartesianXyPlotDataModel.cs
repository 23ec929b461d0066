/*
 * Builds the plot data model for stock charts on top of the cartesian XY model. For the X and Y
 * dimensions it first asks the stock dimension builder, which derives a linear dimension from the
 * stock value fields. It falls back to the base class only when that builder returns null. Points
 * are created only for groups whose Y value definition is a high-low-open-close one, and each such
 * point gets label formatting from the built-in string format builders and the plot's plugin
 * collection. Every other group yields null in place of a point.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _StockCartesianXyPlotDataModel : _CartesianXyPlotDataModel {

        public _StockCartesianXyPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition) : base(dataSlices, definition) {
        }

        protected override IDimension _createXDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) {

            // With no X axis option, null is passed to the builder; with several, only the first
            // one is used.
            List<IAxisOption> axisOptions = ArrayExtension.filter(this._definition()._axisOptions, x => x.type == AxisType.X);

            List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            //for dimension we need any axis option, only for type
            IDimension dimension = new _StockDimensionBuilder().build(valueDefinition, detailDefinitions, axisOptions.Count > 0 ? ArrayExtension.get(axisOptions, 0) : null, dataSlices);
            // A null dimension means the value definition is neither HLOC nor transaction, so the
            // generic cartesian X dimension is built instead.
            if (dimension != null) {
                return dimension;
            }

            return base._createXDimension(valueDefinition, dataSlices);
        }

        protected override IDimension _createYDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices) {

            // Same flow as the X case, but using the Y axis options.
            List<IAxisOption> axisOptions = ArrayExtension.filter(this._definition()._axisOptions, x => x.type == AxisType.Y);

            List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            //for dimension we need any axis option, only for type
            IDimension dimension = new _StockDimensionBuilder().build(valueDefinition, detailDefinitions, axisOptions.Count > 0 ? ArrayExtension.get(axisOptions, 0) : null, dataSlices);
            if (dimension != null) {
                return dimension;
            }

            return base._createYDimension(valueDefinition, dataSlices);
        }

        protected override ICartesianPointDataModel _createPoint(ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue) {

            // Data rejected by the base check produces no point.
            if (!this._canCreatePoint(xValue, yValues)) {
                return null;
            }

            IValueEncodingDefinition valueDefinition = group._yValueDefinition();

            if (valueDefinition == null) {
                return null;
            }

            // Transaction or other definitions also reach this point but produce no point, so only
            // HLOC groups are rendered as stock points.
            if (valueDefinition is IHlocStockValueEncodingDefinition) {

                // Formatting is requested once per point, with a null first argument and the
                // plot's plugin collection.
                IStringFormatting labelFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition()._pluginCollection);

                return new _StockValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue, labelFormating);
            }

            return null;
        }
    }

}
