/*
 * Legend symbol for stock series. It takes its style from the related series view when one is
 * found and draws the symbol as a horizontal line through the middle of its rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _StockLegendSymbolView : _LegendSymbolView
	{
		public _StockLegendSymbolView() : base(_DefaultLegendSymbolColorBuilder._defaultLegendSymbolColorBuilder(), _StockLegendSymbolStyleBuilder._stockLegendSymbolStyleBuilder())
		{
		}
		protected override void _applyOther()
		{
			var seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
			if (seriesStyle != null)
			{
				// Merged only when a related series style exists; otherwise the symbol keeps its
				// own data point options.
				_DataPointStyleOptionExtension._mergeDataPointStyleOption(_getDataPointStyleOption(), seriesStyle);
			}
		}
		public override void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			var style = _styleBuilder._buildLegendSymbolStyle(this, context, false);
			render.strokeWidth = 1;
			_StyleUtility._applyStyle(render, style);
			// For top 10 and height 20, the line runs at y = 20 from the left edge to the right
			// edge.
			render.drawLine(rectangle.left, rectangle.top + rectangle.height / 2, rectangle.right, rectangle.top + rectangle.height / 2);
			// Pairs with beginTransform at the start of render.
			render.restoreTransform();
		}
	}
}
