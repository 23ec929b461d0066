/*
 * Chooses the stock-specific plot data model for category and xy layouts and passes the slices and
 * definitions through.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _StockPlotDataBuilder: _CartesianPlotDataBuilder, IPlotDataBuilder
	{
		protected override IPlotDataModel _createCategoryData(ICartesianPlotDefinition plotDefinition, ICartesianCategoryEncodingDefinition categoryEncodingDefinition, IDataSlices dataSlices)
		{
			return new _StockCartesianCategoryPlotDataModel(dataSlices, plotDefinition, categoryEncodingDefinition);
		}

		/// <summary>
		/// Stock plots get no single-value data model, so this returns null.
		/// </summary>
		protected override IPlotDataModel _createSingleValueData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			return null;
		}

		protected override IPlotDataModel _createXyData(ICartesianPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			return new _StockCartesianXyPlotDataModel(dataSlices, plotDefinition);
		}
	}
}
