/*
 * Builds the data model for a stock plot on cartesian x/y axes. Each axis dimension is first
 * requested from _StockDimensionBuilder, using the first axis option of the matching type. When
 * that builder returns null, the base cartesian dimension is used instead. A point is created only
 * when the group's y value definition is an HLOC stock definition, and each such point gets a
 * string formatter built from the default built-in format builders and the plot's plugin
 * collection.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StockCartesianXyPlotDataModel : _CartesianXyPlotDataModel
    {
        public _StockCartesianXyPlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition)
            : base(dataSlices, definition)
        {
        }

        protected override IDimension _createXDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
        {
            var builder = new _StockDimensionBuilder();
            var axisOption = ArrayExtension.filter<IAxisOption>(this._definition()._axisOptions, a => a.type == AxisType.X);
            var detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            var dimension = builder.build(valueDefinition, detailDefinitions, axisOption.Count > 0 ? ArrayExtension.get<IAxisOption>(axisOption, 0) : null, dataSlices);
            // A null result means the value definition is null or neither HLOC nor transaction
            // stock (see _StockValueDimensionBuilder), so the ordinary cartesian X dimension is
            // built instead.
            if (dimension != null)
            {
                return dimension;
            }

            return base._createXDimension(valueDefinition, dataSlices);
        }

        protected override IDimension _createYDimension(IValueEncodingDefinition valueDefinition, IDataSlices dataSlices)
        {
            var builder = new _StockDimensionBuilder();
            // This mirrors the X path, filtering for Y axis options and falling back to the base Y
            // dimension.
            var axisOption = ArrayExtension.filter<IAxisOption>(this._definition()._axisOptions, a => a.type == AxisType.Y);
            var detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions();
            var dimension = builder.build(valueDefinition, detailDefinitions, axisOption.Count > 0 ? ArrayExtension.get<IAxisOption>(axisOption, 0) : null, dataSlices);
            if (dimension != null)
            {
                return dimension;
            }

            return base._createYDimension(valueDefinition, dataSlices);
        }

        protected override ICartesianPointDataModel _createPoint(
            ICartesianGroupDataModel group,
            IDataSlices dataSlices,
            IDimensionValue xValue,
            List<IDimensionValue> yValues,
            IDetailValue detailValue)
        {
            // The base check on the x and y values runs first, so invalid values are rejected
            // before any stock-specific test; each failed check returns null and no point model is
            // made.
            if (!this._canCreatePoint(xValue, yValues))
            {
                return null;
            }

            var yDefinition = group._yValueDefinition();
            if (yDefinition == null)
            {
                return null;
            }

            // Transaction stock definitions still produce dimensions, but no point model is made
            // for them here; only HLOC definitions yield a _StockValuePointDataModel.
            if (!(yDefinition is IHlocStockValueEncodingDefinition))
            {
                return null;
            }

            var formatBuilders = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders();
            var sFormat = formatBuilders._stringFormating(null, this._definition()._pluginCollection);
            return new _StockValuePointDataModel(this, group, dataSlices, xValue, yValues, detailValue, sFormat);
        }
    }
}
