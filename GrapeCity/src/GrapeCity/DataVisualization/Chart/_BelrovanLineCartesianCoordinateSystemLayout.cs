/*
 * Lays out a cartesian chart's plot area and its line axes inside an outer rectangle. The layout
 * entry clones the outer rectangle into a view rectangle and a scale rectangle and insets them by
 * the configured padding. It then measures the axes to grow a shared padding object, which
 * reserves room for axis label bands and for tick labels that hang past the plot ends. After each
 * padding pass the view and scale rectangles are recomputed and written into every axis scale as
 * its pixel range, and the next pass relies on that range when it converts tick values to
 * positions. Finally each axis is placed in its own band and lays itself out, and the scale and
 * view rectangles are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Keeps no per-layout state besides the option; every rectangle and padding object used by a
    /// layout is created inside the layout call.
    /// </summary>
    public class _BelrovanLineCartesianCoordinateSystemLayout : ICoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Layout option whose padding is read at the start of each layout to inset the whole grid
        /// before any axis is measured.
        /// </summary>
        readonly GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption _layoutOption;

        public _BelrovanLineCartesianCoordinateSystemLayout(GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption layoutOption)
        {
            this._layoutOption = layoutOption;
        }

        /// <summary>
        /// True only when the axis is at the Near position and its labels are not at Far. The
        /// result picks the trig term used for rotated labels, and when only horizontal axes exist
        /// it also decides whether the tick overhang pass runs.
        /// </summary>
        private bool _axisOnOtherSide(IAxisView axisView)
        {
            if (axisView._position() == AxisPosition.Near && axisView._labels() != AxisPosition.Far)
            {
                return true;
            }
            return false;
        }

        // 矩形与留白之间的运算
        private _Padding _rectangleWithPadding(IRectangle rectangle, GrapeCity.DataVisualization.Options.IPaddingOption padding)
        {
            // A null option yields all-zero padding.
            _Padding result = new _Padding(0, 0, 0, 0);

            if (padding == null)
            {
                return result;
            }

            // Percentage sides scale by the rectangle: left and right by its width, top and bottom
            // by its height. With a width of 400, a left value of 0.05 gives 20. Any other type
            // uses the value as pixels.
            result._left = padding.left.type == ValueOptionType.Percentage ? rectangle.width * padding.left.value : padding.left.value;
            result._top = padding.top.type == ValueOptionType.Percentage ? rectangle.height * padding.top.value : padding.top.value;
            result._right = padding.right.type == ValueOptionType.Percentage ? rectangle.width * padding.right.value : padding.right.value;
            result._bottom = padding.bottom.type == ValueOptionType.Percentage ? rectangle.height * padding.bottom.value : padding.bottom.value;
            return result;
        }

        /// <summary>
        /// Writes bottom then top as the scale's pixel range, so the scale minimum maps to the
        /// lower edge; the flag chooses between the scale's two range setters.
        /// </summary>
        private void _setAxisViewScaleRange(ILineAxisView axisView, IRectangle rectangle, bool setActualRange)
        {
            if (setActualRange)
            {
                axisView._scaleModel._setRange(new List<double>() { rectangle.bottom, rectangle.top });
            }
            else
            {
                axisView._scaleModel._internalSetRange(new List<double>() { rectangle.bottom, rectangle.top });
            }
        }

        /// <summary>
        /// Same as above but writes left then right, so the minimum maps to the left edge.
        /// </summary>
        private void _setVerticalAxisViewScaleRange(ILineAxisView axisView, IRectangle rectangle, bool setActualRange)
        {
            if (setActualRange)
            {
                axisView._scaleModel._setRange(new List<double>() { rectangle.left, rectangle.right });
            }
            else
            {
                axisView._scaleModel._internalSetRange(new List<double>() { rectangle.left, rectangle.right });
            }
        }
        /// <summary>
        /// Vertical axis views get the bottom-to-top range and horizontal axis views the
        /// left-to-right range.
        /// </summary>
        private void _setAxisViewScaleRange(ICartesianCoordinateSystemView coordinate, IRectangle rectangle, bool setActualRange)
        {
            foreach (ILineAxisView axisView in coordinate._getVerticalAxisViews())
            {
                this._setAxisViewScaleRange(axisView, rectangle, setActualRange);
            }
            foreach (ILineAxisView axisView in coordinate._getHorizontalAxisViews())
            {
                this._setVerticalAxisViewScaleRange(axisView, rectangle, setActualRange);
            }
        }

        /// <summary>
        /// Insets the rectangle in place by the padding, so each call shrinks it further from where
        /// the last one left it.
        /// </summary>
        private void _adjustRectangleToView(IRectangle rectangle, _Padding padding)
        {
            var x = rectangle.left + padding._left;
            var y = rectangle.top + padding._top;
            var width = rectangle.width - padding._left - padding._right;
            var height = rectangle.height - padding._top - padding._bottom;

            // When left and right padding overlap, the width collapses to zero at the midpoint of
            // the two inset edges. For a rectangle from 10 to 110 with padding 80 and 60, x is 90
            // and width is -40, so x becomes 90 - 20 = 70 and width becomes 0.
            if (width < 0)
            {
                //reset for safty
                x -= -(width / 2);
                width = 0;
            }
            // The same collapse applies vertically when top and bottom padding exceed the height.
            if (height < 0)
            {
                //reset for safty
                y -= -(height / 2);
                height = 0;
            }
            rectangle.left = x;
            rectangle.top = y;
            rectangle.width = width;
            rectangle.height = height;
        }


        /// <summary>
        /// Every padding pass ends here. It shrinks the view rectangle in place, rebuilds the scale
        /// rectangle from it, and pushes the scale rectangle into all axis scales with the
        /// actual-range setter. The scale rectangle is fully overwritten, so it reflects only the
        /// latest call.
        /// </summary>
        private void _checkVeiwSize(ICartesianCoordinateSystemView coordinateSystemView, IRectangle viewRectangle, IRectangle originRectangle, _Padding padding)
        {
            //根据viewSize计算真正要展示区域的大小，并设置到scale上
            this._adjustRectangleToView(viewRectangle, padding);
            // When scrolling is possible, the scale rectangle keeps the view's top-left corner,
            // but its size is the view size divided by the view-size factors. A view width of 300
            // with a horizontal factor of 0.5 gives a scale width of 600.
            if (coordinateSystemView._canScroll())
            {
                originRectangle.left = viewRectangle.left;
                originRectangle.top = viewRectangle.top;
                originRectangle.width = viewRectangle.width / coordinateSystemView._horizontalViewSize;
                originRectangle.height = viewRectangle.height / coordinateSystemView._verticalViewSize;
            }
            else
            {
                // Without scrolling the scale rectangle matches the view rectangle exactly.
                originRectangle.left = viewRectangle.left;
                originRectangle.top = viewRectangle.top;
                originRectangle.width = viewRectangle.width;
                originRectangle.height = viewRectangle.height;
            }
            // The overhang passes convert ticks to pixels through these ranges, so the ranges must
            // be set before those passes run.
            this._setAxisViewScaleRange(coordinateSystemView, originRectangle, true);
        }

        /// <summary>
        /// Returns true for linear, percentage, logarithmic and date scales and false for every
        /// other scale type.
        /// </summary>
        private bool _isPercentageOrLinearAxis(ILineAxisView axisView)
        {
            switch (axisView._getScaleType())
            {
                case ValueScaleType.Linear:
                case ValueScaleType.Percentage:
                case ValueScaleType.Logarithmic:
                    return true;
                case ValueScaleType.Date:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns two values: the height of the axis's main band, and the height of the label band
        /// on its other side. The second stays 0 unless the axis reports an other side.
        /// </summary>
        private List<double> _getVerticalAxisAvalibleSize(ILineAxisView axisView, ISize size, IRender render)
        {
            //用来获取纵向轴实际高度
            double labelHeight = 0;
            double hiddenTickHeight = 0;
            double suggestHeight = axisView._getSuggestHeight(size.height);
            // Measured with the full width but only the axis's suggested share of the height.
            IAxisViewMetricsResult info = axisView._measure(render, new Size(size.width, suggestHeight));

            // With an other side, the main band holds only the lines and the label height goes
            // into the second value; otherwise the whole measured height counts. Either way the
            // main band is capped at the suggested height.
            if (axisView._hasOtherSide())
            {
                labelHeight = info._linesSize.height > suggestHeight ? suggestHeight : info._linesSize.height;
                hiddenTickHeight = info._lablesSize.height;
            }
            else
            {
                labelHeight = info.Size.height > suggestHeight ? suggestHeight : info.Size.height;
            }

            //强制高度优先
            double? forceHeight = axisView._getForceHeight(size.height);
            // A forced height replaces the measured one, and the maximum is checked afterwards. A
            // forced 80 with a maximum of 60 therefore ends at 60.
            if (forceHeight != null)
            {
                labelHeight = (double)forceHeight;
            }
            double? maxHeight = axisView._getForceMaxHeight(size.height);
            if (maxHeight != null && labelHeight > maxHeight)
            {
                labelHeight = (double)maxHeight;
            }

            return new List<double> { labelHeight, hiddenTickHeight };
        }

        /// <summary>
        /// Counterpart for axes that take room at the left or right. It measures with the suggested
        /// width and the full height, then clamps the height fields of the metrics against the
        /// suggested width. It returns the main band first and the other-side band second.
        /// </summary>
        private List<double> _getHorizontalAxisAvalibleSize(ILineAxisView axisView, ISize size, IRender render)
        {
            double labelWidth = 0;
            double hiddenTickWidth = 0;
            double suggestWidth = axisView._getSuggestWidth(size.width);
            IAxisViewMetricsResult info = axisView._measure(render, new Size(suggestWidth, size.height));

            if (axisView._hasOtherSide())
            {
                labelWidth = info._linesSize.height > suggestWidth ? suggestWidth : info._linesSize.height;
                hiddenTickWidth = info._lablesSize.height;
            }
            else
            {
                labelWidth = info.Size.height > suggestWidth ? suggestWidth : info.Size.height;
            }

            // As with heights, a forced width overrides the measurement and the maximum width caps
            // whatever results.
            double? forceWidth = axisView._getForceWidth(size.width);
            if (forceWidth != null)
            {
                labelWidth = (double)forceWidth;
            }
            double? maxWidth = axisView._getForceMaxWidth(size.width);
            if (maxWidth != null && labelWidth > maxWidth)
            {
                labelWidth = (double)maxWidth;
            }

            return new List<double> { labelWidth, hiddenTickWidth };
        }

        /// <summary>
        /// Decides whether the axis's label band is left out of the edge padding. It returns false,
        /// so the band counts, when there is no reference axis, no origin, or no minimum or maximum
        /// on the reference scale. It also returns false when a Near axis has its origin at the
        /// reference minimum or a Far axis has it at the reference maximum. Any other origin counts
        /// as crossing the plot and returns true.
        /// </summary>
        private bool _isSameAxisPosition(ILineAxisView axisView, ILineAxisView compareAxisView)
        {
            if (compareAxisView == null)
            {
                return false;
            }
            var origin = axisView._getAcutalOrigin();
            if (origin == null)
            {
                return false;
            }
            // The reference scale's minimum and maximum are compared directly with the origin
            // value, not with pixel positions.
            var tickRange = compareAxisView._scaleModel._minimum;
            var tickOrigin = compareAxisView._scaleModel._maximum;
            if (tickRange == null || tickOrigin == null)
            {
                return false;
            }

            if (origin == tickRange && axisView._position() == AxisPosition.Near)
            {
                return false;
            }
            if (origin == tickOrigin && axisView._position() == AxisPosition.Far)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Grows top and bottom padding for the axes passed in, which the caller supplies as the
        /// horizontal ones. When the flag is set, it then grows left and right padding so the first
        /// and last tick labels fit. Axes stack: their top heights add up, and so do their bottom
        /// heights.
        /// </summary>
        private void _layoutVerticalAxisView(IRender render, List<ILineAxisView> axisViews, ILineAxisView otherSideAxisView, IRectangle rect, IRectangle contentRc, IRectangle scaleRc, _Padding padding, bool setActualRange)
        {
            //自动求取所有LineAxisView上下的buffer值
            Size suggestSize = new Size(scaleRc.width, rect.height);

            double labelTopHeight = 0;
            double labelBottomHeight = 0;
            foreach (var lineAxisView in axisViews)
            {
                var sizes = this._getVerticalAxisAvalibleSize(lineAxisView, suggestSize, render);
                double labelSize = sizes[0];
                double otherSideSize = sizes[1];
                var position = lineAxisView.getViewPosition();
                var labelPosition = lineAxisView.getLabelPosition();
                bool axisHasOtherSide = lineAxisView._hasOtherSide();
                double topHeight = 0;
                double bottomHeight = 0;
                // A band counts toward an edge only when the axis is not placed across the plot by
                // its origin; an axis crossing the middle adds no main band here.
                if (!this._isSameAxisPosition(lineAxisView, otherSideAxisView))
                {
                    if (position == GrapeCity.DataVisualization.Options.Position.Top)
                    {
                        topHeight = labelSize;
                    }
                    else if (position == GrapeCity.DataVisualization.Options.Position.Bottom)
                    {
                        bottomHeight = labelSize;
                    }
                }
                // The other-side label band is merged with what already sits on that edge by
                // taking the larger value, not the sum.
                if (axisHasOtherSide && position != GrapeCity.DataVisualization.Options.Position.None)
                {
                    if (labelPosition == GrapeCity.DataVisualization.Options.Position.Top)
                    {
                        topHeight = Math.Max(otherSideSize, topHeight);
                    }
                    else if (labelPosition == GrapeCity.DataVisualization.Options.Position.Bottom)
                    {
                        bottomHeight = Math.Max(otherSideSize, bottomHeight);
                    }
                }
                labelTopHeight += topHeight;
                labelBottomHeight += bottomHeight;
            }
            // The totals can only raise the existing padding, never lower it.
            padding._top = Math.Max(labelTopHeight, padding._top);
            padding._bottom = Math.Max(labelBottomHeight, padding._bottom);

            // Without the flag only the bands are reserved and the label overhang at the ends is
            // not measured.
            if (!setActualRange)
            {
                return;
            }

            //接下来把所有tick应该分配的位置算出来
            foreach (var lineAxisView in axisViews)
            {
                // Axes with no major tick labels, hidden labels or a hidden position are skipped,
                // which also keeps the first and last index lookups below in range.
                var labelViews = lineAxisView._majorTickLabelViews();
                if (labelViews.Count == 0)
                    continue;
                if (lineAxisView.getLabelPosition() == GrapeCity.DataVisualization.Options.Position.None)
                    continue;
                if (lineAxisView.getViewPosition() == GrapeCity.DataVisualization.Options.Position.None)
                    continue;
                var correctAngle = lineAxisView._getCorrectAngle();
                double rotateAngle;
                if (correctAngle != null)
                {
                    rotateAngle = (double)correctAngle;
                }
                else
                {
                    rotateAngle = 0;
                }


                var realAngle = rotateAngle;
                var reversed = lineAxisView._scaleModel._getReversed();
                // This flag comes from the position and label settings, not from the other-side
                // query used in the first loop.
                bool hasOtherSide = this._axisOnOtherSide(lineAxisView);

                var result = this._getVerticalAxisAvalibleSize(lineAxisView, suggestSize, render);
                // Labels are measured in a box as tall as the main band plus the other-side band.
                var realSize = new Size(suggestSize.width, result[0] + result[1]);
                // On a reversed scale the last label sits at the start, so the start and end
                // labels swap.
                var tickLabelView = reversed ? labelViews[labelViews.Count - 1] : labelViews[0];
                var sizeResult = lineAxisView._measureLabelSize(render, realSize, tickLabelView);
                // The start overhang is how far the first label reaches along the axis. It is half
                // the label's width when unrotated and half its height at 90 degrees or beyond.
                // Otherwise it is sine times height or cosine times width, depending on whether
                // the angle's sign matches the flag. At 30 degrees without the flag, a label 60
                // wide gives cos 30° × 60 ≈ 52.
                double offset = 0;
                // 旋转后 轴需要倾斜的偏移
                if (realAngle == 0)
                {
                    // 处于同一个角度的情况下
                    offset = sizeResult.width / 2;
                }
                else if (realAngle >= 90 || realAngle <= -90)
                {
                    offset = sizeResult.height / 2;
                }
                else
                {
                    if (realAngle > 0 == hasOtherSide)
                    {
                        offset = Math.sin(_Util.degree2Rad(Math.abs(realAngle))) * sizeResult.height;
                    }
                    else
                    {
                        offset = Math.cos(_Util.degree2Rad(Math.abs(realAngle))) * sizeResult.width;
                    }
                }

                var valueInCoord = lineAxisView._scaleModel._value(tickLabelView.tick);
                // If the tick has no pixel position, the full overhang is kept.
                if (valueInCoord != null)
                {
                    // The distance from the content's left edge to the tick is subtracted, so only
                    // the part that sticks out counts. An overhang of 40 for a tick 30 inside the
                    // edge leaves 10.
                    offset = offset - ((double)valueInCoord - contentRc.left);
                }

                // 从轴坐标原点减掉偏移量（始端为正，末端为负）
                padding._left = Math.Max(offset, padding._left);

                // The end label follows the same angle rules with sine and cosine swapped, and its
                // slack is measured from the content's right edge.
                var endTickLabelView = reversed ? labelViews[0] : labelViews[labelViews.Count - 1];
                var endSizeResult = lineAxisView._measureLabelSize(render, realSize, endTickLabelView);
                double endOffset = 0;
                if (realAngle == 0)
                {
                    endOffset = endSizeResult.width / 2;
                }
                else if (realAngle >= 90 || realAngle <= -90)
                {
                    endOffset = endSizeResult.height / 2;
                }
                else
                {
                    if (realAngle > 0 == hasOtherSide)
                    {
                        endOffset = Math.cos(_Util.degree2Rad(Math.abs(realAngle))) * endSizeResult.width;
                    }
                    else
                    {
                        endOffset = Math.sin(_Util.degree2Rad(Math.abs(realAngle))) * endSizeResult.height;
                    }
                }

                var endValueInCoord = lineAxisView._scaleModel._value(endTickLabelView.tick);
                if (endValueInCoord != null)
                {
                    endOffset = endOffset - (contentRc.right - (double)endValueInCoord);
                }
                // A label that fits inside the plot gives a negative value, which the maximum
                // discards because axis padding starts at zero.
                padding._right = Math.Max(endOffset, padding._right);
            }
        }

        /// <summary>
        /// Mirror of the pass above for the axes the caller supplies as vertical. Band widths stack
        /// into left and right padding, and when the flag is set, the first and last tick labels
        /// raise bottom and top padding.
        /// </summary>
        private void _layoutHorizontalAxisView(IRender render, List<ILineAxisView> axisViews, ILineAxisView otherSideAxisView, IRectangle rect, IRectangle contentRc, IRectangle scaleRc, _Padding padding, bool setActualRange)
        {
            //自动求取所有LineAxisView上下的buffer值
            Size suggestSize = new Size(rect.width, scaleRc.height);

            double labelLeftWidth = 0;
            double labelRightWidth = 0;
            foreach (var lineAxisView in axisViews)
            {
                var sizes = this._getHorizontalAxisAvalibleSize(lineAxisView, suggestSize, render);
                double labelSize = sizes[0];
                double otherSideSize = sizes[1];
                var position = lineAxisView.getViewPosition();
                var labelPosition = lineAxisView.getLabelPosition();
                bool axisHasOtherSide = lineAxisView._hasOtherSide();
                double leftWidth = 0;
                double rightWidth = 0;
                // Same edge rule as the top and bottom pass: an axis crossing the plot at its
                // origin adds no main band width.
                if (!this._isSameAxisPosition(lineAxisView, otherSideAxisView))
                {
                    if (position == GrapeCity.DataVisualization.Options.Position.Left)
                    {
                        leftWidth = labelSize;
                    }
                    else if (position == GrapeCity.DataVisualization.Options.Position.Right)
                    {
                        rightWidth = labelSize;
                    }
                }
                if (axisHasOtherSide && position != GrapeCity.DataVisualization.Options.Position.None)
                {
                    if (labelPosition == GrapeCity.DataVisualization.Options.Position.Left)
                    {
                        leftWidth = Math.Max(otherSideSize, leftWidth);
                    }
                    else if (labelPosition == GrapeCity.DataVisualization.Options.Position.Right)
                    {
                        rightWidth = Math.Max(otherSideSize, rightWidth);
                    }
                }
                labelLeftWidth += leftWidth;
                labelRightWidth += rightWidth;
            }
            padding._left = Math.Max(labelLeftWidth, padding._left);
            padding._right = Math.Max(labelRightWidth, padding._right);

            if (!setActualRange)
            {
                return;
            }

            foreach (var lineAxisView in axisViews)
            {
                var labelViews = lineAxisView._majorTickLabelViews();
                if (labelViews.Count == 0)
                    continue;
                if (lineAxisView.getLabelPosition() == GrapeCity.DataVisualization.Options.Position.None)
                    continue;
                if (lineAxisView.getViewPosition() == GrapeCity.DataVisualization.Options.Position.None)
                    continue;

                var correctAngle = lineAxisView._getCorrectAngle();
                double rotateAngle;
                if (correctAngle != null)
                {
                    rotateAngle = (double)correctAngle;
                }
                else
                {
                    rotateAngle = 0;
                }

                var realAngle = rotateAngle;
                var reversed = lineAxisView._scaleModel._getReversed();
                bool hasOtherSide = this._axisOnOtherSide(lineAxisView);
                var result = this._getHorizontalAxisAvalibleSize(lineAxisView, suggestSize, render);
                // Labels are measured in a box as wide as the main and other-side bands together.
                var realSize = new Size(result[0] + result[1], suggestSize.height);
                var tickLabelView = reversed ? labelViews[labelViews.Count - 1] : labelViews[0];
                var sizeResult = lineAxisView._measureLabelSize(render, realSize, tickLabelView);
                // Here the unrotated overhang is half the label's height, and at 90 degrees or
                // more it is half its width. In the rotated case a matching sign gives cosine
                // times height and a mismatch gives sine times width.
                double offset = 0;
                // 旋转后 轴需要倾斜的偏移
                if (realAngle == 0)
                {
                    // 处于同一个角度的情况下
                    offset = sizeResult.height / 2;
                }
                else if (realAngle >= 90 || realAngle <= -90)
                {
                    offset = sizeResult.width / 2;
                }
                else
                {
                    if (realAngle > 0 == hasOtherSide)
                    {
                        offset = Math.cos(_Util.degree2Rad(Math.abs(realAngle))) * sizeResult.height;
                    }
                    else
                    {
                        offset = Math.sin(_Util.degree2Rad(Math.abs(realAngle))) * sizeResult.width;
                    }
                }

                var valueInCoord = lineAxisView._scaleModel._value(tickLabelView.tick);
                if (valueInCoord != null)
                {
                    // The start of this scale is the content bottom, because vertical ranges run
                    // bottom to top; the tick's distance above the bottom is subtracted.
                    offset = offset - (contentRc.bottom - (double)valueInCoord);
                }

                // 从轴坐标原点减掉偏移量（始端为正，末端为负）
                padding._bottom = Math.Max(offset, padding._bottom);

                // The end label sits toward the top and uses sine times width or cosine times
                // height.
                var endTickLabelView = reversed ? labelViews[0] : labelViews[labelViews.Count - 1];
                var endSizeResult = lineAxisView._measureLabelSize(render, realSize, endTickLabelView);
                double endOffset = 0;
                if (realAngle == 0)
                {
                    endOffset = endSizeResult.height / 2;
                }
                else if (realAngle >= 90 || realAngle <= -90)
                {
                    endOffset = endSizeResult.width / 2;
                }
                else
                {
                    if (realAngle > 0 == hasOtherSide)
                    {
                        endOffset = Math.sin(_Util.degree2Rad(Math.abs(realAngle))) * endSizeResult.width;
                    }
                    else
                    {
                        endOffset = Math.cos(_Util.degree2Rad(Math.abs(realAngle))) * endSizeResult.height;
                    }
                }

                var endValueInCoord = lineAxisView._scaleModel._value(endTickLabelView.tick);
                if (endValueInCoord != null)
                {
                    // Slack for the end label is the tick's distance below the content top.
                    endOffset = endOffset - ((double)endValueInCoord - contentRc.top);
                }
                padding._top = Math.Max(endOffset, padding._top);
            }
        }

        /// <summary>
        /// Places one vertical axis and lets it lay itself out. The band widths come from the width
        /// measurement, with the main band first and the other-side band second.
        /// </summary>
        private void _layoutVerticalAxisView(IRender render, IRenderContext context, ILineAxisView axisView, IRectangle rectangle, IRectangle viewContentRect, IRectangle scaleRc, ILineAxisView otherSideAxisView)
        {
            Rect axisRc;
            //用来获取纵向轴实际宽度
            double labelLeftWidth = 0;
            double labelRightWidth = 0;

            {
                var suggestSize = new Size(rectangle.width, scaleRc.height);
                var result = this._getHorizontalAxisAvalibleSize(axisView, suggestSize, render);
                labelLeftWidth = result[0];
                labelRightWidth = result[1];
            }

            {
                var origin = axisView._getAcutalOrigin();
                var position = axisView.getViewPosition();
                var labelPosition = axisView.getLabelPosition();
                var hasOtherSide = axisView._hasOtherSide();
                double? offsetRef = null;
                // When the axis has an origin and a reference horizontal axis exists, the origin
                // is converted to an x pixel on that axis's scale, so the band follows that line
                // instead of the plot edge.
                if (origin != null && otherSideAxisView != null)
                {
                    offsetRef = otherSideAxisView._scaleModel._value(origin);
                }
                // The Rect constructor arguments are ordered here as left, top, width, height. The
                // axis band is as tall as the scale and as wide as the measured label space.
                axisRc = new Rect(0, scaleRc.top, labelLeftWidth, scaleRc.height);
                Rect otherSideRect = hasOtherSide ? new Rect(0, scaleRc.top, labelRightWidth, scaleRc.height) : null;
                // A left axis ends at the reference line and a right axis starts at it; any other
                // position leaves the band at x 0.
                if (offsetRef != null)
                {
                    //参考坐标轴定位
                    if (position == GrapeCity.DataVisualization.Options.Position.Left)
                    {
                        axisRc.left = (double)offsetRef - labelLeftWidth;
                    }
                    else if (position == GrapeCity.DataVisualization.Options.Position.Right)
                    {
                        axisRc.left = (double)offsetRef;
                    }
                }
                else
                {
                    // Without a reference line, a left band sits just outside the content's left
                    // edge and a right band starts at its right edge.
                    if (position == GrapeCity.DataVisualization.Options.Position.Left)
                    {
                        axisRc.left = viewContentRect.left - labelLeftWidth;
                    }
                    else if (position == GrapeCity.DataVisualization.Options.Position.Right)
                    {
                        axisRc.left = viewContentRect.right;
                    }
                }
                // The other-side band always attaches to a content edge chosen by the label
                // position, never to the reference line.
                if (otherSideRect != null)
                {
                    if (labelPosition == GrapeCity.DataVisualization.Options.Position.Left)
                    {
                        otherSideRect.left = viewContentRect.left - labelRightWidth;
                    }
                    else if (labelPosition == GrapeCity.DataVisualization.Options.Position.Right)
                    {
                        otherSideRect.left = viewContentRect.right;
                    }
                }

                // 留给坐标系绘图
                context._lineCartesianCoordinateSystemContent = new Rect(scaleRc.left, scaleRc.top, viewContentRect.width, scaleRc.height);

                // The content rectangle set just above uses the scale's left, top and height with
                // the view's width. It and the other-side rectangle reach the axis only through
                // the shared context, and only while its layout call runs.
                if (hasOtherSide)
                {
                    context._otherSideRect = otherSideRect;
                    axisView._layout(render, axisRc, context);
                    context._otherSideRect = null;
                }
                else
                {
                    axisView._layout(render, axisRc, context);
                }
                // Cleared so the next axis laid out through this context starts without this
                // axis's content rectangle.
                context._lineCartesianCoordinateSystemContent = null;
            }
        }

        /// <summary>
        /// Horizontal counterpart. The band heights come from the height measurement, with the main
        /// band first and the other-side band second, and the band is placed vertically.
        /// </summary>
        private void _layoutHorizontalAxisView(IRender render, IRenderContext context, ILineAxisView axisView, IRectangle rectangle, IRectangle viewContentRect, IRectangle scaleRc, ILineAxisView otherSideAxisView)
        {
            Rect axisRc;
            Rect otherSideAxisRc = null;
            //用来获取横向轴实际高度
            {
                var suggestSize = new Size(scaleRc.width, rectangle.height);
                var result = this._getVerticalAxisAvalibleSize(axisView, suggestSize, render);
                double labelWidth = result[0];
                double labelHeight = result[1];

                var origin = axisView._getAcutalOrigin();
                var axisPositon = axisView.getViewPosition();
                var labelPositon = axisView.getLabelPosition();

                var hasOtherSide = axisView._hasOtherSide();

                double? actualAxisOriginRef = null;
                // The origin becomes a y pixel on the reference vertical axis's scale.
                if (origin != null && otherSideAxisView != null)
                {
                    actualAxisOriginRef = otherSideAxisView._scaleModel._value(origin);
                }

                axisRc = new Rect(scaleRc.left, 0, scaleRc.width, labelWidth);
                otherSideAxisRc = hasOtherSide ? new Rect(scaleRc.left, 0, scaleRc.width, labelHeight) : null;
                // A top axis ends at the reference line and a bottom axis starts at it; other
                // positions leave the band at y 0.
                if (actualAxisOriginRef != null)
                {
                    if (axisPositon == GrapeCity.DataVisualization.Options.Position.Top)
                    {
                        axisRc.top = (double)actualAxisOriginRef - labelWidth;
                    }
                    else if (axisPositon == GrapeCity.DataVisualization.Options.Position.Bottom)
                    {
                        axisRc.top = (double)actualAxisOriginRef;
                    }
                }
                else
                {
                    if (axisPositon == GrapeCity.DataVisualization.Options.Position.Top)
                    {
                        axisRc.top = viewContentRect.top - labelWidth;
                    }
                    else if (axisPositon == GrapeCity.DataVisualization.Options.Position.Bottom)
                    {
                        axisRc.top = viewContentRect.bottom;
                    }
                }

                // As for vertical axes, the other-side band attaches to the content top or bottom
                // according to the label position.
                if (otherSideAxisRc != null)
                {
                    if (labelPositon == GrapeCity.DataVisualization.Options.Position.Top)
                    {
                        otherSideAxisRc.top = viewContentRect.top - labelHeight;
                    }
                    else if (labelPositon == GrapeCity.DataVisualization.Options.Position.Bottom)
                    {
                        otherSideAxisRc.top = viewContentRect.bottom;
                    }
                }

                // 留给坐标系
                context._lineCartesianCoordinateSystemContent = new Rect(scaleRc.left, scaleRc.top, scaleRc.width, viewContentRect.height);

                // Here the content rectangle takes the scale's left, top and width with the view's
                // height. The other-side rectangle is set only around this axis's layout call and
                // then reset, as is the content rectangle.
                if (hasOtherSide)
                {
                    context._otherSideRect = otherSideAxisRc;
                    axisView._layout(render, axisRc, context);
                    context._otherSideRect = null;
                }
                else
                {
                    axisView._layout(render, axisRc, context);
                }
                context._lineCartesianCoordinateSystemContent = null;
            }
        }


        /// <summary>
        /// Returns null unless the view is cartesian. Otherwise it runs one or two padding passes
        /// depending on which axis kinds exist, then places every axis.
        /// </summary>
        public ICoordinateSystemLayoutResult _layoutCoordinateSystem(IRender render, IRectangle rectangle, IRenderContext context, ICoordinateSystemView coordinateSystemView)
        {
            IRectangle viewRectangle;
            IRectangle scaleRectagle;
            ICartesianCoordinateSystemView coordinateSystem;

            var horizontalAxisViews = new List<ILineAxisView>();
            var verticalAxisViews = new List<ILineAxisView>();

            _Padding origanlPadding;
            IRectangle rectWithPadding;
            if (coordinateSystemView is ICartesianCoordinateSystemView)
            {
                // Both working rectangles start as clones of the outer rectangle, which is still
                // passed on as the outer bounds for measuring.
                viewRectangle = rectangle.clone();
                scaleRectagle = rectangle.clone();
                coordinateSystem = coordinateSystemView as ICartesianCoordinateSystemView;
                horizontalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystem._getHorizontalAxisViews());
                verticalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystem._getVerticalAxisViews());

                // 整个grid视图留白
                origanlPadding = _rectangleWithPadding(rectangle, this._layoutOption.padding);
                // The configured padding is resolved against the outer rectangle and applied
                // first, so all axis padding is measured inside it.
                this._checkVeiwSize(coordinateSystem, viewRectangle, scaleRectagle, origanlPadding);
                // Axis padding starts at zero and is only raised by the passes below, each of
                // which takes maxima.
                _Padding axisPadding = new _Padding(0, 0, 0, 0);

                // With only horizontal axes, the overhang part of the pass runs only when the
                // first horizontal axis is Near with labels not Far.
                if (verticalAxisViews.Count == 0)
                {
                    if (horizontalAxisViews.Count != 0)
                    {
                        this._layoutVerticalAxisView(render, horizontalAxisViews, null, rectangle, viewRectangle, scaleRectagle, axisPadding, this._axisOnOtherSide(horizontalAxisViews[0]));
                        this._checkVeiwSize(coordinateSystem, viewRectangle, scaleRectagle, axisPadding);
                    }
                }
                else if (horizontalAxisViews.Count == 0)
                {
                    // With only vertical axes, the overhang part always runs.
                    this._layoutHorizontalAxisView(render, verticalAxisViews, null, rectangle, viewRectangle, scaleRectagle, axisPadding, true);
                    this._checkVeiwSize(coordinateSystem, viewRectangle, scaleRectagle, axisPadding);
                }
                else
                {
                    // With both kinds, a copy of the padded view rectangle takes the first shrink,
                    // so the vertical-axis padding kept in the shared object is not subtracted
                    // from the real view rectangle twice. The horizontal axes then measure their
                    // overhang against that narrowed copy. The last call applies the accumulated
                    // padding once to the real view rectangle and resets all scale ranges.
                    rectWithPadding = viewRectangle.clone();
                    // Vertical axes go first, with the first horizontal axis as the reference for
                    // deciding whether a band sits at an edge.
                    this._layoutHorizontalAxisView(render, verticalAxisViews, horizontalAxisViews[0], rectangle, viewRectangle, scaleRectagle, axisPadding, true);
                    this._checkVeiwSize(coordinateSystem, rectWithPadding, scaleRectagle, axisPadding);
                    this._layoutVerticalAxisView(render, horizontalAxisViews, verticalAxisViews[0], rectangle, rectWithPadding, scaleRectagle, axisPadding, this._axisOnOtherSide(horizontalAxisViews[0]));
                    this._checkVeiwSize(coordinateSystem, viewRectangle, scaleRectagle, axisPadding);
                }
            }
            else
            {
                return null;
            }

            // Each axis is placed against the final rectangles, with the first axis of the other
            // orientation as its reference line.
            foreach (var verticalAxis in verticalAxisViews)
            {
                this._layoutVerticalAxisView(render, context, verticalAxis, rectangle, viewRectangle, scaleRectagle, ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0));
            }
            foreach (var horizontalAxis in horizontalAxisViews)
            {
                this._layoutHorizontalAxisView(render, context, horizontalAxis, rectangle, viewRectangle, scaleRectagle, ArrayExtension.get<ILineAxisView>(verticalAxisViews, 0));
            }
            // Scale rectangle first, then view rectangle; they differ in size only when scrolling
            // applied the view-size factors.
            return new _CoordinateSystemLayoutResult(scaleRectagle, viewRectangle);
        }
    }
}
