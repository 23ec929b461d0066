/*
 * Computes the plot and label areas for an XY Cartesian coordinate system around a given plot
 * rectangle. The axis-alignment routine re-runs plot post-layout, lays out every vertical axis and
 * then every horizontal axis, optionally collects plot layout shapes, and unions those extents
 * with the plot rectangle. Each area is then trimmed so the space it keeps outside the plot
 * rectangle on each side stays within what that side's axes suggest, capped by a share of the
 * container.
 */
#pragma warning disable CS1591, IDE0001
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript.ShapeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;
using GrapeCity.DataVisualization.Infrastructure.Rendering.RenderProviders;
using System;
using GrapeCity.Common;
using GrapeCity.DataVisualization.Concept;

namespace GrapeCity.DataVisualization.Chart
{
	public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
	{
		/// <summary>
		/// Lays out the plot list in the given rectangle, then collects the layout shapes of each
		/// Cartesian plot view; other plot view kinds add nothing.
		/// </summary>
		private List<_RectangleShape> _getPlotHints(IRender render, IRectangle rectangle, IRenderContext context, IPlotListView plotListView)
		{
			var plotHints = new List<_RectangleShape>();

			// Layout must run first so that the plot views and their layout shapes reflect this
			// rectangle.
			plotListView._layout(render, rectangle, context);
			var plotViews = plotListView._getPlotViews();
			for (var i = 0; i < plotViews.Length; i++)
			{
				var plotView = plotViews[i];
				if (plotView is ICartesianPlotView cpv)
				{
					plotHints.push(cpv._getLayoutShapes().toArray());
				}
			}

			return plotHints;
		}

		private List<IRectangle> _alignAxes(IRender render, IRectangle cell, IRenderContext context, IXyCartesianCoordinateSystemView scaleSystemView, IRectangle rect, bool dock)
		{
			// Puts a very large inner plot area around rect into the context before the axes are
			// laid out.
			context._innerPlotAreaRect = _RectangleUtility._inflateRectangle(rect, 10000, 10000);

			foreach (var horizontalAxisView in scaleSystemView._getHorizontalAxisViews())
			{
				// Clears label angle and overflow values left by an earlier pass before the full
				// overload runs with label reset enabled.
				horizontalAxisView._autoAngle = null;
				horizontalAxisView._autoOverflow = null;
			}
			return _alignAxes(render, cell, context, scaleSystemView, rect, dock, true);
		}

		private List<IRectangle> _alignAxes(IRender render, IRectangle cell, IRenderContext context, IXyCartesianCoordinateSystemView scaleSystemView, IRectangle rect, bool dock, bool tryResetAxisLabel, IRectangle restRect = null)
		{
			// Each pass starts with an empty axis-label list.
			context._axisLabels = new List<_RectangleShape>();

			if (restRect == null)
			{
				restRect = rect;
			}

			_postLayoutPlot(scaleSystemView, cell, rect, render, tryResetAxisLabel);
			_postLayoutXyCartesianCoordinateSystemView(scaleSystemView._getPlotListView(), render);

			var xAxes = scaleSystemView._getHorizontalAxisViews().asArray<ILineAxisView>();
			var yAxes = scaleSystemView._getVerticalAxisViews().asArray<ILineAxisView>();

			// Each vertical axis gets the rectangle returned by the previous one, so the axes
			// stack; horizontal axes start again from a fresh copy of restRect.
			var layoutRect = restRect.clone();
			foreach (var verticalAxisView in yAxes)
			{
				layoutRect = _layoutVerticalAxisView(verticalAxisView, render, cell, context, layoutRect, rect, restRect, xAxes.get(0));
			}

			layoutRect = restRect.clone();
			foreach (var horizontalAxisView in xAxes)
			{
				layoutRect = _layoutHorizontalAxisView(horizontalAxisView, render, cell, context, layoutRect, rect, restRect, yAxes.get(0));
			}

			List<_RectangleShape> plotHints;
			// Plot layout shapes count toward the plot area only when docking; otherwise the hint
			// list stays empty.
			if (dock)
			{
				plotHints = _getPlotHints(render, cell, context, scaleSystemView._getPlotListView());
			}
			else
			{
				plotHints = new List<_RectangleShape>();
			}

			var axesLabelArea = _union(_getYAxesLabelArea(yAxes, cell.width, rect), _getXAxesLabelArea(xAxes, cell.height, rect));
			var hintArea = _unionRectangles(plotHints);
			var labelArea = _union(axesLabelArea, rect.clone());

			// The plot area covers the hint shapes as well as the axis labels and rect; both areas
			// are trimmed below.
			var plotArea = _union(hintArea, labelArea);
			
			plotArea = _inflateRectangle(cell, plotArea, rect, xAxes, yAxes);
			labelArea = _inflateRectangle(cell, labelArea, rect, xAxes, yAxes);

			return new List<IRectangle>{plotArea, labelArea};
		}

		/// <summary>
		/// Shrinks r in place and returns it. Example: container width 400 with no forced widths
		/// gives maxWidth 300; left axes suggest 50, plotRect.left is 100 and r.left is 20, so the
		/// gap of 80 exceeds 50 and r.left moves to 50 while the width drops by 30.
		/// </summary>
		private IRectangle _inflateRectangle(IRectangle container, IRectangle r, IRectangle plotRect, List<ILineAxisView> xAxes, List<ILineAxisView> yAxes)
		{
			double? leftWidth = null;
			double? rightWidth = null;
			var canInflateWidth = true;

			foreach (var verticalAxis in yAxes)
			{
				// A forced width or forced maximum width on any vertical axis raises the cap from
				// 75% to the full container width.
				if (verticalAxis._getForceWidth(container.width) != null || verticalAxis._getForceMaxWidth(container.width) != null)
				{
					canInflateWidth = false;
				}

				var axisWidth = verticalAxis._getSuggestWidth(container.width);
				var viewposition = verticalAxis.getViewPosition();
				// Axes at any other position add to neither side.
				if (viewposition == Options.Position.Left)
				{
					leftWidth = (leftWidth ?? 0) + axisWidth;
				}
				else if (viewposition == Options.Position.Right)
				{
					rightWidth = (rightWidth ?? 0) + axisWidth;
				}
			}

			double widthInflate = canInflateWidth ? 0.75 : 1.0;
			var maxWidth = container.width * widthInflate;

			// A side with no axis stays null and is left untouched.
			if (leftWidth != null)
			{
				var allowedLeft = Math.min(maxWidth, (double)leftWidth);
				var leftGap = plotRect.left - r.left;
				if (leftGap > allowedLeft)
				{
					// Trimming the left moves the edge and narrows the width together so the right
					// edge stays put.
					r.left += leftGap - allowedLeft;
					r.width -= leftGap - allowedLeft;
				}
			}

			if (rightWidth != null)
			{
				var allowedRight = Math.min(maxWidth, (double)rightWidth);
				var rightGap = r.right - plotRect.right;
				if (rightGap > allowedRight)
				{
					r.width -= rightGap - allowedRight;
				}
			}

			double? bottomHeight = null;
			double? topHeight = null;
			var canInflateHeight = true;

			foreach (var horizontalAxis in xAxes)
			{
				if (horizontalAxis._getForceHeight(container.height) != null || horizontalAxis._getForceMaxHeight(container.height) != null)
				{
					canInflateHeight = false;
				}

				var axisHeight = horizontalAxis._getSuggestHeight(container.height);
				var viewposition = horizontalAxis.getViewPosition();
				if (viewposition == Options.Position.Bottom)
				{
					bottomHeight = (bottomHeight ?? 0) + axisHeight;
				}
				else if (viewposition == Options.Position.Top)
				{
					topHeight = (topHeight ?? 0) + axisHeight;
				}
			}

			// The same rule as for widths: any forced height or maximum height lets the cap reach
			// the full container height.
			double heightInflate = canInflateHeight ? 0.75 : 1.0;
			var maxHeight = container.height * heightInflate;

			if (bottomHeight != null)
			{
				var allowedBottom = Math.min(maxHeight, (double)bottomHeight);
				var bottomGap = r.bottom - plotRect.bottom;
				if (bottomGap > allowedBottom)
				{
					// At the bottom only the height shrinks, which pulls the bottom edge up.
					r.height -= bottomGap - allowedBottom;
				}
			}

			if (topHeight != null)
			{
				var allowedTop = Math.min(maxHeight, (double)topHeight);
				var topGap = plotRect.top - r.top;
				if (topGap > allowedTop)
				{
					// At the top the edge moves down and the height shrinks by the same amount so
					// the bottom edge stays fixed.
					r.top += topGap - allowedTop;
					r.height -= topGap - allowedTop;
				}
			}

			return r;
		}
	}
}
