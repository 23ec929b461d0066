/*
 * Places the data labels of symbol points in a parallel plot, and overrides only bottom placement
 * so that it follows the orientation of the point's axis.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _XySymbolParallelPointDataLabelView : _XySymbolPointDataLabelView<ISymbolParallelPointView>
	{
		public _XySymbolParallelPointDataLabelView(ISymbolParallelPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option)
		{
		}

		protected override Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
		{
			if (textPosition == TextPosition.Center)
			{
				return Position.None;
			}
			if (textPlacement != Placement.Bottom)
			{
				return base._calculatePosition(textPosition, textPlacement);
			}
			IParallelPlotView parallelPlotView = _pointView._getParallelSeriesView()._getParallelPlotView();
			bool swapAxes = parallelPlotView._getDefinition()._plotConfigOption.swapAxes;
			// The axis is looked up by the point's category value, so each axis's own reversed
			// option decides.
			bool reversed = ((IXyParallelPlotView)parallelPlotView)._getAxisView(_pointView._getCategoryValue())._getDefinition()._option.reversed;
			// With unswapped axes, bottom stays Bottom, or becomes Top on a reversed axis. With
			// swapped axes it becomes Left, or Right on a reversed axis.
			if (!swapAxes)
			{
				if (!reversed)
				{
					return Position.Bottom;
				}
				return Position.Top;
			}
			if (!reversed)
			{
				return Position.Left;
			}
			return Position.Right;
		}
	}
}
