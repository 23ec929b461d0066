/*
 * Finds the plot's vertical center, hit-tests the plot and sets up axis range padding for a
 * Cartesian plot view. _initAxisScale first resets the range padding of both axes to zero. It then
 * merges in padding from each overlay that exposes IAxialPaddingConsumer and finally calls
 * _analysisFitRangePadding. _initAxis passes the call on to each group view. Hit testing checks
 * the z level and an outline test before asking child visual views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView where TOwnerView: IPlotListLayoutView where TGroupView: ICartesianGroupView where TSeriesView: ICartesianSeriesView where TPointView: ICartesianPointView
	{
		public double _cy()
		{
			// Only polygonal and radial modes use the center point, and only when it exists;
			// otherwise the rectangle midpoint is used, e.g. top 10 and height 200 give 110.
			var axisMode = this._getAxisMode();
			if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
			{
				if (_getCenter() != null)
					return _getCenter().y;
			}
			return _rectangle().top + _rectangle().height / 2d;
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (_zLevel != currentZLevel)
				return null;

			bool isIn = true;
			// When this check applies, the point must fall inside the outline: a rectangle in
			// Cartesian mode, a path in any other mode.
			if (_getClippingMode() == ClippingMode.Clip || this.d())
			{
				if (_getAxisMode() == AxisMode.Cartesian)
				{
					var outlineRectangle = this._getCartesianOutlineRectangle();
					// A missing outline rectangle counts as a miss.
					isIn = outlineRectangle != null && outlineRectangle.contains(point);
				}
				else
				{
					var radialOutlinePath = this._getRadialOutlinePath();
					isIn = new _PathUtil().contain(radialOutlinePath, point.x, point.y);
				}
			}

			if (!isIn)
				return null;

			// Walks from last to first, so later entries in _visualViews win over earlier ones;
			// the first non-null result is returned.
			for (int index = _visualViews.Count - 1; index >= 0; index--)
			{
				var result = ArrayExtension.@get<IView>(_visualViews, index)._hitTest(point, currentZLevel, prediction);
				if (result != null)
					return result;
			}
			return null;
		}

		private void _applyOverlayRangePadding(IRender render)
		{
			var xRange = this._xAxisView()._scaleModel._getRangePadding();
			var yRange = this._yAxisView()._scaleModel._getRangePadding();
			var overlays = this._getOverlayViews();
			foreach (var overlay in overlays)
			{
				var padding = overlay.queryInterface("IAxialPaddingConsumer") as IAxialPaddingConsumer;
				if (padding == null)
					continue;

				// Padding is prepared with the render before either range is read.
				padding._preparePadding(render);
				var xRangePadding = padding._xRangePadding();
				if (xRangePadding != null)
				{
					// Slot 0 is merged through Math.a and slot 1 through Math.b, for each overlay
					// in turn.
					ArrayExtension.@set<double>(xRange, 0, Math.a(ArrayExtension.@get<double>(xRange, 0), ArrayExtension.@get<double>(xRangePadding, 0)));
					ArrayExtension.@set<double>(xRange, 1, Math.b(ArrayExtension.@get<double>(xRange, 1), ArrayExtension.@get<double>(xRangePadding, 1)));
				}

				var yRangePadding = padding._yRangePadding();
				if (yRangePadding != null)
				{
					ArrayExtension.@set<double>(yRange, 0, Math.a(ArrayExtension.@get<double>(yRange, 0), ArrayExtension.@get<double>(yRangePadding, 0)));
					ArrayExtension.@set<double>(yRange, 1, Math.b(ArrayExtension.@get<double>(yRange, 1), ArrayExtension.@get<double>(yRangePadding, 1)));
				}
			}

			this._xAxisView()._scaleModel._setRangePadding(xRange);
			this._yAxisView()._scaleModel._setRangePadding(yRange);
		}

		public virtual void _initAxis()
		{
			foreach (var groupView in this._groupViews)
			{
				groupView._initAxis();
			}
		}

		public void _initAxisScale(IRender render)
		{
			var xAxis = _xAxisView();
			var yAxis = _yAxisView();
			// Zeroing first matters because _applyOverlayRangePadding reads the current padding
			// and merges into it, so values from an earlier pass would otherwise carry over.
			xAxis._scaleModel._setRangePadding(new List<double> {0, 0});
			yAxis._scaleModel._setRangePadding(new List<double> {0, 0});
			this._applyOverlayRangePadding(render);
			_analysisFitRangePadding();
		}
	}
}
