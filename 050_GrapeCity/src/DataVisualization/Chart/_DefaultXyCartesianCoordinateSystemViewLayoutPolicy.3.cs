/*
 * Works out how much room each line axis of an XY Cartesian coordinate system takes and how many
 * ticks it gets. The two allocation methods measure an axis against a suggested size and return
 * its fixed thickness and its label thickness; a forced size replaces the measured value and a
 * forced maximum caps it. The tick-number methods change an axis only when its scale has no
 * numeric major unit or would need more than 1000 ticks. In that case they fit as many ticks as
 * the axis length allows, using the largest label plus a gap of 6. The layout initializer sets
 * each axis range from the plot rectangle before any tick number is set.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
	{
		/// <summary>
		/// Returns [fixed height, label height] for a horizontal axis. The label height stays 0
		/// unless the axis has another side, in which case only the line part counts toward the
		/// fixed height.
		/// </summary>
		private List<double> _allocHorizontalSize(ILineAxisView horizontalAxis, ISize areaSize, IRender render)
		{
			double _fixedHeight = 0;
			double _lablesHeight = 0;
			double availableWidth = areaSize.width;
			double nearHeight = 0;
			double farHeight = 0;
			// Without a forced height or forced maximum height, the axis may use at most 75% of
			// the area height; with either one it may use the full height.
			var fixStyle = true;
			var _forceHeight = horizontalAxis._getForceHeight(areaSize.height);
			if(_forceHeight == null)
			{
				_forceHeight = horizontalAxis._getForceMaxHeight(areaSize.height);
			}
			if (_forceHeight != null)
			{
				fixStyle = false;
			}

			var suggestHeight = horizontalAxis._getSuggestHeight(areaSize.height);
			var pos = horizontalAxis.getViewPosition();
			// Example: area height 400 with no forced sizes gives 300; with suggestHeight 120 and
			// view position Bottom, nearHeight becomes 120.
			double availableHeight = areaSize.height * (fixStyle ? 0.75 : 1);

			// Bottom fills only nearHeight and Top fills only farHeight. Any other view position
			// clamps suggestHeight itself, which then also caps the measured height below.
			if (pos == Position.Bottom)
			{
				nearHeight = Math.min(availableHeight, suggestHeight);
			}
			else if (pos == Position.Top)
			{
				farHeight = Math.min(availableHeight, suggestHeight);
			}
			else
			{
				suggestHeight = Math.min(availableHeight, suggestHeight);
			}

			Size size = null;
			// A Near axis is measured with nearHeight and a Far axis with farHeight. Either one
			// stays 0 unless the view position matched above.
			if (horizontalAxis.position == AxisPosition.Near)
			{
				size = new Size(availableWidth, nearHeight);
			}
			else if (horizontalAxis.position == AxisPosition.Far)
			{
				size = new Size(availableWidth, farHeight);
			}
			else
			{
				size = new Size(availableWidth, Math.min(availableHeight, suggestHeight));
			}

			var minSizeResult = horizontalAxis._measure(render, size);
			if (horizontalAxis._hasOtherSide())
			{
				// The measured height is capped at suggestHeight. For example, a measured 150
				// against a suggestion of 120 gives 120.
				_fixedHeight = minSizeResult._linesSize.height > suggestHeight ? suggestHeight : minSizeResult._linesSize.height;
				_lablesHeight = minSizeResult._lablesSize.height;
			}
			else
			{
				_fixedHeight = minSizeResult._size.height > suggestHeight ? suggestHeight : minSizeResult._size.height;
			}

			// A forced height replaces the measured value, even when it is larger than the
			// suggestion.
			var forceHeight = horizontalAxis._getForceHeight(areaSize.height);
			if (forceHeight != null)
			{
				_fixedHeight = forceHeight.Value;
			}
			// The maximum is applied last, so it caps a forced height too.
			var maxHeight = horizontalAxis._getForceMaxHeight(areaSize.height);
			if(maxHeight != null)
			{
				if(_fixedHeight > maxHeight)
				{
					_fixedHeight = maxHeight.Value;
				}
			}

			return new List<double>()
			{
				_fixedHeight,
				_lablesHeight
			};
		}
		/// <summary>
		/// Same result layout as the horizontal case, but the limit is the axis's suggested width
		/// rather than a share of the area. Heights from the measured sizes are compared with that
		/// width and used as the axis thickness.
		/// </summary>
		private List<double> _allocVerticalSize(ILineAxisView verticalAxis, ISize areaSize, IRender render)
		{
			double _fixedWidth = 0;
			double _lablesWidth = 0;
			double availableWidth = verticalAxis._getSuggestWidth(areaSize.width);
			IAxisViewMetricsResult minSizeResult = verticalAxis._measure(render, new Size(availableWidth, areaSize.height));
			if (verticalAxis._hasOtherSide())
			{
				_fixedWidth = minSizeResult._linesSize.height > availableWidth ? availableWidth : minSizeResult._linesSize.height;
				_lablesWidth = minSizeResult._lablesSize.height;
			}
			else
			{
				_fixedWidth = minSizeResult._size.height > availableWidth ? availableWidth : minSizeResult._size.height;
			}

			var _forceWidth = verticalAxis._getForceWidth(areaSize.width);
			if(_forceWidth != null)
			{
				_fixedWidth = _forceWidth.Value;
			}
			var _forceMaxWidth = verticalAxis._getForceMaxWidth(areaSize.width);
			if(_forceMaxWidth != null)
			{
				if (_fixedWidth > _forceMaxWidth)
				{
					_fixedWidth = _forceMaxWidth.Value;
				}
			}

			return new List<double>()
			{
				_fixedWidth,
				_lablesWidth
			};
		}

		/// <summary>
		/// Changes the tick number only for category-like scales; numeric scales with a sensible
		/// tick count return early and keep their ticks.
		/// </summary>
		private void _setVerticalAxisTickNumber(ILineAxisView verticalAxis, ISize areaSize, IRender render)
		{
			double axisHeight = areaSize.height;
			var size = new Size(verticalAxis._getSuggestWidth(areaSize.width), axisHeight);

			var lableSize = verticalAxis._measureMaxLabelSize(render, size);

			var scale = verticalAxis._scaleModel._scale;
			double majorUnit = scale._getMajorUnit();
			// A NaN major unit marks a category scale. A numeric scale is treated the same way
			// when niceMin 0, niceMax 5000 and unit 1 would give 5001 ticks, which is over 1000.
			bool isCategory = double.IsNaN(majorUnit);
			if (!isCategory)
			{
				if (Math.ceil((scale.niceMax() - scale.niceMin()) / majorUnit) + 1 > 1000)//Tick count is too many
				{
					isCategory = true;
				}
			}
			if (!isCategory)
			{
				return;
			}

			if (axisHeight > 0)
			{
				// Example: axis height 300 and label height 14 give 300 / 20 = 15 ticks. Results
				// below 1 are raised to 1.
				var _tickCount = axisHeight / (lableSize.height + 6);//approximate GapSize
				var model = verticalAxis._scaleModel;
				model._setTickNumber(_tickCount < 1 ? 1 : _tickCount);
			}
			else
			{
				// An axis with zero or negative length still gets a single tick.
				verticalAxis._scaleModel._setTickNumber(1);
			}
		}

		private void _setHorizontalAxisTickNumber(ILineAxisView horizontalAxis, ISize areaSize, IRender render)
		{
			double axisWidth = areaSize.width;
			double nearHeight = 0;
			double farHeight = 0;
			var fixStyle = true;
			// Works out the measuring size the same way as the horizontal allocation, so the tick
			// count is based on labels measured at the same height.
			var _forceHeight = horizontalAxis._getForceHeight(areaSize.height);
			if (_forceHeight != null)
			{
				fixStyle = false;
			}
			else
			{
				var _forceMaxHeight = horizontalAxis._getForceMaxHeight(areaSize.height);
				if (_forceMaxHeight != null)
				{
					fixStyle = false;
				}
			}

			double suggestedHeight = horizontalAxis._getSuggestHeight(areaSize.height);
			var pos = horizontalAxis.getViewPosition();
			double availableHeight = areaSize.height * (fixStyle ? 0.75 : 1);
			if (pos == Position.Bottom)
			{
				nearHeight = Math.min(availableHeight, suggestedHeight);
			}
			else if (pos == Position.Top)
			{
				farHeight = Math.min(availableHeight, suggestedHeight);
			}
			else
			{
				suggestedHeight = Math.min(availableHeight, suggestedHeight);
			}

			ISize size = null;
			if (horizontalAxis.position == AxisPosition.Near)
			{
				size = new Size(axisWidth, nearHeight);
			}
			else if (horizontalAxis.position == AxisPosition.Far)
			{
				size = new Size(axisWidth, farHeight);
			}
			else
			{
				size = new Size(axisWidth, Math.min(availableHeight, suggestedHeight));
			}

			var lableSize = horizontalAxis._measureMaxLabelSize(render, size);
			var scale = horizontalAxis._scaleModel._scale;

			double majorUnit = scale._getMajorUnit();

			bool isCategory = double.IsNaN(majorUnit);
			if (!isCategory)
			{
				if(Math.ceil((scale.niceMax() - scale.niceMin()) / majorUnit) + 1 > 1000)//Tick count is too many
				{
					isCategory = true;
				}
			}
			if (!isCategory)
			{
				return;
			}

			if (axisWidth > 0)
			{
				// Labels are spaced along the width here, so label width plus the gap sets the
				// count.
				var _tickCount = axisWidth / (lableSize.width + 6);//approximate GapSize
				var _scaleModel = horizontalAxis._scaleModel;
				_scaleModel._setTickNumber(_tickCount < 1 ? 1 : _tickCount);
			}
			else
			{
				horizontalAxis._scaleModel._setTickNumber(1);
			}
		}
		/// <summary>
		/// Lets every Cartesian plot view set up its axis scales; any other kind of plot view is
		/// skipped.
		/// </summary>
		private void _setHorizontalAxisScale(IPlotListView plots, IRender render)
		{
			var plotViews = plots._getPlotViews();

			for (int i = 0; i < plotViews.Length; i++)
			{
				var plotView = plotViews[i];

				if (!(plotView is ICartesianPlotView))
				{
					continue;
				}

				((ICartesianPlotView)plotView)._initAxisScale(render);
			}
		}

		private void _initCartesianCoordinateAxisLayout(IXyCartesianCoordinateSystemView coordinateSystemView, IRectangle areaRect, IRectangle rectRect, IRender render, bool fix)
		{
			// Vertical axes are sized to the area width and the plot rectangle height. Horizontal
			// axes below use the opposite pairing.
			var contentSize = new Size(areaRect.width, rectRect.height);

			foreach (var axis in coordinateSystemView._getVerticalAxisViews())
			{
				// The range is set before the tick number, which then reads the scale's nice
				// bounds and major unit.
				_setVerticalAxisRange((ILineAxisView)axis, rectRect, fix);
				if (fix)
				{
					this._setVerticalAxisTickNumber((ILineAxisView)axis, contentSize, render);
				}
			}

			var verticalSize = new Size(rectRect.width, areaRect.height);

			foreach (var axis in coordinateSystemView._getHorizontalAxisViews())
			{
				_setHorizontalAxisRange((ILineAxisView)axis, rectRect, fix);
				if (fix)
				{
					this._setHorizontalAxisTickNumber((ILineAxisView)axis, verticalSize, render);
				}
			}
		}
	}
}
