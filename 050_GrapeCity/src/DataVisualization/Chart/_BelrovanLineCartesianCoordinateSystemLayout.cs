/*
 * Lays out a Cartesian chart area in three steps: it shrinks the given rectangle by the configured
 * padding and by the space the line axes need, sets each axis scale's pixel range, and then
 * positions every axis. _layoutCoordinateSystem drives the flow. It resolves the option padding,
 * then calls UpdateRects to shrink the outer rectangle and derive the inner, possibly scrolled,
 * one. Next it measures the axes through CalculateVerticalPadding and CalculateHorizontalPadding
 * into one shared axis padding, applies that padding, and finally calls LayoutVerticalAxis and
 * LayoutHorizontalAxis for each axis. The order matters because the padding passes read tick pixel
 * positions from scale ranges that the preceding UpdateRects call set. outerRect and innerRect are
 * changed in place throughout and are returned together.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Keeps only the layout option between calls; every rectangle and padding it works on is
    /// created or cloned inside _layoutCoordinateSystem.
    /// </summary>
    public class _BelrovanLineCartesianCoordinateSystemLayout : ICoordinateSystemViewLayoutPolicy 
    {
		/// <summary>
		/// Supplies the optional padding, which is read again on every _layoutCoordinateSystem call
		/// rather than cached.
		/// </summary>
		private readonly ICoordinateSystemLayoutOption layoutOption;
		public _BelrovanLineCartesianCoordinateSystemLayout(ICoordinateSystemLayoutOption layoutOption)
		{
			this.layoutOption = layoutOption;
        }

		/// <summary>
		/// Returns true only when the axis sits at the Near position and its labels are not placed
		/// Far; Far labels force false even on a Near axis. The overflow passes use this to choose
		/// between the sine and cosine terms for tilted labels.
		/// </summary>
		private bool IsNearAxis(IAxisView axisView) {
            bool isNear = axisView._position() == AxisPosition.Near;
            return axisView._labels() == AxisPosition.Far ? false : isNear;
        }

		/// <summary>
		/// Converts the padding option into absolute values. Percentage entries are fractions of
		/// the rectangle: left and right scale by its width, top and bottom by its height. For
		/// example, a left of 0.1 on a 400-wide rectangle gives 40. Other entries are taken as they
		/// are. A null option yields all zeros, so callers can always apply the result.
		/// </summary>
		private _Padding ResolvePadding(IRectangle rectangle, IPaddingOption paddingOption) {
            _Padding padding = new _Padding(0.0, 0.0, 0.0, 0.0);
            if(paddingOption == null)
            {
                return padding;
            }
            padding._left = paddingOption.left.type == ValueOptionType.Percentage ? rectangle.width * paddingOption.left.value : paddingOption.left.value;
            padding._right = paddingOption.right.type == ValueOptionType.Percentage ? rectangle.width * paddingOption.right.value : paddingOption.right.value;
            padding._top = paddingOption.top.type == ValueOptionType.Percentage ? rectangle.height * paddingOption.top.value : paddingOption.top.value;
            padding._bottom = paddingOption.bottom.type == ValueOptionType.Percentage ? rectangle.height * paddingOption.bottom.value : paddingOption.bottom.value;
            return padding;
        }

		/// <summary>
		/// Passes the range as bottom then top, the opposite of the rectangle's top-down order,
		/// whereas horizontal axes get left then right. The flag picks _setRange when true and
		/// _internalSetRange otherwise.
		/// </summary>
		private void SetVerticalRange(ILineAxisView axisView, IRectangle rectangle, bool setRange) {
            if (setRange)
            {
                axisView._scaleModel._setRange(new List<double>() { rectangle.bottom, rectangle.top });
            }
            else
            {
                axisView._scaleModel._internalSetRange(new List<double>() { rectangle.bottom, rectangle.top });
            }
        }

		/// <summary>
		/// Chooses _setRange or _internalSetRange through a delegate based on the flag, and passes
		/// the range as left then right.
		/// </summary>
		private void SetHorizontalRange(ILineAxisView axisView, IRectangle rectangle, bool setRange) {
            (setRange ? (Action<ILineAxisView, List<double>>)((view, range) => view._scaleModel._setRange(range)) : (view, range) => view._scaleModel._internalSetRange(range))(axisView, (new List<double>() { rectangle.left, rectangle.right }));
        }

		/// <summary>
		/// Reads the axis lists from the view itself, so every vertical and horizontal axis gets a
		/// range taken from the same rectangle.
		/// </summary>
		private void SetAxisRanges(ICartesianCoordinateSystemView coordinateSystemView, IRectangle rectangle, bool setRange) {
            foreach (ILineAxisView item in coordinateSystemView._getVerticalAxisViews())
            {
                this.SetVerticalRange(item, rectangle, setRange);
            }
            foreach (ILineAxisView item2 in coordinateSystemView._getHorizontalAxisViews())
            {
                this.SetHorizontalRange(item2, rectangle, setRange);
            }
        }

		/// <summary>
		/// Shrinks the rectangle in place, so repeated calls add up. If the padding is larger than
		/// the size, the rectangle collapses to zero at the middle of the overshoot instead of
		/// getting a negative size.
		/// </summary>
		private void ApplyPadding(IRectangle rectangle, _Padding padding) {
            double left = rectangle.left + padding._left;
            double top = rectangle.top + padding._top;
            double width = rectangle.width - padding._left - padding._right;
            double height = rectangle.height - padding._top - padding._bottom;
            // Example: left 0 and width 100 with left padding 80 and right padding 60 gives left
            // 80 and width -40. The left edge then moves back by 20 to 60, and the width becomes
            // 0.
            if (width < 0.0)
            {
                left -= -width / 2.0;
                width = 0.0;
            }
            if (height < 0.0)
            {
                top -= -height / 2.0;
                height = 0.0;
            }
            rectangle.left = left;
            rectangle.top = top;
            rectangle.width = width;
            rectangle.height = height;
        }

		/// <summary>
		/// Applies padding to outerRect cumulatively, rebuilds innerRect from it, and then sets
		/// every axis range from innerRect. Because each call changes the scales, tick positions
		/// read later reflect the most recent call.
		/// </summary>
		private void UpdateRects(ICartesianCoordinateSystemView coordinateSystemView, IRectangle outerRect, IRectangle innerRect, _Padding padding) {
            this.ApplyPadding(outerRect, padding);
            // When the view can scroll, the inner rectangle's size is the outer size divided by
            // the view size in each direction. For example, an outer width of 600 with
            // _horizontalViewSize 2 gives an inner width of 300. Both rectangles share the same
            // top-left corner.
            if (coordinateSystemView._canScroll())
            {
                innerRect.left = outerRect.left;
                innerRect.top = outerRect.top;
                innerRect.width = outerRect.width / coordinateSystemView._horizontalViewSize;
                innerRect.height = outerRect.height / coordinateSystemView._verticalViewSize;
            }
            else
            {
                innerRect.left = outerRect.left;
                innerRect.top = outerRect.top;
                innerRect.width = outerRect.width;
                innerRect.height = outerRect.height;
            }
            // The ranges come from innerRect, so a scrolled view maps its scale onto the inner
            // size rather than the visible outer size.
            this.SetAxisRanges(coordinateSystemView, innerRect, true);
        }

		/// <summary>
		/// Returns true for the Linear, Logarithmic, Percentage and Date scale types and false for
		/// any other. The caller uses this to decide whether the first horizontal axis's end labels
		/// may widen the left and right padding.
		/// </summary>
		private bool IsValueScale(ILineAxisView axisView) {
            ValueScaleType scaleType = axisView._getScaleType();
            if (scaleType == ValueScaleType.Linear)
            {
                return true;
            }
            if (scaleType == ValueScaleType.Logarithmic)
            {
                return true;
            }
            if (scaleType == ValueScaleType.Percentage)
            {
                return true;
            }
            return scaleType == ValueScaleType.Date;
        }

		/// <summary>
		/// Returns a two-item list: the axis thickness and the thickness of the labels drawn on the
		/// other side, which is 0 unless the axis has another side. The suggested height is
		/// computed from the available height and caps the measured size. A forced height then
		/// replaces the value, and a forced maximum is applied last.
		/// </summary>
		private List<double> MeasureHorizontalAxis(ILineAxisView axisView, ISize size, IRender render) {
            double thickness = 0.0;
            double otherSideThickness = 0.0;
            double suggestHeight = axisView._getSuggestHeight(size.height);
            IAxisViewMetricsResult axisViewMetricsResult = axisView._measure(render, new Size(size.width, suggestHeight));
            if (axisView._hasOtherSide())
            {
                // With another side, only the lines part counts toward the thickness, and the
                // label height goes into the second item without any cap. Example: lines measured
                // at 50 against a suggested 40 give a thickness of 40.
                thickness = axisViewMetricsResult._linesSize.height > suggestHeight ? suggestHeight : axisViewMetricsResult._linesSize.height;
                otherSideThickness = axisViewMetricsResult._lablesSize.height;
            }
            else
            {
                thickness = axisViewMetricsResult._size.height > suggestHeight ? suggestHeight : axisViewMetricsResult._size.height;
            }
            // A forced height overrides even the suggested cap. The later maximum check can still
            // lower it, so forced 60 with a maximum of 45 ends at 45.
            double? forceHeight = axisView._getForceHeight(size.height);
            if (forceHeight.HasValue)
            {
                thickness = forceHeight.Value;
            }
            double? forceMaxHeight = axisView._getForceMaxHeight(size.height);
            if (forceMaxHeight.HasValue && thickness > forceMaxHeight.Value)
            {
                thickness = forceMaxHeight.Value;
            }
            return new List<double>() { thickness, otherSideThickness };
        }

		/// <summary>
		/// Mirrors MeasureHorizontalAxis for a vertical axis. It measures against the suggested
		/// width and the full height, then compares the height fields of the measured result with
		/// that suggested width. Forced width and forced maximum width are applied in that order.
		/// </summary>
		private List<double> MeasureVerticalAxis(ILineAxisView axisView, ISize size, IRender render) {
            double thickness = 0.0;
            double otherSideThickness = 0.0;
            double suggestWidth = axisView._getSuggestWidth(size.width);
            IAxisViewMetricsResult axisViewMetricsResult = axisView._measure(render, new Size(suggestWidth, size.height));
            if (axisView._hasOtherSide())
            {
                thickness = axisViewMetricsResult._linesSize.height > suggestWidth ? suggestWidth : axisViewMetricsResult._linesSize.height;
                otherSideThickness = axisViewMetricsResult._lablesSize.height;
            }
            else
            {
                thickness = axisViewMetricsResult._size.height > suggestWidth ? suggestWidth : axisViewMetricsResult._size.height;
            }
            double? forceWidth = axisView._getForceWidth(size.width);
            if (forceWidth.HasValue)
            {
                thickness = forceWidth.Value;
            }
            double? forceMaxWidth = axisView._getForceMaxWidth(size.width);
            if (forceMaxWidth.HasValue && thickness > forceMaxWidth.Value)
            {
                thickness = forceMaxWidth.Value;
            }
            return new List<double>() { thickness, otherSideThickness };
        }

		/// <summary>
		/// Decides whether the axis is drawn at its crossing point inside the plot rather than at
		/// an edge. A true result stops the padding pass from reserving the axis thickness at the
		/// edge. The result is false when there is no cross axis, no origin, or no min or max on
		/// the cross scale, and also when the origin sits on the edge the axis already occupies.
		/// </summary>
		private bool IsCrossingInside(ILineAxisView axisView, ILineAxisView crossAxis) {
            if (crossAxis == null)
            {
                return false;
            }
            double? actualOrigin = axisView._getAcutalOrigin();
            if (!actualOrigin.HasValue)
            {
                return false;
            }
            double? minimum = crossAxis._scaleModel._minimum;
            double? maximum = crossAxis._scaleModel._maximum;
            if (!minimum.HasValue || !maximum.HasValue)
            {
                return false;
            }
            double origin = actualOrigin.Value;
            double min = minimum.Value;
            double max = maximum.Value;
            // Example: with a cross scale of 0 to 100, an origin of 0 on a Near axis returns
            // false, so edge space is reserved. An origin of 50 returns true. An origin equal to
            // min on a Far axis also returns true.
            if (origin == min)
            {
                if (axisView._position() == AxisPosition.Near)
                {
                    return false;
                }
            }
            if (origin == max)
            {
                if (axisView._position() == AxisPosition.Far)
                {
                    return false;
                }
            }
            // Any origin that does not match the edge on the axis's own side counts as inside,
            // including values outside the min to max range.
            return true;
        }

		/// <summary>
		/// Two passes that only ever feed values into padding through Math.b. The first adds up the
		/// top and bottom space taken by the horizontal axes. The second, when includeLabelOverflow
		/// is set, measures how far the first and last tick labels reach past the left and right
		/// edges of outerRect.
		/// </summary>
		private void CalculateHorizontalPadding(IRender render, List<ILineAxisView> axisViews, ILineAxisView crossAxis, IRectangle bounds, IRectangle outerRect, IRectangle innerRect, _Padding padding, bool includeLabelOverflow) {
			// The width is the inner (scrolled) width that the scale is spread over. The height is
			// the full bounds height, which the axis uses to work out its suggested and forced
			// heights.
			Size size = new Size(innerRect.width, bounds.height);
            double top = 0.0;
            double bottom = 0.0;
            foreach (ILineAxisView item in axisViews)
            {
                List<double> sizes = this.MeasureHorizontalAxis(item, (ISize)size, render);
                double thickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(sizes, 0);
                double otherSideThickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(sizes, 1);
                Position viewPosition = item.getViewPosition();
                Position labelPosition = item.getLabelPosition();
                bool hasOtherSide = item._hasOtherSide();
                double axisTop = 0.0;
                double axisBottom = 0.0;
                // A null cross axis makes IsCrossingInside false, so every axis with a Top or
                // Bottom view position reserves its full thickness.
                if (!this.IsCrossingInside(item, crossAxis))
                {
                    if (viewPosition == Position.Top)
                    {
                        axisTop = thickness;
                    }
                    else if (viewPosition == Position.Bottom)
                    {
                        axisBottom = thickness;
                    }
                }
                // Labels on the other side are combined through Math.b with whatever that side
                // already holds from the axis thickness. This can matter when the labels and the
                // axis share a side.
                if (hasOtherSide && viewPosition != Position.None)
                {
                    if (labelPosition == Position.Top)
                    {
                        axisTop = Math.b(otherSideThickness, axisTop);
                    }
                    else if (labelPosition == Position.Bottom)
                    {
                        axisBottom = Math.b(otherSideThickness, axisBottom);
                    }
                }
                // Axes on the same side stack. For example, two bottom axes of thickness 20 and 25
                // give a bottom of 45.
                top += axisTop;
                bottom += axisBottom;
            }
            // Both the top and bottom padding are combined with values already present through
            // Math.b; the caller's earlier vertical pass leaves them at 0.
            padding._top = Math.b(top, padding._top);
            padding._bottom = Math.b(bottom, padding._bottom);
            if (!includeLabelOverflow)
            {
                return;
            }
            double left = 0.0;
            double right = 0.0;
			// Skips axes that have no major tick labels, or whose label or view position is None.
			// The end labels of the remaining axes determine the horizontal overflow.
			foreach (ILineAxisView item in axisViews)
			{
				List<IAxisTickLabelView> majorTickLabelViews = item._majorTickLabelViews();
                if (majorTickLabelViews.Count == 0)
                {
                    continue;
                }
                if (item.getLabelPosition() == Position.None)
                {
                    continue;
                }
                if (item.getViewPosition() == Position.None)
                {
                    continue;
                }
                double? correctAngle = item._getCorrectAngle();
                double angle = correctAngle.HasValue ? correctAngle.Value : 0.0;
                int count = majorTickLabelViews.Count;
                bool reversed = item._scaleModel._getReversed();
                bool isNear = this.IsNearAxis((IAxisView)item);
                List<double> list = this.MeasureHorizontalAxis(item, (ISize)size, render);
                // The label area's width is the axis width and its height is the axis thickness
                // plus the other-side thickness, as measured again here.
                Size labelArea = new Size(size.width, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 0) + GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 1));
                // The label drawn nearest the left edge is the first tick, or the last tick when
                // the scale is reversed.
                IAxisTickLabelView axisTickLabelView = reversed ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, count - 1) : GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, 0);
                ISize labelSize = item._measureLabelSize(render, labelArea, axisTickLabelView);
                double startOverflow = 0.0;
                // Flat labels stick out by half their width. Vertical labels (±90° or beyond)
                // stick out by half their height. Tilted labels use either the sine of the angle
                // times the height or the cosine times the width, chosen by whether the angle's
                // sign matches IsNearAxis.
                if (angle == 0.0)
                {
                    startOverflow = labelSize.width / 2.0;
                }
                else if (angle >= 90.0 || angle <= -90.0)
                {
                    startOverflow = labelSize.height / 2.0;
                }
                else
                {
                    startOverflow = (angle > 0.0) == isNear ? (Math.sin(_Util.degree2Rad(Math.abs(angle))) * labelSize.height) : (Math.cos(_Util.degree2Rad(Math.abs(angle))) * labelSize.width);
                }
                // The tick's pixel position depends on the ranges set by the latest UpdateRects.
                // Room already present between the tick and the outer left edge is subtracted.
                // Example: an overflow of 30 with the tick 10 pixels inside the edge needs 20.
                double? tickPosition = item._scaleModel._value(axisTickLabelView.tick);
                if (tickPosition.HasValue)
                {
                    startOverflow -= tickPosition.Value - outerRect.left;
                }
                // A negative result, meaning the label already fits, is still passed to Math.b
                // together with the running left value.
                left = Math.b(left, startOverflow);
                if (reversed)
                {
                    axisTickLabelView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, 0);
                }
                else
                {
                    axisTickLabelView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, count - 1);
                }
                labelSize = item._measureLabelSize(render, labelArea, axisTickLabelView);
                // The same angle cases apply at the right end, but the sine and cosine terms are
                // swapped compared with the start label.
                double endOverflow = angle == 0.0 ? (labelSize.width / 2.0) : ((angle >= 90.0 || angle <= -90.0) ? (labelSize.height / 2.0) : (((angle > 0.0) == isNear) ? (Math.cos(_Util.degree2Rad(Math.abs(angle))) * labelSize.width) : (Math.sin(_Util.degree2Rad(Math.abs(angle))) * labelSize.height)));
                tickPosition = item._scaleModel._value(axisTickLabelView.tick);
                if (tickPosition.HasValue)
                {
                    // Subtracts the gap between the tick and the outer right edge, as was done on
                    // the left.
                    endOverflow -= outerRect.right - tickPosition.Value;
                }
                right = Math.b(right, endOverflow);
            }
            padding._left = Math.b(left, padding._left);
            padding._right = Math.b(right, padding._right);
        }

		/// <summary>
		/// Mirrors CalculateHorizontalPadding for vertical axes. The first pass adds up the left
		/// and right thicknesses. The optional second pass measures how far the end labels reach
		/// above and below outerRect, where the start label sits at the bottom because vertical
		/// ranges run bottom to top.
		/// </summary>
		private void CalculateVerticalPadding(IRender render, List<ILineAxisView> axisViews, ILineAxisView crossAxis, IRectangle bounds, IRectangle outerRect, IRectangle innerRect, _Padding padding, bool includeLabelOverflow) {
			// The width is the full bounds width, used to work out suggested and forced widths.
			// The height is the inner height the scale spans.
			Size size = new Size(bounds.width, innerRect.height);
            double left = 0.0;
            double right = 0.0;
            foreach (ILineAxisView item in axisViews)
            {
                List<double> sizes = this.MeasureVerticalAxis(item, (ISize)size, render);
                double thickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(sizes, 0);
                double otherSideThickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(sizes, 1);
                Position viewPosition = item.getViewPosition();
                Position labelPosition = item.getLabelPosition();
                bool hasOtherSide = item._hasOtherSide();
                double axisLeft = 0.0;
                double axisRight = 0.0;
                // Axes that cross inside the plot take no left or right edge space. A null cross
                // axis makes every Left or Right axis reserve its thickness.
                if (!this.IsCrossingInside(item, crossAxis))
                {
                    if (viewPosition == Position.Left)
                    {
                        axisLeft = thickness;
                    }
                    else if (viewPosition == Position.Right)
                    {
                        axisRight = thickness;
                    }
                }
                if (hasOtherSide && viewPosition != Position.None)
                {
                    if (labelPosition == Position.Left)
                    {
                        axisLeft = Math.b(otherSideThickness, axisLeft);
                    }
                    else if (labelPosition == Position.Right)
                    {
                        axisRight = Math.b(otherSideThickness, axisRight);
                    }
                }
                // Axes on the same side stack here as well. Each side's sum is then combined with
                // the existing padding through Math.b.
                left += axisLeft;
                right += axisRight;
            }
            padding._left = Math.b(left, padding._left);
            padding._right = Math.b(right, padding._right);
            if (!includeLabelOverflow)
            {
                return;
            }
            double top = 0.0;
            double bottom = 0.0;
			foreach (ILineAxisView item in axisViews)
			{
				List<IAxisTickLabelView> majorTickLabelViews = item._majorTickLabelViews();
                if (majorTickLabelViews.Count == 0)
                {
                    continue;
                }
                if (item.getLabelPosition() == Position.None)
                {
                    continue;
                }
				if (item.getViewPosition() == Position.None)
				{
					continue;
				}
                double? correctAngle = item._getCorrectAngle();
                double angle = correctAngle.HasValue ? correctAngle.Value : 0.0;
                int count = majorTickLabelViews.Count;
                bool reversed = item._scaleModel._getReversed();
                bool isNear = this.IsNearAxis((IAxisView)item);
                List<double> list = this.MeasureVerticalAxis(item, (ISize)size, render);
                // The label area's width is the axis thickness plus the other-side thickness, and
                // its height is the inner height.
                Size labelArea = new Size(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 0) + GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 1), size.height);
                // The label at the bottom end is the first tick, or the last tick when the scale
                // is reversed.
                IAxisTickLabelView axisTickLabelView = reversed ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, count - 1) : GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, 0);
                ISize labelSize = item._measureLabelSize(render, labelArea, axisTickLabelView);
                double startOverflow = 0.0;
                // For a vertical axis, flat labels stick out vertically by half their height and
                // ±90° labels by half their width. The sine and cosine choice for tilted labels is
                // the reverse of the horizontal case.
                if (angle == 0.0)
                {
                    startOverflow = labelSize.height / 2.0;
                }
                else if (angle >= 90.0 || angle <= -90.0)
                {
                    startOverflow = labelSize.width / 2.0;
                }
                else
                {
                    startOverflow = (angle > 0.0) == isNear ? (Math.cos(_Util.degree2Rad(Math.abs(angle))) * labelSize.height) : (Math.sin(_Util.degree2Rad(Math.abs(angle))) * labelSize.width);
                }
                double? tickPosition = item._scaleModel._value(axisTickLabelView.tick);
                if (tickPosition.HasValue)
                {
                    // Subtracts the room between the tick and the outer bottom edge. A tick 12
                    // pixels above the bottom reduces an overflow of 15 to 3.
                    startOverflow -= outerRect.bottom - tickPosition.Value;
                }
                // The start overflow is combined into bottom, and the end overflow below goes into
                // top.
                bottom = Math.b(startOverflow, bottom);
                if (reversed)
                {
                    axisTickLabelView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, 0);
                }
                else
                {
                    axisTickLabelView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IAxisTickLabelView>(majorTickLabelViews, count - 1);
                }
                labelSize = item._measureLabelSize(render, labelArea, axisTickLabelView);
                // The top-end label uses the same angle cases with the sine and cosine terms
                // swapped.
                double endOverflow = angle == 0.0 ? (labelSize.height / 2.0) : ((angle >= 90.0 || angle <= -90.0) ? (labelSize.width / 2.0) : (((angle > 0.0) == isNear) ? (Math.sin(_Util.degree2Rad(Math.abs(angle))) * labelSize.width) : (Math.cos(_Util.degree2Rad(Math.abs(angle))) * labelSize.height)));
                tickPosition = item._scaleModel._value(axisTickLabelView.tick);
                if (tickPosition.HasValue)
                {
                    // Subtracts the gap between the tick and the outer top edge.
                    endOverflow -= tickPosition.Value - outerRect.top;
                }
                top = Math.b(top, endOverflow);
            }
            padding._top = Math.b(top, padding._top);
            padding._bottom = Math.b(bottom, padding._bottom);
        }

		/// <summary>
		/// Places one horizontal axis. It measures the axis again, builds its rectangle across the
		/// inner width, and sets its vertical position either from the cross axis's pixel for the
		/// axis origin or from the outer rectangle edges. It then calls the axis's own layout, with
		/// the context temporarily carrying the content and other-side rectangles.
		/// </summary>
		private void LayoutHorizontalAxis(IRender render, IRenderContext context, ILineAxisView axisView, IRectangle bounds, IRectangle outerRect, IRectangle innerRect, ILineAxisView crossAxis) {
            Size size = new Size(innerRect.width, bounds.height);
            List<double> list = this.MeasureHorizontalAxis(axisView, (ISize)size, render);
            double thickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 0);
            double otherSideThickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 1);
            double? actualOrigin = axisView._getAcutalOrigin();
            Position viewPosition = axisView.getViewPosition();
            Position labelPosition = axisView.getLabelPosition();
            bool hasOtherSide = axisView._hasOtherSide();
            double? originPosition = default(double?);
            // The origin pixel is available only when the axis has an origin and a cross axis
            // exists. It is computed even when IsCrossingInside would say the origin sits on an
            // edge.
            if (actualOrigin.HasValue && crossAxis != null)
            {
                originPosition = crossAxis._scaleModel._value(actualOrigin);
            }
            // The top is set below. If the view position is neither Top nor Bottom, it stays at 0.
            Rect axisRect = new Rect(innerRect.left, 0.0, innerRect.width, thickness);
            Rect otherSideRect = hasOtherSide ? new Rect(innerRect.left, 0.0, innerRect.width, otherSideThickness) : null;
            // Example: the cross scale maps the origin to pixel 300 and the thickness is 20. A Top
            // axis then gets top 280 and sits just above the crossing line, while a Bottom axis
            // gets top 300.
            if (originPosition.HasValue)
            {
                double value = originPosition.Value;
                if (viewPosition == Position.Top)
                {
                    axisRect.top = value - thickness;
                }
                else if (viewPosition == Position.Bottom)
                {
                    axisRect.top = value;
                }
            }
            else if (viewPosition == Position.Top)
            {
                // Without an origin pixel, a Top axis sits just above outerRect and a Bottom axis
                // starts at its lower edge, which is the space the padding pass reserved.
                axisRect.top = outerRect.top - thickness;
            }
            else if (viewPosition == Position.Bottom)
            {
                axisRect.top = outerRect.bottom;
            }
            // Other-side labels are always placed just outside the outer edge given by the label
            // position, whatever the origin is.
            if (otherSideRect != null)
            {
                if (labelPosition == Position.Top)
                {
                    otherSideRect.top = outerRect.top - otherSideThickness;
                }
                else if (labelPosition == Position.Bottom)
                {
                    otherSideRect.top = outerRect.bottom;
                }
            }
            // The content rectangle uses the inner left, top and width with the outer height. It
            // is set only for the duration of the axis's _layout call and cleared afterwards, so
            // later users of the shared context do not see it.
            context._lineCartesianCoordinateSystemContent = new Rect(innerRect.left, innerRect.top, innerRect.width, outerRect.height);
            // _otherSideRect is likewise set only around the _layout call and reset to null right
            // after.
            if (hasOtherSide)
            {
                context._otherSideRect = otherSideRect;
                axisView._layout(render, axisRect, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, axisRect, context);
            }
            context._lineCartesianCoordinateSystemContent = null;
        }

		/// <summary>
		/// Mirrors LayoutHorizontalAxis for a vertical axis. The horizontal position comes from the
		/// cross axis's pixel for the origin or from the outer left and right edges, and other-side
		/// labels sit just outside outerRect.
		/// </summary>
		private void LayoutVerticalAxis(IRender render, IRenderContext context, ILineAxisView axisView, IRectangle bounds, IRectangle outerRect, IRectangle innerRect, ILineAxisView crossAxis) {
            Size size = new Size(bounds.width, innerRect.height);
            List<double> list = this.MeasureVerticalAxis(axisView, (ISize)size, render);
            double thickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 0);
            double otherSideThickness = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<double>(list, 1);
            double? actualOrigin = axisView._getAcutalOrigin();
            Position viewPosition = axisView.getViewPosition();
            Position labelPosition = axisView.getLabelPosition();
            bool hasOtherSide = axisView._hasOtherSide();
            double? originPosition = default(double?);
            if (actualOrigin.HasValue)
            {
                if (crossAxis != null)
                {
                    originPosition = crossAxis._scaleModel._value(actualOrigin);
                }
            }
            // The rectangle passes innerRect.height as its width and the thickness as its height,
            // the same length-by-thickness shape as the horizontal case. Only left is adjusted
            // afterwards.
            Rect axisRect = new Rect(0.0, innerRect.top, innerRect.height, thickness);
            Rect otherSideRect = hasOtherSide ? new Rect(0.0, innerRect.top, innerRect.height, otherSideThickness) : null;
            if (originPosition.HasValue)
            {
                double value = originPosition.Value;
                // Example: an origin pixel of 120 with thickness 30 places a Left axis at 90 and a
                // Right axis at 120.
                if (viewPosition == Position.Left)
                {
                    axisRect.left = value - thickness;
                }
                else if (viewPosition == Position.Right)
                {
                    axisRect.left = value;
                }
            }
            else if (viewPosition == Position.Left)
            {
                axisRect.left = outerRect.left - thickness;
            }
            else if (viewPosition == Position.Right)
            {
                axisRect.left = outerRect.right;
            }
            if (otherSideRect != null)
            {
                if (labelPosition == Position.Left)
                {
                    otherSideRect.left = outerRect.left - otherSideThickness;
                }
                else if (labelPosition == Position.Right)
                {
                    otherSideRect.left = outerRect.right;
                }
            }
            // The content rectangle pairs the outer width with the inner top and height. It is
            // cleared once _layout returns.
            context._lineCartesianCoordinateSystemContent = new Rect(innerRect.left, innerRect.top, outerRect.width, innerRect.height);
            if (otherSideRect != null)
            {
                context._otherSideRect = otherSideRect;
                axisView._layout(render, axisRect, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, axisRect, context);
            }
            context._lineCartesianCoordinateSystemContent = null;
        }

		/// <summary>
		/// Entry point. It returns null for views that are not Cartesian. Otherwise it returns the
		/// inner and outer rectangles, both already shrunk by the option padding and the axis
		/// padding, after every axis has been laid out.
		/// </summary>
		public ICoordinateSystemLayoutResult _layoutCoordinateSystem(IRender render, IRectangle rectangle, IRenderContext context, ICoordinateSystemView coordinateSystemView) {
            if (coordinateSystemView is ICartesianCoordinateSystemView)
            {
                // Two independent clones are made so the caller's rectangle is never changed.
                // outerRect becomes the padded plot area, and innerRect is the possibly scrolled
                // area that the scales span.
                IRectangle outerRect = rectangle.clone();
                IRectangle innerRect = rectangle.clone();
                ICartesianCoordinateSystemView cartesianView = coordinateSystemView as ICartesianCoordinateSystemView;
                List<ILineAxisView> horizontalAxisViews = GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<ILineAxisView>(cartesianView._getHorizontalAxisViews());
                List<ILineAxisView> verticalAxisViews = GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<ILineAxisView>(cartesianView._getVerticalAxisViews());
                _Padding padding = this.ResolvePadding(rectangle, layoutOption.padding);
                // Applies the option padding first. The axis padding below is then taken off this
                // already reduced outerRect, and the scales get the initial ranges that the
                // measurement passes read.
                this.UpdateRects(cartesianView, outerRect, innerRect, padding);
                _Padding axisPadding = new _Padding(0.0, 0.0, 0.0, 0.0);
                // With only horizontal axes, no cross axis is given, so each axis reserves edge
                // space. Label overflow is counted only when the first horizontal axis uses a
                // value scale.
                if (verticalAxisViews.Count == 0)
                {
                    if (horizontalAxisViews.Count != 0)
                    {
                        if (!this.IsValueScale(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0)))
                        {
                            this.CalculateHorizontalPadding(render, horizontalAxisViews, null, rectangle, outerRect, innerRect, axisPadding, false);
                        }
                        else
                        {
                            this.CalculateHorizontalPadding(render, horizontalAxisViews, null, rectangle, outerRect, innerRect, axisPadding, true);
                        }
                        this.UpdateRects(cartesianView, outerRect, innerRect, axisPadding);
                    }
                }
                else if (horizontalAxisViews.Count == 0)
                {
                    // With only vertical axes, label overflow is always counted.
                    this.CalculateVerticalPadding(render, verticalAxisViews, null, rectangle, outerRect, innerRect, axisPadding, true);
                    this.UpdateRects(cartesianView, outerRect, innerRect, axisPadding);
                }
                else
                {
                    // When both kinds of axis exist, the vertical padding is first applied to a
                    // throwaway copy. This narrows innerRect and resets the scale ranges before
                    // the horizontal pass measures its labels and ticks. Applying it to outerRect
                    // here would take the vertical padding off twice.
                    IRectangle trialRect = outerRect.clone();
                    // Only the first horizontal axis serves as the cross axis for every vertical
                    // one, and the vertical axes' first entry does the same for the horizontal
                    // pass.
                    this.CalculateVerticalPadding(render, verticalAxisViews, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0), rectangle, outerRect, innerRect, axisPadding, true);
                    this.UpdateRects(cartesianView, trialRect, innerRect, axisPadding);
                    if (!this.IsValueScale(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0)))
                    {
                        this.CalculateHorizontalPadding(render, horizontalAxisViews, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(verticalAxisViews, 0), rectangle, trialRect, innerRect, axisPadding, false);
                    }
                    else
                    {
                        this.CalculateHorizontalPadding(render, horizontalAxisViews, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(verticalAxisViews, 0), rectangle, trialRect, innerRect, axisPadding, true);
                    }
                    // The combined axis padding is applied once to the outer rectangle as it stood
                    // after the option padding. This final call also sets the scale ranges used
                    // for drawing.
                    this.UpdateRects(cartesianView, outerRect, innerRect, axisPadding);
                }
                // Vertical axes are laid out before horizontal ones. Each uses the first axis of
                // the other orientation to find its origin pixel.
                foreach (ILineAxisView current in verticalAxisViews)
                {
                    this.LayoutVerticalAxis(render, context, current, rectangle, outerRect, innerRect, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0));
                }
                foreach (ILineAxisView current2 in horizontalAxisViews)
                {
                    this.LayoutHorizontalAxis(render, context, current2, rectangle, outerRect, innerRect, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILineAxisView>(verticalAxisViews, 0));
                }
                // Both rectangles carry every change made above: outerRect is the padded plot area
                // and innerRect is the area the scales were ranged over.
                return new _CoordinateSystemLayoutResult(innerRect, outerRect);
            }
            return null;
        }
    }
}
