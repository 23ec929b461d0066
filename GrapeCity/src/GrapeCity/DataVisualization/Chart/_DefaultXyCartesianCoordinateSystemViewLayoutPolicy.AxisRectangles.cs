/*
 * Works out the rectangle that a line axis of a cartesian XY chart view takes up, and provides
 * small helpers that merge, compare and clip rectangles. ResolveAxisLayoutRect takes the bounding
 * box of the axis's layout shapes and merges it with a clone of the axis rectangle, trimmed toward
 * the shapes. It then hands the result to ApplyVerticalLayout, which caps the height at the
 * suggested height when the axis has a forced height or forced maximum height.
 * ApplyHorizontalLayout does the same for widths and shifts the box according to label alignment.
 * The layout and clipping helpers change the rectangle they receive in place.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Represents an layout policy for cartesian coordinate system view.
  /// </summary>
  public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
  {
    #region NONPUBLIC_MODULE_METHODS

    /// <summary>
    /// Returns null when the axis position is None, or when no layout shapes give a bounding box.
    /// Otherwise it returns a rectangle that may already have been shrunk in height.
    /// </summary>
    private IRectangle ResolveAxisLayoutRect(ILineAxisView axisView, double availableSize)
    {
      IRectangle layoutRect;
      Position viewPosition;
      IRectangle axisRect;
      IRectangle lineRect;
      IRectangle labelRect;

      if (axisView._getDefinition()._option.position == AxisPosition.None) {
        return null;
      }

      // With another side, only the box around the line shapes is height-limited. The label box is
      // merged in afterwards without any limit.
      if (axisView._hasOtherSide()) {
        lineRect = this.CalculateBoundingRectangle(axisView._getLayoutLineShapes());
        this.ApplyVerticalLayout(lineRect, axisView, availableSize);

        labelRect = this.CalculateBoundingRectangle(axisView._getLayoutLabelShapes());

        return this.MergeRectangles(lineRect, labelRect);
      }

      layoutRect = this.CalculateBoundingRectangle(axisView._getLayoutShapes(true));

      if (layoutRect != null) {
        viewPosition = axisView.getViewPosition();
        // The axis rectangle is cloned so that trimming it does not change the axis view's own
        // rectangle.
        axisRect = axisView._rectangle().clone();

        if (viewPosition == Position.Bottom) {
          // Example: if the axis bottom is 120 and the shapes' bottom is 100, the height drops by
          // 20. The merged box then ends where the shapes end.
          if (axisRect.bottom > layoutRect.bottom) {
            axisRect.height -= axisRect.bottom - layoutRect.bottom;
          }

          layoutRect = this.MergeRectangles(layoutRect, axisRect);
        } else if (viewPosition == Position.Top) {
          if (axisRect.top < layoutRect.top) {
            double overflow = layoutRect.top - axisRect.top;
            axisRect.top += overflow;
            axisRect.height -= overflow;
          }

          layoutRect = this.MergeRectangles(layoutRect, axisRect);
        }
      }

      // For Left or Right positions, ApplyVerticalLayout leaves the rectangle as it is.
      this.ApplyVerticalLayout(layoutRect, axisView, availableSize);
      return layoutRect;
    }

    /// <summary>
    /// Narrows the rectangle in place to the suggested width, but only when a forced width or
    /// forced maximum width exists and the rectangle is wider.
    /// </summary>
    private void ApplyHorizontalLayout(IRectangle rect, ILineAxisView axisView, double availableSize)
    {
      double? forceWidth = axisView._getForceWidth(availableSize);
      double? forceMaxWidth = axisView._getForceMaxWidth(availableSize);
      double suggestWidth;
      Position viewPosition;
      HAlign? labelAlignment;

      if (forceWidth == null && forceMaxWidth == null) {
        return;
      }

      if (rect == null) {
        return;
      }

      suggestWidth = axisView._getSuggestWidth(availableSize);
      viewPosition = axisView.getViewPosition();
      labelAlignment = axisView._getDefinition()._option.labelAlignment;

      // Because the comparison is negated, this also returns early when either value is NaN.
      if (!(rect.width > suggestWidth)) {
        return;
      }

      // Example: width 80 and suggested width 50. Right alignment moves left by 30, which keeps
      // the right edge fixed. Center alignment moves it by 15. Left alignment keeps the left edge.
      if (labelAlignment != null) {
        if (labelAlignment == HAlign.Right) {
          rect.left += rect.width - suggestWidth;
        } else if (labelAlignment == HAlign.Center) {
          rect.left += (rect.width - suggestWidth) / 2;
        }
      } else if (viewPosition == Position.Left) {
        rect.left += rect.width - suggestWidth;
      }

      rect.width = suggestWidth;
    }

    /// <summary>
    /// Limits the height in place only for Top and Bottom axes that have a forced height or forced
    /// maximum height.
    /// </summary>
    private void ApplyVerticalLayout(IRectangle rect, ILineAxisView axisView, double availableSize)
    {
      double? forceHeight;
      double? forceMaxHeight;
      double suggestHeight;
      Position viewPosition;

      if (rect == null) {
        return;
      }

      forceHeight = axisView._getForceHeight(availableSize);
      forceMaxHeight = axisView._getForceMaxHeight(availableSize);

      if (forceHeight == null && forceMaxHeight == null) {
        return;
      }

      suggestHeight = axisView._getSuggestHeight(availableSize);
      viewPosition = axisView.getViewPosition();

      // A Top axis keeps its bottom edge and gives up space at the top. A Bottom axis keeps its
      // top edge.
      if (viewPosition == Position.Top && rect.height > suggestHeight) {
        rect.top += rect.height - suggestHeight;
        rect.height = suggestHeight;
        return;
      }

      if (viewPosition == Position.Bottom && rect.height > suggestHeight) {
        rect.height = suggestHeight;
      }
    }

    //Returns the union of both rectangles, or the one that is not null.
    private IRectangle MergeRectangles(IRectangle first, IRectangle second)
    {
      if (first == null) {
        return second;
      }

      if (second == null) {
        return first;
      }

      return _RectangleUtility._unionOfRectangles(new[] { first, second });
    }

    //Checks whether the first size fits into the second one, with half a pixel of tolerance.
    private bool IsSameSize(ISize size, ISize other)
    {
      double tolerance = 0.5;

      return (size.width < other.width || Math.abs(size.width - other.width) < tolerance) &&
             (size.height < other.height || Math.abs(size.height - other.height) < tolerance);
    }

    //Checks whether the first rectangle lies inside the second one, compared in rounded pixels.
    private
    bool IsPixelRoundContained(IRectangle rect,
            IRectangle other)
    {
      // If the intersection equals the rectangle after pixel rounding, the rectangle lies inside
      // the other one.
      var intersection = _RectangleUtility._intersectionOfRectangle(new[] { rect, other });

      if (!_rectanglePixelRoundEqualityComparer._equalsWith(rect, intersection)) {
        // Otherwise, it only counts as contained when it equals the other rectangle after
        // rounding.
        return _rectanglePixelRoundEqualityComparer._equalsWith(rect, other);
      }

      return true;
    }

    /// <summary>
    /// Note the argument order: this checks whether the second rectangle lies inside the first one,
    /// edges included.
    /// </summary>
    private bool IsWithinRectangle(IRectangle rect, IRectangle other)
    {
      if (other.left >= rect.left && other.top >= rect.top && other.right <= rect.right && other.bottom <= rect.bottom && other.width <= rect.width) {
        return other.height <= rect.height;
      }

      return false;
    }

    //Checks whether all edges of both rectangles match within half a pixel.
    private bool IsSameRectangleEdges(IRectangle rect, IRectangle other)
    {
      double tolerance = 0.5;

      if (Math.abs(other.left - rect.left) < tolerance && Math.abs(other.right - rect.right) < tolerance &&
          Math.abs(other.top - rect.top) < tolerance && Math.abs(other.bottom - rect.bottom) < tolerance) {
        return true;
      } else
        return false;
    }

    /// <summary>
    /// Update main plot area rectangle with constraint rectangle.
    /// </summary>
    /// <param name="rect">Rectangle to be updated</param>
    /// <param name="measured">Rectangle whose overflow over the constraint is removed from the rectangle to be updated</param>
    /// <param name="constraint">constraint rectangle</param>
    /// <returns>Main plot area rectangle after update.</returns>
    private IRectangle ClipRectangleByDelta(IRectangle rect, IRectangle measured, IRectangle constraint)
    {
      // A negative left or top delta, or a positive right or bottom delta, means the measured box
      // reaches past the constraint on that side.
      double leftDelta = measured.left - constraint.left;
      double rightDelta = measured.right - constraint.right;
      double topDelta = measured.top - constraint.top;
      double bottomDelta = measured.bottom - constraint.bottom;
      double leftOverflow = Math.abs(leftDelta);
      double rightOverflow;
      double topOverflow;
      double bottomOverflow;

      // Example: measured left 5 and constraint left 20 give an overflow of 15. A rect with left
      // 30 and width 100 becomes left 45, width 85. An overflow of 100 or more moves left to the
      // old right edge and sets width 0.
      if (leftDelta < 0) {
        if (leftOverflow < rect.width) {
          rect.left += leftOverflow;
          rect.width -= leftOverflow;
        } else {
          rect.left += rect.width;
          rect.width = 0;
        }
      }

      rightOverflow = Math.abs(rightDelta);

      // The right side only shrinks the width, which is clamped at zero so it never goes negative.
      if (rightDelta > 0) {
        if (rightOverflow < rect.width) {
          rect.width -= rightOverflow;
        } else {
          rect.width = 0;
        }
      }

      topOverflow = Math.abs(topDelta);

      // The top and bottom are handled the same way as left and right, using the height.
      if (topDelta < 0) {
        if (topOverflow < rect.height) {
          rect.top += topOverflow;
          rect.height -= topOverflow;
        } else {
          rect.top += rect.height;
          rect.height = 0;
        }
      }

      bottomOverflow = Math.abs(bottomDelta);

      if (bottomDelta > 0) {
        if (bottomOverflow < rect.height) {
          rect.height -= bottomOverflow;
        } else {
          rect.height = 0;
        }
      }

      return rect;
    }
    #endregion NONPUBLIC_MODULE_METHODS
  }
}
