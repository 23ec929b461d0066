/*
 * Lays out a polar (radial Cartesian) coordinate system inside a given rectangle and returns the
 * square that bounds the resulting circle. Vertical axis views carry angles and horizontal axis
 * views carry radii. The vertical axes are measured first, and their title space is taken off the
 * bottom of the area. The plot radius then comes from the remaining rectangle and the
 * constructor's radius factor. Next, the angular and radial scale ranges and the cross-axis
 * origins are set. Finally, each axis view is given its center and radius and laid out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _EChartRadialCartesianCoordinateSystemViewLayoutPolicy :
		_BaseCoordinateSystemViewLayoutPolicy<IRadialCartesianCoordinateSystemView>
	{
		/// <summary>
		/// Fraction of half the smaller side of the available rectangle that becomes the plot
		/// radius.
		/// </summary>
		private double _radius;

		public _EChartRadialCartesianCoordinateSystemViewLayoutPolicy(double radius)
		{
			this._radius = radius;
		}
		protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
		{
			// Only views implementing both interfaces are accepted; anything else yields null.
			if (view is ICartesianCoordinateSystemView && view is IRadialCartesianCoordinateSystemView)
			{
				return view as IRadialCartesianCoordinateSystemView;
			}
			return null;
		}
		protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IRadialCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
		{
			// Axis views whose scale model reports no scale are left out of the whole layout.
			var cvHorizontalAxisViews = coordinateSystemView._getHorizontalAxisViews().filter(a => a._scaleModel._hasScale()).asArray<IRadialAxisView>();
			var cvVerticalAxisViews = coordinateSystemView._getVerticalAxisViews().filter(a => a._scaleModel._hasScale()).asArray<IRadialAxisView>();
			// When scrolling is enabled, the area is divided by the view size. For example, a
			// width of 600 with a view size of 2 gives 300.
			var cvRectangle = new Rect(rectangle.left, rectangle.top,
					rectangle.width / (coordinateSystemView._horizontalCanScroll() ? coordinateSystemView._horizontalViewSize : 1),
					rectangle.height / (coordinateSystemView._verticalCanScroll() ? coordinateSystemView._verticalViewSize : 1));

			double verticalAxisTitleHeight = 0;
			var verticalAxisTitleHeight2 = new List<double>();
			var verticalAxisHeight2 = new List<double>();
			for (var innerVerticalAxisViewLevel = 0; innerVerticalAxisViewLevel < cvVerticalAxisViews.Count; innerVerticalAxisViewLevel++)
			{
				var axisView = cvVerticalAxisViews.get(innerVerticalAxisViewLevel);
				// A zero entry is pushed before the skip check, so both lists stay index-aligned
				// with cvVerticalAxisViews even for hidden axes.
				verticalAxisTitleHeight2.push(0);
				verticalAxisHeight2.push(0);

				if (axisView.position == GrapeCity.DataVisualization.Options.AxisPosition.None)
				{
					continue;
				}

				var preferredSize = new Size(cvRectangle.width, cvRectangle.height);
				var measureSize = axisView._measure(render, preferredSize).Size;

				verticalAxisHeight2[innerVerticalAxisViewLevel] = verticalAxisHeight2[innerVerticalAxisViewLevel] + measureSize.height;
				// Title space is whatever the measured height leaves after the label height and
				// axis line width.
				verticalAxisTitleHeight2[innerVerticalAxisViewLevel] = verticalAxisTitleHeight2[innerVerticalAxisViewLevel] + (measureSize.height - axisView._axisLabelHeight - axisView._getAxisLineWidth());
				verticalAxisTitleHeight = verticalAxisTitleHeight + verticalAxisTitleHeight2[innerVerticalAxisViewLevel];
			}

			var topRectangle = cvRectangle.clone();
			// The summed title height of all vertical axes is taken off the bottom before the
			// circle is sized.
			topRectangle.height -= verticalAxisTitleHeight;

			var cvCenterPoint = new Point(topRectangle.left + topRectangle.width / 2, topRectangle.top + topRectangle.height / 2);
			// For example, a 400×300 rectangle with a factor of 0.8 gives 150 × 0.8 = 120, which
			// becomes 119.5 after the half-pixel reduction.
			var axisRadius = GrapeCity.DataVisualization.TypeScript.Math.Min(topRectangle.width, topRectangle.height) * 0.5 * this._radius;
			if (axisRadius >= 1)
			{
				axisRadius -= 0.5;
			}

			var verticalXAxisView = cvVerticalAxisViews.get(0);
			var horizontalYAxisView = cvHorizontalAxisViews.get(0);

			foreach (var axisView in cvVerticalAxisViews)
			{
				// Vertical axes map values to the angle range from the start angle to start angle
				// plus sweep.
				this._layoutHorizontalAxisView(axisView, axisView._startAngle(), axisView._sweep);
			}

			foreach (var axisView in cvHorizontalAxisViews)
			{
				// Horizontal axes map values from the inner-radius fraction of axisRadius out to
				// axisRadius.
				this._setRadarAxisRingRadius(axisView, axisView._innerRadius * axisRadius, axisRadius);
			}

			// The first radial axis converts each angular axis's origin value to a radius, but
			// only when the origin lies within that axis's minimum and maximum (a missing bound
			// counts as 0).
			if (horizontalYAxisView != null)
			{
				double minValue = horizontalYAxisView._scaleModel._minimum ?? 0;
				double maxValue = horizontalYAxisView._scaleModel._maximum ?? 0;
				foreach (var axisView in cvVerticalAxisViews)
				{
					var axisOriginValue = axisView._getAcutalOrigin();
					if (axisOriginValue.HasValue && axisOriginValue >= minValue && axisOriginValue <= maxValue)
					{
						var axisOrigin = horizontalYAxisView._scaleModel._value(axisOriginValue + horizontalYAxisView._getRadiusOffset());
						axisView._setOriginRadius(axisOrigin);
					}
				}
			}

			// Likewise, the first angular axis turns each radial axis's origin value into an
			// angle.
			if (verticalXAxisView != null)
			{
				double minValue = verticalXAxisView._scaleModel._minimum ?? 0;
				double maxValue = verticalXAxisView._scaleModel._maximum ?? 0;
				foreach (var axisView in cvHorizontalAxisViews)
				{
					var axisOriginValue = axisView._getAcutalOrigin();
					if (axisOriginValue.HasValue && axisOriginValue >= minValue && axisOriginValue <= maxValue)
					{
						axisView._setOriginAngle(verticalXAxisView._scaleModel._value(axisOriginValue));
					}
				}
			}

			var remainRectangle = topRectangle.clone();//剩余矩形

			// Each successive vertical axis is placed at axisRadius plus the measured heights of
			// the axes before it, so the axes stack outward in rings.
			double verticalAxisRadiusCount = 0;
			for (var innerVerticalAxisViewLevel = 0; innerVerticalAxisViewLevel < cvVerticalAxisViews.Count; innerVerticalAxisViewLevel++)
			{
				var axisView = cvVerticalAxisViews.get(innerVerticalAxisViewLevel);
				verticalAxisRadiusCount = this._layoutVerticalAxisView(axisView, render, context, remainRectangle, axisRadius + verticalAxisRadiusCount, cvCenterPoint, verticalAxisRadiusCount, verticalAxisHeight2.get(innerVerticalAxisViewLevel), verticalAxisTitleHeight2.get(innerVerticalAxisViewLevel));
			}

			foreach (var axisView in cvHorizontalAxisViews)
			{
				if (axisView.position != GrapeCity.DataVisualization.Options.AxisPosition.None)
				{
					// The measure result is not kept; the call only prepares the axis view before
					// its layout.
					var preferredSize = new Size(topRectangle.height * 0.5 + axisRadius * 0.5, topRectangle.width * 0.5);
					axisView._measure(render, preferredSize);
				}
				this._layoutVerticalAxisView(axisView, render, context, remainRectangle, axisRadius, cvCenterPoint);
			}

			// The square has side 2 × axisRadius and is centered on the plot center.
			return new _CoordinateSystemLayoutResult(new Rect(cvCenterPoint.x - axisRadius, cvCenterPoint.y - axisRadius, axisRadius * 2, axisRadius * 2), null);
		}
		private void _layoutHorizontalAxisView(IRadialAxisView axisView, double startAngle, double sweep)
		{
			// The scale range is set to the two-element list [start, start + sweep].
			axisView._scaleModel._setRange(new List<double> { startAngle, startAngle + sweep });
		}
		private void _setRadarAxisRingRadius(IRadialAxisView axisView, double innerRadius, double outerRadius)
		{
			axisView._scaleModel._setRange(new List<double> { innerRadius, outerRadius });
		}
		private void _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle rectangle, double radius, IPoint center)
		{
			axisView._radius = radius;
			axisView._cx = center.x;
			axisView._cy = center.y;
			axisView._layout(render, rectangle, context);
			var titleView = axisView._titleView();
			if (titleView != null)
			{
				titleView._layout(render, rectangle, context);
			}
		}

		/// <summary>
		/// Adding verticalAxisTitleHeight to the passed rectangle changes the caller's
		/// remainRectangle, so its height grows by each axis's title height as the loop proceeds.
		/// The return value is the running radius offset plus this axis's measured height.
		/// </summary>
		protected double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
		{
			this._layoutHorizontalAxisView(axisView, axisView._startAngle(), axisView._sweep);
			coordinateSystemRect.height += verticalAxisTitleHeight;
			// 设置径向轴尺寸和位置
			this._layoutVerticalAxisView(axisView, render, context, coordinateSystemRect, radius, center);
			verticalAxisRadiusCount += verticalAxisHeight;
			return verticalAxisRadiusCount;
		}
	}
}
