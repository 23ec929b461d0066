/*
 * Sizes and places the tick labels of a chart axis, horizontal or vertical, with optional text
 * rotation and overflow handling. The measuring side (_measure, _calculateMaxLabelSize,
 * _calculateLabelSize) gets a space limit for each label from _labelsOverflowSize and reports the
 * largest label extent, turned into an axis-aligned box for rotated text, so the caller can
 * reserve room for the axis. _layout measures the labels again against the final rectangle. It
 * then anchors each label at the position its tick maps to, using the connecting-point helpers to
 * turn an anchor and an angle into a layout rectangle. _measure, _calculateLabelSize and _layout
 * apply the axis text style and then the label style between render.beginTransform and
 * restoreTransform, so every label is measured under those styles.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Default tick-label policy. Its measuring and placement methods are virtual, except
    /// _calculateLabelSize, so a subclass can replace either stage and still reuse the protected
    /// helpers for padding, side and anchoring.
    /// </summary>
    public class _DefaultTickLabelLayoutPolicy : ITickLabelLayoutPolicy
    {
        /// <summary>
        /// Returns the largest width and the largest height among the labels, each taken on its
        /// own, so the result may pair one label's width with another label's height. It applies no
        /// text style itself and relies on the caller, such as _measure, having set one up on
        /// render.
        /// </summary>
        public virtual ISize _calculateMaxLabelSize(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize) {
            IMargin padding = this._getPadding(axis);
            // Padding on the two sides across the axis: top and bottom for a horizontal axis, left
            // and right for a vertical one. It is taken off the fallback height below.
            double actualPaddingLengthForLabelSize;
            if (this._isHorizontal(axis))
            {
                actualPaddingLengthForLabelSize = padding.top + padding.bottom;
            }
            else {
                actualPaddingLengthForLabelSize = padding.left + padding.right;
            }
            var angle = axis._getCorrectAngle();
            var labelAngle = angle != null ? angle.Value : 0;
            var actualSize = new Size(0, 0);
            foreach (var label in labels)
            {
                ISize labelMaxSuggestedSize = null;
                // The axis's auto-overflow setting is pushed onto the label before the label's
                // overflow mode is read.
                label._setAutoOverflow(axis._autoOverflow);
                if (label._textOverflow() != TextOverflow.None)
                {
                    labelMaxSuggestedSize = this._labelsOverflowSize(axis, axisLabelLayoutPolicy, render, suggestedSize, label, labels.Count, labelAngle);
                    // Inside this branch a null result means a wrapping label that cannot wrap
                    // into its share. The label then gets the whole suggested size, less the
                    // cross-axis padding, instead of one label's share.
                    if (labelMaxSuggestedSize == null)
                    {
                        labelMaxSuggestedSize = suggestedSize.clone();
                        labelMaxSuggestedSize.height -= actualPaddingLengthForLabelSize;
                    }
                }
                // With overflow None the limit stays null, the same value _labelsOverflowSize uses
                // when no limit applies.
                ISize measuredSize = label._measure(render, labelMaxSuggestedSize).Size;
                if (actualSize.width < measuredSize.width) {
                    actualSize.width = measuredSize.width;
                }
                if (actualSize.height < measuredSize.height) {
                    actualSize.height = measuredSize.height;
                }
            }
            return actualSize;
        }
        public ISize _calculateLabelSize(IAxisView axis, IAxisTickLabelView label, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize) {
            // Labels that are not among the axis's major tick labels measure as zero. The count of
            // major labels is what divides the axis length in _labelsOverflowSize.
            var labels = axis._majorTickLabelViews();
            if (ArrayExtension.indexOf(labels, label) == -1)
            {
                return new Size(0, 0);
            }
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);
            ISize labelMaxSuggestedSize = null;
            var angle = axis._getCorrectAngle();
            var labelAngle = angle != null ? angle.Value : 0;
            label._setAutoOverflow(axis._autoOverflow);
            var textOverflow = label._textOverflow();
            if (textOverflow != TextOverflow.None)
            {
                // Unlike _calculateMaxLabelSize, a null result here (a wrap that does not fit) is
                // not replaced by a fallback size.
                labelMaxSuggestedSize = _labelsOverflowSize(axis, axisLabelLayoutPolicy, render, suggestedSize, label, labels.Count, labelAngle);
            }
            var measuredSize = label._measure(render, labelMaxSuggestedSize).Size;
            render.restoreTransform();
            return measuredSize;
        }
        public virtual ISize _measure(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize) {
            render.beginTransform();
            // Text style, then label style, are applied here, as in the other methods.
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);
            // For a vertical axis the suggested size is swapped so that its height runs across the
            // axis, which is the dimension _calculateMaxLabelSize takes padding from.
            if (!this._isHorizontal(axis))
            {
                suggestedSize = new Size(suggestedSize.height, suggestedSize.width);
            }
            ISize labelsSizes = this._calculateMaxLabelSize(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);
            var angle = axis._getCorrectAngle();
            // As in the other methods, a missing angle counts as 0.
            double labelAngle = angle != null ? angle.Value : 0;
            double width = labelsSizes.width;
            double height = labelsSizes.height;
            // A rotated label needs the axis-aligned box around its rotated rectangle. For 100 by
            // 20 at 30 degrees, width = 100·0.866 + 20·0.5 = 96.6 and height = 100·0.5 + 20·0.866
            // = 67.3. Absolute sine and cosine give the same box for +30 and -30.
            if (labelAngle != 0)
            {
                var rad = labelAngle * Math.PI / 180;
                height = labelsSizes.width * Math.abs(Math.sin(rad)) + labelsSizes.height * Math.abs(Math.cos(rad));
                width = labelsSizes.width * Math.abs(Math.cos(rad)) + labelsSizes.height * Math.abs(Math.sin(rad));
            }
            ISize size = new Size(width, height);
            render.restoreTransform();
            return size;
        }
        public virtual void _layout(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
            _OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);
            var angle = axis._getCorrectAngle();
            var labelAngle = angle != null ? angle.Value : 0;
            var isHorizontal = this._isHorizontal(axis);
            var padding = this._getPadding(axis);
            var isNear = this._isNear(axis);
            double maxWidth = 0;
            double maxHeight = 0;
            // First pass: measures each label against the final rectangle to find the widest and
            // the tallest text, which size the label column of a vertical axis below. If the axis
            // hides its labels, nothing is measured and both maxima stay 0.
            foreach (var label in labels)
            {
                if (axis._labels() == AxisPosition.None)
                {
                    continue;
                }
                label._setAutoOverflow(axis._autoOverflow);
                // The rectangle size goes in unswapped, because _labelsOverflowSize swaps it
                // itself for a vertical axis. A null result is passed straight to _measure.
                var labelMaxSuggestedSize = this._labelsOverflowSize(axis, axisLabelLayoutPolicy, render, rectangle.size, label, labels.Count, labelAngle);
                label._measure(render, labelMaxSuggestedSize);
                // The size is read back from the label's text view, and the second pass reads it
                // from there again as the label's bounds.
                var measuredSize = label._textView()._getMeasureInfo().Size;
                maxWidth = Math.Max(measuredSize.width, maxWidth);
                maxHeight = Math.Max(measuredSize.height, maxHeight);
            }
            var rad = _Util.degree2Rad(labelAngle);
            // The padding taken off is the one on the edge the column is placed against below:
            // right for a near axis, left for a far one.
            double availableWidth = isNear ? rectangle.width - padding.right : rectangle.width - padding.left;
            // maxWidth becomes the horizontal extent of the rotated box, capped at the available
            // width. For example, 60 by 14 stays 60 at 0 degrees and becomes 14 at 90 degrees.
            maxWidth = Math.Min(availableWidth, maxWidth * Math.cos(Math.abs(rad)) + maxHeight * Math.sin(Math.abs(rad)));
            foreach (var label in labels)
            {
                ISize bounds;
                // Second pass: each label is anchored where its tick maps on the scale. When the
                // axis hides labels, the bounds are a zero box.
                if (axis._labels() == AxisPosition.None)
                {
                    bounds = new Size(0, 0);
                }
                else
                {
                    bounds = label._textView()._getMeasureInfo().Size;
                }
                if (isHorizontal)
                {
                    var x = axis._scaleModel._value(label.tick);
                    // A tick with no mapped position, or a NaN one, hides its label, and none of
                    // the placement calls below run for it.
                    if (x == null || Functions.isNaN(x))
                    {
                        label._visible = false;
                        continue;
                    }
                    var p = new Point(x.Value, 0);
                    // Near horizontal axis: the anchor sits on the top edge inside the padding and
                    // the text hangs below it. Far axis: the anchor sits on the bottom edge and
                    // the text sits above it.
                    if (isNear)
                    {
                        p.y = rectangle.top + padding.top;
                        // The rotated shape takes the angle in radians, while this class's helpers
                        // take it in degrees. Both are built from the same anchor and the same
                        // unrotated bounds.
                        label._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(p, bounds, rad));
                        label._setTextLocation(p);
                        label._setTextAngle(labelAngle);
                        label._layout(render, this._fromTopConnectingPoint(p, bounds, labelAngle), context);
                    }
                    else
                    {
                        p.y = rectangle.bottom - padding.bottom;
                        label._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(p, bounds, rad));
                        label._setTextLocation(p);
                        label._setTextAngle(labelAngle);
                        label._layout(render, this._fromBottomConnectingPoint(p, bounds, labelAngle), context);
                    }
                }
                else
                {
                    var y = axis._scaleModel._value(label.tick);
                    if (y == null || Functions.isNaN(y))
                    {
                        label._visible = false;
                        continue;
                    }
                    Rect layoutRect;
                    // The column is maxWidth wide and spans the full height. For a near axis it
                    // sits against the right edge, inside the right padding; for a far axis it
                    // sits against the left edge, inside the left padding.
                    if (isNear)
                    {
                        layoutRect = new Rect(rectangle.right - padding.right - maxWidth, rectangle.top, maxWidth, rectangle.height);
                    }
                    else
                    {
                        layoutRect = new Rect(rectangle.left + padding.left, rectangle.top, maxWidth, rectangle.height);
                    }
                    var alignment = axis._getDefinition()._option.labelAlignment;
                    var p = new Point(0, y.Value);
                    // With no alignment set, labels attach at the column's right edge for a near
                    // axis and at its left edge for a far one. The clipping step further down is
                    // then skipped.
                    if (alignment == null)
                    {
                        if (isNear)
                        {
                            p.x = layoutRect.right;
                            label._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(p.clone(), bounds, rad));
                            label._setTextLocation(p.clone());
                            label._setTextAngle(labelAngle);
                            label._layout(render, this._fromRightConnectingPoint(p.clone(), bounds, labelAngle), context);
                        }
                        else
                        {
                            p.x = layoutRect.left;
                            label._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(p.clone(), bounds, rad));
                            label._setTextLocation(p.clone());
                            label._setTextAngle(labelAngle);
                            label._layout(render, this._fromLeftConnectingPoint(p.clone(), bounds, labelAngle), context);
                        }
                        continue;
                    }
                    // An explicit alignment overrides the side. Left and Right attach the label at
                    // that column edge, and Center puts the label's middle on the column's centre.
                    switch (alignment.Value)
                    {
                        case HAlign.Left:
                            p.x = layoutRect.left;
                            label._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(p.clone(), bounds, rad));
                            label._setTextLocation(p.clone());
                            label._setTextAngle(labelAngle);
                            label._layout(render, this._fromLeftConnectingPoint(p.clone(), bounds, labelAngle), context);
                            break;
                        case HAlign.Center:
                            p.x = layoutRect.center.x;
                            label._setRotatedRectangle(new _RectangleShape(p.x, p.y, bounds.width, bounds.height, rad));
                            label._setTextLocation(p.clone());
                            label._setTextAngle(labelAngle);
                            // The layout rectangle is the unrotated bounds centred on the anchor,
                            // matching the rotated shape built around the same point.
                            label._layout(render, new Rect(p.x - bounds.width / 2, p.y - bounds.height / 2, bounds.width, bounds.height), context);
                            break;
                        case HAlign.Right:
                            p.x = layoutRect.right;
                            label._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(p.clone(), bounds, rad));
                            label._setTextLocation(p.clone());
                            label._setTextAngle(labelAngle);
                            label._layout(render, this._fromRightConnectingPoint(p.clone(), bounds, labelAngle), context);
                            break;
                    }
                    // Clipping applies only to line axis labels. It is cleared first, so a clip is
                    // set only when the check below calls for it.
                    var lineLabel = label as ILineAxisLabelView;
                    if (lineLabel == null)
                    {
                        continue;
                    }
                    lineLabel._setClipping(null);
                    // Labels with an overflow mode are left unclipped. For the others, a rotated
                    // box wider than the whole rectangle is clipped to the rectangle's horizontal
                    // span and to the box's own vertical span.
                    if (label._textOverflow() != TextOverflow.None)
                    {
                        continue;
                    }
                    var boundRect = label._getRotatedRectangle().getBoundRectangle();
                    if (boundRect.width > rectangle.width)
                    {
                        lineLabel._setClipping(RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, boundRect.top, rectangle.width, boundRect.height));
                    }
                }
            }
            render.restoreTransform();
        }
        /// <summary>
        /// A labels setting of Far always puts labels on the far side. Otherwise the side follows
        /// the axis position, and any position other than Near counts as far.
        /// </summary>
        protected bool _isNear(IAxisView axis) {
            if (axis._labels() == AxisPosition.Far)
            {
                return false;
            }
            return axis._position() == AxisPosition.Near;
        }
        protected bool _isHorizontal(IAxisView axis) {
            return axis._getDefinition()._orientation == Orientation.Horizontal;
        }
        /// <summary>
        /// With no label padding option, all four sides take the definition's default. With one,
        /// each side left unset is 0 rather than the default; for example, setting only left = 4
        /// gives margins 4, 0, 0, 0.
        /// </summary>
        protected IMargin _getPadding(IAxisView axis) {
            var padding = axis._getDefinition()._option.labelStyle.padding;
            if (padding == null)
            {
                var defaultPadding = axis._getDefinition()._getDefaultLabelPadding();
                return new _Margin(defaultPadding, defaultPadding, defaultPadding, defaultPadding);
            }
            double pLeft = 0;
            double pTop = 0;
            double pRight = 0;
            double pBottom = 0;
            if (padding.left != null)
            {
                pLeft = padding.left.value;
            }
            if (padding.top != null)
            {
                pTop = padding.top.value;
            }
            if (padding.right != null)
            {
                pRight = padding.right.value;
            }
            if (padding.bottom != null)
            {
                pBottom = padding.bottom.value;
            }
            IMargin newPaddingObj = new _Margin(pLeft, pTop, pRight, pBottom);
            return newPaddingObj;
        }
        /// <summary>
        /// Splits the axis length evenly among the labels and keeps the full cross-axis size: a
        /// horizontal 600 by 40 with 6 labels gives 100 by 40. For a vertical axis the input
        /// arrives already swapped, so width gets the cross size and height gets the share. Any
        /// nonzero angle swaps the pair, so at 45 degrees the same label gets 40 by 100.
        /// </summary>
        private ISize _countMaxSuggestedSize(IAxisView axis, ISize size, ISize labelSize, double labelViewsCount, double labelAngle) {
            double width;
            double height;
            if (this._isHorizontal(axis))
            {
                width = size.width / labelViewsCount;
                height = size.height;
            }
            else
            {
                width = size.height;
                height = size.width / labelViewsCount;
            }
            if (labelAngle == 0)
            {
                return new Size(width, height);
            }
            return new Size(height, width);
        }
        /// <summary>
        /// Anchors a box by its left side, with the angle in degrees. Near 0 the box lies right of
        /// the point, centred vertically. Angles in (0, 90) put its bottom-left corner on the point
        /// and angles in (-90, 0) its top-left corner. At 90 or beyond it is centred above the
        /// point, and at -90 or beyond centred below.
        /// </summary>
        protected IRectangle _fromLeftConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            if (Math.abs(angle) < 0.01)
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
        /// Mirror of the left-side case. Near 0 the box lies left of the point, centred vertically.
        /// Angles in (0, 90) put its top-right corner on the point and angles in (-90, 0) its
        /// bottom-right corner. At 90 or beyond it is centred below the point, and at -90 or beyond
        /// centred above.
        /// </summary>
        protected IRectangle _fromRightConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            if (Math.abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height / 2, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return this._fromTopConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x - size.width, connectingPoint.y, size.width, size.height);
            }
            if (angle <= -90)
            {
                return this._fromBottomConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height, size.width, size.height);
        }
        /// <summary>
        /// Near 0 the box is centred below the point. Positive angles under 90 put its top-left
        /// corner on the point and negative ones its top-right corner. At 90 or beyond the box sits
        /// right of the point, and at -90 or beyond left of it, centred vertically in both cases.
        /// </summary>
        protected IRectangle _fromTopConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            if (Math.abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - size.width / 2, connectingPoint.y, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return this._fromLeftConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x, connectingPoint.y, size.width, size.height);
            }
            if (angle <= -90)
            {
                return this._fromRightConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x - size.width, connectingPoint.y, size.width, size.height);
        }
        /// <summary>
        /// Near 0 the box is centred above the point. Positive angles under 90 put its bottom-right
        /// corner on the point and negative ones its bottom-left corner. At 90 or beyond the box
        /// sits left of the point, and at -90 or beyond right of it.
        /// </summary>
        protected IRectangle _fromBottomConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            if (Math.abs(angle) < 0.01)
            {
                return new Rect(connectingPoint.x - (size.width / 2), connectingPoint.y - size.height, size.width, size.height);
            }
            if (angle > 0)
            {
                if (angle >= 90)
                {
                    return this._fromRightConnectingPoint(connectingPoint, size, 0);
                }
                return new Rect(connectingPoint.x - size.width, connectingPoint.y - size.height, size.width, size.height);
            }
            if (angle <= -90)
            {
                return this._fromLeftConnectingPoint(connectingPoint, size, 0);
            }
            return new Rect(connectingPoint.x, connectingPoint.y - size.height, size.width, size.height);
        }
        /// <summary>
        /// Works out the space one label may use, or returns null: either the label has no overflow
        /// mode, or it wraps and _canLabelWrap rejects the computed share. For example, a vertical
        /// axis 80 wide and 400 tall, with left and right padding of 5 and 8 labels: the swapped
        /// 400 by 80 loses 10 from its height, and _countMaxSuggestedSize gives 70 by 50 at angle
        /// 0.
        /// </summary>
        protected ISize _labelsOverflowSize(IAxisView axis, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize baseSize, IAxisLabelView labelView, double labelViewsCount, double labelAngle)
        {
            IMargin padding = this._getPadding(axis);
            var isHorizontal = this._isHorizontal(axis);
            double actualPaddingLengthForLabelSize;
            if (isHorizontal)
            {
                actualPaddingLengthForLabelSize = padding.top + padding.bottom;
            }
            else
            {
                actualPaddingLengthForLabelSize = padding.left + padding.right;
            }
            ISize whNegative = null;
            if (labelView._textOverflow() == TextOverflow.None)
            {
                return whNegative;
            }
            ISize labelSize = labelView._measure(render, null).Size;
            ISize maxSize;
            if (isHorizontal)
            {
                maxSize = baseSize.clone();
            }
            else
            {
                ISize wh = new Size(baseSize.height, baseSize.width);
                maxSize = wh;
            }
            ISize whForLabel = maxSize;
            // Padding comes off the height, which after the swap above is the cross-axis dimension
            // for either orientation.
            whForLabel.height -= actualPaddingLengthForLabelSize;
            whNegative = this._countMaxSuggestedSize(axis, whForLabel, labelSize, labelViewsCount, labelAngle);
            // The wrap check runs against the final per-label share, after any swap for rotation,
            // so a label that cannot wrap into it gets no limit here.
            if (labelView._textOverflow() == TextOverflow.Wrap && !labelView._canLabelWrap(axisLabelLayoutPolicy, render, whNegative))
            {
                whNegative = null;
            }
            return whNegative;
        }
    }
}
