/*
 * Chooses the stock-specific plot data model for each cartesian layout. Category layouts and XY
 * layouts each get their own stock model, built from the same data slices.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockPlotDataBuilder : _CartesianPlotDataBuilder, IPlotDataBuilder
    {
        protected override IPlotDataModel _createCategoryData(ICartesianPlotDefinition plotDefinition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDataSlices dataSlices)
        {
            return new _StockCartesianCategoryPlotDataModel(dataSlices, plotDefinition, categoryEncodingDefinition);
        }

        protected override IPlotDataModel _createSingleValueData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            // The single-value layout has no stock model, so the caller receives null.
            return null;
        }

        protected override IPlotDataModel _createXyData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _StockCartesianXyPlotDataModel(dataSlices, plotDefinition);
        }
    }
}
