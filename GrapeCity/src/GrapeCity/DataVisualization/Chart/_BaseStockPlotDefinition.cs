using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseStockPlotDefinition : _BaseCartesianPlotDefinition
    {
        /// <summary>
        /// Stock plots share the stock data builder, the stock encodings and the stock legend
        /// symbol; each kind brings its own view builder.
        /// </summary>
        public _BaseStockPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder)
            : base(layoutDefinition, schema, option, plotViewBuilder, new _StockPlotDataBuilder(), new _StockEncodingsDefinitionBuilder(), new _StockLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }

        /// <summary>
        /// Every stock plot reports x-y Cartesian coordinates, and subclasses inherit this value
        /// unless they override it.
        /// </summary>
        public override string _getCoordinateSystemType()
        {
            return "CartesianXy";
        }
    }
}
