/*
 * Measures and positions the tick labels of a chart axis. _measure finds the largest label through
 * _calculateMaxLabelSize and grows it into the bounding box of the label rotated by the axis
 * angle. _layout measures every label again, then places each one at its tick's scaled coordinate,
 * picking an anchor from the axis orientation, its near or far side and the label alignment
 * option. _labelsOverflowSize splits the axis length evenly among the labels to get the space each
 * may wrap or overflow into. The measuring and layout entry points apply label text styles between
 * render.beginTransform and render.restoreTransform.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Has no fields. Every result comes from the axis, the label views and the render passed in,
    /// so one instance can serve any number of axes.
    /// </summary>
    public class _DefaultTickLabelLayoutPolicy : ITickLabelLayoutPolicy
    {
        /// <summary>
        /// Returns the largest width and the largest height over all labels, taken separately, so
        /// the two can come from different labels. An empty list gives 0 by 0. The axis angle, or 0
        /// when there is none, is passed to _labelsOverflowSize as its angle argument.
        /// </summary>
        public virtual ISize _calculateMaxLabelSize(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {

            var collisionPadding = default(double);
            var labelAngle = default(double?);
            var maxLabelViewOverflowWidth = default(double);
            var padding = this._getPadding(axis);
            // The padding across the axis is what _labelsOverflowSize removes from the label
            // space, for example 4 above and 4 below gives 8 on a horizontal axis.
            if (_isHorizontal(axis))
            {
                collisionPadding = padding.top + padding.bottom;
            }
            else
            {
                collisionPadding = padding.left + padding.right;
            }
            labelAngle = axis._getCorrectAngle();

            maxLabelViewOverflowWidth = labelAngle.HasValue ? labelAngle.Value : 0.0;
            var size = new Size(0.0, 0.0);
            foreach (var labelView in labels)
            {
                ISize overFlowSize = null;
                labelView._setAutoOverflow(axis._autoOverflow);

                // Clip labels keep a null overflow size, so they are measured with no limit.
                if (labelView._textOverflow() != TextOverflow.Clip)
                {
                    overFlowSize = _labelsOverflowSize(axis, axisLabelLayoutPolicy, render, suggestedSize, labelView, labels.Count, maxLabelViewOverflowWidth);
                    // A null result means a Wrap label could not wrap into its share. It then gets
                    // the whole suggested size less the cross padding, for example 600 by 40 with
                    // 8 of padding gives 600 by 32.
                    if (overFlowSize == null)
                    {
                        overFlowSize = suggestedSize.clone();
                        overFlowSize.height -= collisionPadding;
                    }
                }

                var _size = labelView._measure(render, overFlowSize)._size;
                if (size.width < _size.width)
                {
                    size.width = _size.width;
                }
                if (size.height < _size.height)
                {
                    size.height = _size.height;
                }
            }
            return size;
        }
        /// <summary>
        /// Measures one label the way _layout would. It divides the space by the count of all major
        /// tick labels. A label that is not among them gets 0 by 0. Unlike _calculateMaxLabelSize,
        /// a null overflow size is passed to _measure as it is, with no fallback.
        /// </summary>
        public ISize _calculateLabelSize(IAxisView axis, IAxisTickLabelView label, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {

            ISize overflowSize = null;
            var labelAngle = default(double?);
            var maxLabelViewOverflowWidth = default(double);
            var labelViews = axis._majorTickLabelViews();
            // This check comes before beginTransform, so the early return leaves no transform
            // open.
            if (!(labelViews.indexOf(label) != -1))
            {
                return new Size(0.0, 0.0);
            }


            render.beginTransform();

            // textStyle is applied first and labelStyle second, the same order _layout uses.
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);


            overflowSize = null;

            labelAngle = axis._getCorrectAngle();

            maxLabelViewOverflowWidth = labelAngle.HasValue ? labelAngle.Value : 0.0;

            label._setAutoOverflow(axis._autoOverflow);

            if (label._textOverflow() != TextOverflow.Clip)
            {
                overflowSize = _labelsOverflowSize(axis, axisLabelLayoutPolicy, render, suggestedSize, label, labelViews.Count, maxLabelViewOverflowWidth);
            }

            var labelMeasureSize = label._measure(render, overflowSize)._size;

            render.restoreTransform();

            return labelMeasureSize;
        }
        /// <summary>
        /// Returns the room the labels need: the largest label size, rotated by the axis angle.
        /// Only labelStyle is applied here, not textStyle.
        /// </summary>
        public virtual ISize _measure(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {

            var size = default(ISize);
            var angle = default(double);
            var width = default(double);
            var height = default(double);


            render.beginTransform();

            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);
            // On a vertical axis the width and height are swapped, so the suggested width runs
            // along the axis in both orientations.
            if (!_isHorizontal(axis))
            {
                suggestedSize = new Size(suggestedSize.height, suggestedSize.width);
            }

            size = _calculateMaxLabelSize(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);

            var labelAngle = axis._getCorrectAngle();

            angle = labelAngle.HasValue ? labelAngle.Value : 0.0;
            width = size.width;
            height = size.height;

            // The rotated bounding box of a w by h box is w·|cos|+h·|sin| wide and w·|sin|+h·|cos|
            // tall. At 30° a 40 by 10 label needs about 39.6 by 28.7.
            if (angle != 0)
            {
                var angleRadians = angle * PI / 180;
                width = size.width * abs(cos(angleRadians)) + size.height * abs(sin(angleRadians));
                height = size.width * abs(sin(angleRadians)) + size.height * abs(cos(angleRadians));
            }

            var value = new Size(width, height);

            render.restoreTransform();

            return value;
        }
        /// <summary>
        /// Works in two passes. The first measures every label and keeps the largest text width and
        /// height. The second uses them to size the label band on vertical axes and gives each
        /// label its rotated shape, text location, angle and layout rectangle.
        /// </summary>
        public virtual void _layout(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, IRectangle rectangle, IRenderContext context)
        {

            var angle = default(double);
            var sumOfTextWidth = default(double);
            var sumOfTextHeight = default(double);
            var padding = default(IMargin);
            var isHorizontalAxis = default(bool);
            var isNearAxis = default(bool);
            var labelAngle = default(double?);
            var degree = default(double);


            render.beginTransform();

            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);

            labelAngle = axis._getCorrectAngle();

            angle = labelAngle.HasValue ? labelAngle.Value : 0.0;
            isHorizontalAxis = _isHorizontal(axis);
            padding = _getPadding(axis);
            isNearAxis = _isNear(axis);
            sumOfTextWidth = 0.0;
            sumOfTextHeight = 0.0;

            foreach (var labelView in labels)
            {
                // The labels setting belongs to the axis, so None skips every label here, and the
                // second pass then places them with a 0 by 0 size.
                if (axis._labels() == AxisPosition.None)
                {
                    continue;
                }
                labelView._setAutoOverflow(axis._autoOverflow);
                // Overflow size comes from the full layout rectangle. A Clip label gets null from
                // _labelsOverflowSize and is measured with no limit.
                var overFlowSize = _labelsOverflowSize(axis, axisLabelLayoutPolicy, render, rectangle.size, labelView, labels.Count, angle);
                labelView._measure(render, overFlowSize);
                var renderTextSize = labelView._textView()._getMeasureInfo()._size;

                // These hold the largest width and height seen, not totals.
                sumOfTextWidth = max(renderTextSize.width, sumOfTextWidth);
                sumOfTextHeight = max(renderTextSize.height, sumOfTextHeight);
            }

            // degree holds radians for the _RectangleShape helpers. angle stays in degrees for the
            // local _from*ConnectingPoint methods.
            degree = _Util.degree2Rad(angle);

            // The padding on the axis-facing side is removed: right for a near axis, left
            // otherwise.
            var availableWidth = isNearAxis ? rectangle.width - padding.right : rectangle.width - padding.left;
            // This is the rotated width of the largest label, capped to the space left. With 50 by
            // 12 at 0° in an 80 wide rectangle with 4 right padding, it is min(76, 50) = 50. Only
            // vertical axes use it.
            sumOfTextWidth = min(availableWidth, sumOfTextWidth * cos(abs(degree)) + sumOfTextHeight * sin(abs(degree)));

            foreach (var labelView in labels)
            {
                ISize labelSize;
                if (axis._labels() == AxisPosition.None)
                {
                    labelSize = new Size(0.0, 0.0);
                }
                else
                {
                    labelSize = labelView._textView()._getMeasureInfo()._size;
                }

                // The tick is mapped to a pixel coordinate along the axis. A missing or NaN
                // coordinate hides the label and skips its layout.
                var tick = axis._scaleModel._value(labelView.tick);

                if (isHorizontalAxis)
                {
                    if (!tick.HasValue || Functions.isNaN(tick))
                    {
                        labelView._visible = false;
                        continue;
                    }

                    var labelPosition = new Point(tick.Value, 0.0);
                    // Near labels hang from the top edge plus top padding, because a top
                    // connecting point puts the rectangle below y. Far labels sit on the bottom
                    // edge less bottom padding.
                    if (isNearAxis)
                    {
                        labelPosition.y = rectangle.top + padding.top;
                        // The rotated shape and the layout rectangle are built from the same
                        // connecting point, one with radians and one with degrees.
                        labelView._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(labelPosition, labelSize, degree));
                        labelView._setTextLocation(labelPosition);
                        labelView._setTextAngle(angle);
                        labelView._layout(render, _fromTopConnectingPoint(labelPosition, labelSize, angle), context);
                    }
                    else
                    {
                        labelPosition.y = rectangle.bottom - padding.bottom;
                        labelView._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(labelPosition, labelSize, degree));
                        labelView._setTextLocation(labelPosition);
                        labelView._setTextAngle(angle);
                        labelView._layout(render, _fromBottomConnectingPoint(labelPosition, labelSize, angle), context);
                    }
                }
                else
                {
                    if (!tick.HasValue || Functions.isNaN(tick))
                    {
                        labelView._visible = false;
                        continue;
                    }

                    Rect textRectangle;
                    // The text band is sumOfTextWidth wide and spans the full height. On a near
                    // axis it ends right padding short of the right edge; otherwise it starts left
                    // padding in from the left edge.
                    if (isNearAxis)
                    {
                        textRectangle = new Rect(rectangle.right - padding.right - sumOfTextWidth, rectangle.top, sumOfTextWidth, rectangle.height);
                    }
                    else
                    {
                        textRectangle = new Rect(rectangle.left + padding.left, rectangle.top, sumOfTextWidth, rectangle.height);
                    }
                    var halign = axis._getDefinition()._option.labelAlignment;
                    var labelPosition = new Point(0.0, tick.Value);

                    // With no alignment option, near labels anchor on the band's right edge and
                    // extend left, and far labels anchor on its left edge. The continue below
                    // skips the clipping step, so clipping is only set when an alignment is given.
                    if (!halign.HasValue)
                    {
                        if (isNearAxis)
                        {
                            labelPosition.x = textRectangle.right;
                            labelView._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(labelPosition.clone(), labelSize, degree));
                            labelView._setTextLocation(labelPosition.clone());
                            labelView._setTextAngle(angle);
                            labelView._layout(render, _fromRightConnectingPoint(labelPosition.clone(), labelSize, angle), context);
                        }
                        else
                        {
                            labelPosition.x = textRectangle.left;
                            labelView._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(labelPosition.clone(), labelSize, degree));
                            labelView._setTextLocation(labelPosition.clone());
                            labelView._setTextAngle(angle);
                            labelView._layout(render, _fromLeftConnectingPoint(labelPosition.clone(), labelSize, angle), context);
                        }
                        continue;
                    }

                    switch (halign.Value)
                    {
                        case HAlign.Left:
                            {
                                labelPosition.x = textRectangle.left;
                                labelView._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(labelPosition.clone(), labelSize, degree));
                                labelView._setTextLocation(labelPosition.clone());
                                labelView._setTextAngle(angle);
                                labelView._layout(render, _fromLeftConnectingPoint(labelPosition.clone(), labelSize, angle), context);
                                break;
                            }
                        case HAlign.Center:
                            {
                                // Center puts the label's middle on the band's center line. Both
                                // the rotated shape and the layout rectangle are centered on that
                                // point.
                                labelPosition.x = textRectangle.center.x;
                                labelView._setRotatedRectangle(new _RectangleShape(labelPosition.x, labelPosition.y, labelSize.width, labelSize.height, degree));
                                labelView._setTextLocation(labelPosition.clone());
                                labelView._setTextAngle(angle);
                                labelView._layout(render, new Rect(labelPosition.x - labelSize.width / 2, labelPosition.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                                break;
                            }
                        case HAlign.Right:
                            {
                                labelPosition.x = textRectangle.right;
                                labelView._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(labelPosition.clone(), labelSize, degree));
                                labelView._setTextLocation(labelPosition.clone());
                                labelView._setTextAngle(angle);
                                labelView._layout(render, _fromRightConnectingPoint(labelPosition.clone(), labelSize, angle), context);
                                break;
                            }
                    }

                    // Any earlier clipping is cleared first. A Clip label whose rotated bounds are
                    // wider than the whole layout rectangle is clipped to the rectangle's
                    // horizontal extent over the label's own vertical span.
                    if (labelView is ILineAxisLabelView lineLabelView)
                    {
                        lineLabelView._setClipping(null);
                        if (labelView._textOverflow() == TextOverflow.Clip)
                        {
                            var boundRectangle = labelView._getRotatedRectangle().getBoundRectangle();
                            if (boundRectangle.width > rectangle.width)
                            {
                                var clipping = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, boundRectangle.top, rectangle.width, boundRectangle.height);
                                lineLabelView._setClipping(clipping);
                            }
                        }
                    }
                }
            }
            render.restoreTransform();
        }

        /// <summary>
        /// A labels setting of Far always gives false. Any other setting defers to whether the axis
        /// itself is placed Near.
        /// </summary>
        protected bool _isNear(IAxisView axis)
        {
            if (axis._labels() == AxisPosition.Far)
            {
                return false;
            }
            return axis._position() == AxisPosition.Near;
        }

        protected bool _isHorizontal(IAxisView axis)
        {
            return axis._getDefinition()._orientation == Orientation.Horizontal;
        }

        /// <summary>
        /// With no padding option, all four sides get the definition's default label padding.
        /// Otherwise each side comes from the option, and any side left unset is 0.
        /// </summary>
        protected IMargin _getPadding(IAxisView axis)
        {

            var top = default(double);
            var right = default(double);
            var bottom = default(double);
            var left = default(double);
            var labelStylePadding = default(IPaddingOption);
            labelStylePadding = axis._getDefinition()._option.labelStyle.padding;

            if (labelStylePadding == null)
            {
                var defaultLabelPadding = axis._getDefinition()._getDefaultLabelPadding();
                return new _Margin(defaultLabelPadding, defaultLabelPadding, defaultLabelPadding, defaultLabelPadding);
            }

            if (labelStylePadding.left != null)
            {
                left = labelStylePadding.left.value;
            }
            if (labelStylePadding.top != null)
            {
                top = labelStylePadding.top.value;
            }
            if (labelStylePadding.right != null)
            {
                right = labelStylePadding.right.value;
            }
            if (labelStylePadding.bottom != null)
            {
                bottom = labelStylePadding.bottom.value;
            }

            return new _Margin(left, top, right, bottom);
        }

        /// <summary>
        /// Gives each label an equal share of the axis length and the full cross size. Callers pass
        /// a vertical axis's size already swapped, so the swap here restores the on-screen frame.
        /// Any nonzero angle swaps the result, because a rotated label runs across the axis.
        /// </summary>
        private ISize _getLabelWrapSize(IAxisView axis, ISize baseSize, double labelViewsCount, double labelAngle)
        {
            var width = default(double);
            var height = default(double);
            if (_isHorizontal(axis))
            {
                // For example, 600 by 32 with 6 labels gives 100 by 32 at 0°, and 32 by 100 at
                // 45°.
                width = baseSize.width / labelViewsCount;
                height = baseSize.height;
            }
            else
            {
                width = baseSize.height;
                // For example, an inner size of 400 by 72 with 10 labels gives 72 wide and 40
                // tall.
                height = baseSize.width / labelViewsCount;
            }
            if (labelAngle == 0)
            {
                return new Size(width, height);
            }
            return new Size(height, width);
        }

        /// <summary>
        /// The connecting point is on the label's left side. At 0° the label is centered on it
        /// vertically. Positive angles below 90 put the bottom-left corner on the point, and
        /// negative angles above -90 put the top-left corner on it. At 90 or beyond it uses the
        /// bottom or top anchor with angle 0, which ends the mutual calls.
        /// </summary>
        protected IRectangle _fromLeftConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            // Angles within 0.01 degrees of zero count as unrotated.
            if (abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x, connectingPoint.y - size.height / 2, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return _fromBottomConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x, connectingPoint.y - size.height, size.width, size.height);
            }
            if (angle <= -90)
            {
                return _fromTopConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x, connectingPoint.y, size.width, size.height);
        }
        /// <summary>
        /// The mirror of the left anchor. 0° centers the label vertically with its right edge on
        /// the point. Positive angles put the top-right corner on the point, and negative ones the
        /// bottom-right. ±90 or beyond hands off to the top or bottom anchor at 0°.
        /// </summary>
        protected IRectangle _fromRightConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            if (abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height / 2, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return _fromTopConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x - size.width, connectingPoint.y, size.width, size.height);
            }
            if (angle <= -90)
            {
                return _fromBottomConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height, size.width, size.height);
        }

        /// <summary>
        /// At 0° the label is centered horizontally below the point. Positive angles put the
        /// top-left corner on the point, and negative ones the top-right. ±90 or beyond hands off
        /// to the left or right anchor at 0°.
        /// </summary>
        protected IRectangle _fromTopConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            if (abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - size.width / 2, connectingPoint.y, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return _fromLeftConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x, connectingPoint.y, size.width, size.height);
            }
            if (angle <= -90)
            {
                return _fromRightConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x - size.width, connectingPoint.y, size.width, size.height);
        }
        /// <summary>
        /// At 0° the label is centered horizontally above the point. Positive angles put the
        /// bottom-right corner on the point, and negative ones the bottom-left. ±90 or beyond hands
        /// off to the right or left anchor at 0°.
        /// </summary>
        protected IRectangle _fromBottomConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            if (abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - size.width / 2, connectingPoint.y - size.height, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return _fromRightConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height, size.width, size.height);
            }
            if (angle <= -90)
            {
                return _fromLeftConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x, connectingPoint.y - size.height, size.width, size.height);
        }
        /// <summary>
        /// Returns the box a label may overflow or wrap into, or null. Clip gives null. Wrap gives
        /// null when _canLabelWrap says the text cannot fit the share. Any other overflow mode
        /// always gets its share.
        /// </summary>
        protected ISize _labelsOverflowSize(IAxisView axis, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize baseSize, IAxisLabelView labelView, double labelViewsCount, double labelAngle)
        {

            ISize size = null;
            ISize innerBaseSize = null;
            var padding = _getPadding(axis);
            var isHorizontalAxis = _isHorizontal(axis);
            var axisLabelViewPadding = default(double);

            if (isHorizontalAxis)
            {
                axisLabelViewPadding = padding.top + padding.bottom;
            }
            else
            {
                axisLabelViewPadding = padding.left + padding.right;
            }
            size = null;

            if (labelView._textOverflow() == TextOverflow.Clip)
            {
                return size;
            }

            // The label is first measured with no limit, before its share is worked out and
            // tested.
            labelView._measure(render, null);

            if (isHorizontalAxis)
            {
                innerBaseSize = baseSize.clone();
            }
            else
            {
                // For a vertical axis the base size is swapped, so the padding below always comes
                // off the size across the axis. _getLabelWrapSize swaps it back.
                innerBaseSize = new Size(baseSize.height, baseSize.width);
            }
            innerBaseSize.height -= axisLabelViewPadding;
            size = this._getLabelWrapSize(axis, innerBaseSize, labelViewsCount, labelAngle);

            // Only Wrap labels must prove they fit. Other non-Clip modes get the share even if the
            // text is larger.
            if (labelView._textOverflow() != TextOverflow.Wrap)
            {
                return size;
            }
            if (labelView._canLabelWrap(axisLabelLayoutPolicy, render, size))
            {
                return size;
            }
            size = null;
            return size;
        }

    }
}
