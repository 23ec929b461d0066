/*
 * Draws connector segments between neighbouring waterfall bars. The overlay view adds one item
 * view per overlay group to its item list. Each item's _drawLine takes a point view and the next
 * one. It builds a segment from their bar rectangles and the reversal flags of both axes, then
 * draws it with the render. The segment is horizontal when axes are not swapped and vertical when
 * they are.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExcelWaterfallConnectingLineOverlayItemView : _WaterfallConnectLineOverlayItemView
	{
		public _ExcelWaterfallConnectingLineOverlayItemView(IWaterfallConnectLineOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			: base(overlayView, overlayGroupView)
		{
		}

		/// <summary>
		/// Picks the top or bottom edge of the bar. The top is used when _xor of the reversal flag
		/// and _isNegative holds, otherwise the bottom.
		/// </summary>
		double _getNegativeBarValue(IBarXyCartesianPointView pointView, bool reversed)
		{
			return this._xor(reversed, this._isNegative(pointView)) ? pointView._rectangle().top : pointView._rectangle().bottom;
		}

		/// <summary>
		/// Same choice as _getNegativeBarValue for swapped axes, picking the right edge or the left
		/// edge instead.
		/// </summary>
		double _getNegativeValueVertical(IBarXyCartesianPointView pointView, bool reversed)
		{
			return this._xor(reversed, this._isNegative(pointView)) ? pointView._rectangle().right : pointView._rectangle().left;
		}

		protected override void _drawLine(IRender render, IPointView view, IPointView nextView)
		{
			var barPoint = view as IBarXyCartesianPointView;
			var barNextPoint = nextView as IBarXyCartesianPointView;
			var waterfallPoint = nextView as IWaterfallPointModel;

			var left = double.NaN;
			var top = double.NaN;
			var right = double.NaN;
			var bottom = double.NaN;

			var groupView = this._overlayGroupView._getCartesianGroupView();
			var xReversed = groupView._horizontalAxisView()._scaleModel._getReversed();
			var yReversed = groupView._verticalAxisView()._scaleModel._getReversed();

			// Nothing is drawn unless both views are bar point views and the next view is also a
			// waterfall point model.
			if(barPoint == null || barNextPoint == null || waterfallPoint == null)
			{
				return;
			}

			if(!this._swapAxes())
			{
				top = this._getNegativeBarValue(barPoint, yReversed);

				// Before a "Total" bar the line ends at that bar's own edge. Otherwise bottom
				// equals top, so the connector stays level.
				if(waterfallPoint.waterfallType == "Total")
				{
					bottom = this._getNegativeBarValue(barNextPoint, yReversed);
				}
				else
				{
					bottom = top;
				}

				// The line runs from the current bar's side facing the next bar to the next bar's
				// facing side. A reversed x axis swaps which sides those are.
				left = xReversed ? barPoint._rectangle().left : barPoint._rectangle().right;
				right = xReversed ? barNextPoint._rectangle().right : barNextPoint._rectangle().left;
			}
			else
			{
				left = this._getNegativeValueVertical(barPoint, xReversed);

				if (waterfallPoint.waterfallType == "Total")
				{
					right = this._getNegativeValueVertical(barNextPoint, xReversed);
				}
				else
				{
					right = left;
				}

				top = yReversed ? barPoint._rectangle().top : barPoint._rectangle().bottom;
				bottom = yReversed ? barNextPoint._rectangle().bottom : barNextPoint._rectangle().top;
			}

			// draw line
			if(new List<double> { left, top, right, bottom }.some(value => TypeScript.Functions.isNaN(value)))
			{
				return;
			}

			render.drawLine(left, top, right, bottom, null, null);
		}
	}

	public class _ExcelWaterfallConnectingLineOverlayView : _WaterfallConnectLineOverlayView
	{
		public _ExcelWaterfallConnectingLineOverlayView(IBarCartesianPlotView plotView, IWaterfallConnectLineDefinition definition)
			: base(plotView, definition)
		{
		}

		protected override void _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
		{
			var itemView = new _ExcelWaterfallConnectingLineOverlayItemView(this, overlayGroupView);

			this._itemViews().push(itemView);
		}
	}
}
