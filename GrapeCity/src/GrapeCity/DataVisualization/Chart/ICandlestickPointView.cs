/*
 * Candlestick point view holding start and end points for a top line and a bottom line, each with
 * its own getter and setter.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICandlestickPointView : IStockPointView, IRectangleViewUpdater
	{
		IPoint _getTopLineStart();
		void _setTopLineStart(IPoint value);
		IPoint _getTopLineEnd();
		void _setTopLineEnd(IPoint value);
		IPoint _getBottomLineStart();
		void _setBottomLineStart(IPoint value);
		IPoint _getBottomLineEnd();
		void _setBottomLineEnd(IPoint value);
	}

}
