/*
 * Adjusts the plot rectangle of an XY cartesian view so that axes along its sides cannot squeeze
 * it away, and supplies rectangle helpers for the layout. The two arrange methods mirror each
 * other: one handles horizontal extent with left and right axes, the other vertical extent with
 * top and bottom axes. Each scans the axis views for a forced size and for the sides they occupy.
 * It then measures the rectangle's margins against the outer bounds and, when those margins grow
 * too large, rewrites the rectangle in place.
 */
using System.Collections.Generic;
using System.Linq;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy
		: _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
	{
		static _DefaultXyCartesianCoordinateSystemViewLayoutPolicy()
		{
			// Built once for the type and shared by every instance; the 0.5 tolerance is passed to
			// the comparer as given.
			_rectanglePixelRoundEqualityComparer = new _RectanglePixelRoundEqualityComparer(0.5);
		}
		/// <summary>
		/// rect is the candidate plot area and is changed and returned as the same instance.
		/// initRect and currentRect give the outer bounds its margins are measured against, and
		/// currentRect.width is the unit for every ratio.
		/// </summary>
		private IRectangle ArrangeHorizontalAxes(IRectangle rect, IRectangle initRect, IRectangle currentRect, List<IAxisView> axisViewMapsHorizontal)
		{

			var width = currentRect.width;
			var hasForcedWidth = false;
			var hasLeftAxis = false;
			var hasRightAxis = false;

			foreach (var view in axisViewMapsHorizontal)
			{
				// Every entry must be a line axis view; any other type throws an
				// InvalidCastException here.
				var axisView = (ILineAxisView)view;

				// Once any axis reports a forced or forced-maximum width, later axes are not
				// asked, and the stricter branch below is taken.
				if (!hasForcedWidth)
				{
					var forcedWidth = axisView._getForceWidth(width);
					if (!forcedWidth.HasValue)
					{
						forcedWidth = axisView._getForceMaxWidth(width);
					}
					if (forcedWidth.HasValue)
					{
						hasForcedWidth = true;
					}
				}

				var labelPosition = axisView.getLabelPosition();
				var viewPosition = axisView.getViewPosition();

				// An axis counts toward a side when either its labels or the axis itself sit
				// there.
				if (labelPosition == Options.Position.Left || viewPosition == Options.Position.Left)
				{
					hasLeftAxis = true;
				}
				if (labelPosition == Options.Position.Right || viewPosition == Options.Position.Right)
				{
					hasRightAxis = true;
				}
			}

			// Margins are measured from the outermost edge of initRect or currentRect and clamped
			// at zero. Example: width 400, outer bounds 0..400 and rect 200..280 give margins 200
			// and 120, which are ratios 0.5 and 0.3.
			var currentLeftDist = Math.Max(0d, rect.left - Math.Min(initRect.left, currentRect.left));
			var currentRightDist = Math.Max(0d, Math.Max(initRect.right, currentRect.right) - rect.right);
			var leftDistRatio = currentLeftDist / width;
			var rightDistRatio = currentRightDist / width;

			if (!hasForcedWidth)
			{
				var centerPositionNormalizedDistWidth = 0.25;
				// Without a forced width, rect is touched only when the margins take over 75% of
				// the width, which leaves it under a quarter. A side qualifies only if it has an
				// axis and holds at least 37.5%.
				if (leftDistRatio + rightDistRatio > 0.75)
				{
					var centerPositionNormalizedDistLeft = 0.375;
					var leftMaxNormalizedDist = hasLeftAxis && leftDistRatio >= centerPositionNormalizedDistLeft;
					var rightMaxNormalizedDist = hasRightAxis && rightDistRatio >= centerPositionNormalizedDistLeft;
					if (leftMaxNormalizedDist && rightMaxNormalizedDist)
					{
						// Both sides are crowded, so rect becomes a quarter-width band centred in
						// currentRect, from 37.5% to 62.5%.
						rect.left = currentRect.left + width * centerPositionNormalizedDistLeft;
						rect.width = width * centerPositionNormalizedDistWidth;
					}
					else if (leftMaxNormalizedDist)
					{
						// Keeps rect's right edge and grows it leftward to a quarter width. In the
						// example, with a left axis, 400 - 120 - 100 = 180, so rect becomes
						// 180..280.
						rect.left = currentRect.right - currentRightDist - width * centerPositionNormalizedDistWidth;
						rect.width = width * centerPositionNormalizedDistWidth;
					}
					else if (rightMaxNormalizedDist)
					{
						// Keeps rect's left edge and extends it rightward to a quarter width.
						rect.left = currentRect.left + currentLeftDist;
						rect.width = width * centerPositionNormalizedDistWidth;
					}
				}
			}
			else if (leftDistRatio + rightDistRatio > 1)
			{
				// With a forced width, action is taken only when the margins overlap, meaning
				// their ratios sum above 1. rect then collapses to zero width instead of keeping a
				// band. The one-sided cases also need an axis on the opposite side; otherwise rect
				// is returned unchanged.
				var centerPositionMinNormalizedDist = 0.5;
				var leftMinNormalizedDist = hasLeftAxis && leftDistRatio >= centerPositionMinNormalizedDist;
				var rightMinNormalizedDist = hasRightAxis && rightDistRatio >= centerPositionMinNormalizedDist;
				if (leftMinNormalizedDist && rightMinNormalizedDist)
				{
					// Both sides hold half or more, so rect collapses at the centre of
					// currentRect.
					rect.left = currentRect.left + width * centerPositionMinNormalizedDist;
					rect.width = 0;
				}
				else if (leftMinNormalizedDist && hasRightAxis)
				{
					// Collapses onto the inner edge of the right margin.
					rect.left = currentRect.right - currentRightDist;
					rect.width = 0;
				}
				else if (rightMinNormalizedDist && hasLeftAxis)
				{
					rect.left = currentRect.left + currentLeftDist;
					rect.width = 0;
				}
			}
			return rect;
		}
		/// <summary>
		/// Same algorithm as ArrangeHorizontalAxes on the vertical extent: top plays the role of
		/// left, bottom the role of right, and currentRect.height is the unit.
		/// </summary>
		private IRectangle ArrangeVerticalAxes(IRectangle rect, IRectangle initRect, IRectangle currentRect, List<IAxisView> axisViewMapsVertical)
		{

			var height = currentRect.height;
			var hasForcedHeight = false;
			var hasTopAxis = false;
			var hasBottomAxis = false;

			foreach (var view in axisViewMapsVertical)
			{
				var axisView = (ILineAxisView)view;

				if (!hasForcedHeight)
				{
					var forcedHeight = axisView._getForceHeight(height);
					if (!forcedHeight.HasValue)
					{
						forcedHeight = axisView._getForceMaxHeight(height);
					}
					if (forcedHeight.HasValue)
					{
						hasForcedHeight = true;
					}
				}

				var labelPosition = axisView.getLabelPosition();
				var viewPosition = axisView.getViewPosition();

				if (labelPosition == Options.Position.Top || viewPosition == Options.Position.Top)
				{
					hasTopAxis = true;
				}
				if (labelPosition == Options.Position.Bottom || viewPosition == Options.Position.Bottom)
				{
					hasBottomAxis = true;
				}
			}

			var currentTopDist = Math.Max(0d, rect.top - Math.Min(initRect.top, currentRect.top));
			var currentBottomDist = Math.Max(0d, Math.Max(initRect.bottom, currentRect.bottom) - rect.bottom);
			var topDistRatio = currentTopDist / height;
			var bottomDistRatio = currentBottomDist / height;

			if (!hasForcedHeight)
			{
				var centerPositionNormalizedDistHeight = 0.25;
				if (topDistRatio + bottomDistRatio > 0.75)
				{
					var centerPositionNormalizedDistTop = 0.375;
					var topMaxNormalizedDist = hasTopAxis && topDistRatio >= centerPositionNormalizedDistTop;
					var bottomMaxNormalizedDist = hasBottomAxis && bottomDistRatio >= centerPositionNormalizedDistTop;
					if (topMaxNormalizedDist && bottomMaxNormalizedDist)
					{
						rect.top = currentRect.top + height * centerPositionNormalizedDistTop;
						rect.height = height * centerPositionNormalizedDistHeight;
					}
					else if (topMaxNormalizedDist)
					{
						// Keeps rect's bottom edge and grows it upward to a quarter of the height.
						rect.top = currentRect.bottom - currentBottomDist - height * centerPositionNormalizedDistHeight;
						rect.height = height * centerPositionNormalizedDistHeight;
					}
					else if (bottomMaxNormalizedDist)
					{
						rect.top = currentRect.top + currentTopDist;
						rect.height = height * centerPositionNormalizedDistHeight;
					}
				}
			}
			else if (topDistRatio + bottomDistRatio > 1)
			{
				var centerPositionMinNormalizedDist = 0.5;
				var topMinNormalizedDist = hasTopAxis && topDistRatio >= centerPositionMinNormalizedDist;
				var bottomMinNormalizedDist = hasBottomAxis && bottomDistRatio >= centerPositionMinNormalizedDist;
				if (topMinNormalizedDist && bottomMinNormalizedDist)
				{
					rect.top = currentRect.top + height * centerPositionMinNormalizedDist;
					rect.height = 0;
				}
				else if (topMinNormalizedDist && hasBottomAxis)
				{
					rect.top = currentRect.bottom - currentBottomDist;
					rect.height = 0;
				}
				else if (bottomMinNormalizedDist && hasTopAxis)
				{
					rect.top = currentRect.top + currentTopDist;
					rect.height = 0;
				}
			}
			return rect;
		}
		/// <summary>
		/// Returns null for an empty list, since the loop never assigns rect.
		/// </summary>
		private IRectangle CalculateBoundingRectangle(List<_RectangleShape> rectangleShapes)
		{
			IRectangle rect = null;

			foreach (var rectangleShape in rectangleShapes)
			{
				// The four corners may be rotated or in any order, so the extents come from the
				// min and max over all of them rather than from a fixed corner.
				var leftMin = Math.Min(rectangleShape.leftTop.x, rectangleShape.rightTop.x, rectangleShape.rightBottom.x, rectangleShape.leftBottom.x);
				var leftMax = Math.Max(rectangleShape.leftTop.x, rectangleShape.rightTop.x, rectangleShape.rightBottom.x, rectangleShape.leftBottom.x);
				var topMin = Math.Min(rectangleShape.leftTop.y, rectangleShape.rightTop.y, rectangleShape.rightBottom.y, rectangleShape.leftBottom.y);
				var topMax = Math.Max(rectangleShape.leftTop.y, rectangleShape.rightTop.y, rectangleShape.rightBottom.y, rectangleShape.leftBottom.y);
				var currRect = new Rect(leftMin, topMin, leftMax - leftMin, topMax - topMin);
				// Each shape's axis-aligned box is folded into the running result through
				// MergeRectangles.
				rect = MergeRectangles(rect, currRect);
			}
			return rect;
		}
		private IRectangle DivideRectangleSize(IRectangle rect, double xScaleFactor, double yScaleFactor)
		{
			// Keeps the top-left corner fixed and divides only the size: factors 2 and 4 turn a
			// 100 by 80 rect into 50 by 20. A zero factor gives an infinite or NaN size under
			// double division.
			return new Rect(rect.left, rect.top, rect.width / xScaleFactor, rect.height / yScaleFactor);
		}
	}
}
