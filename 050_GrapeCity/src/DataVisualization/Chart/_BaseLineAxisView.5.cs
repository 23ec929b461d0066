/*
 * Lays out a line axis and its multi-level group labels. _layoutContent stores the axis rectangle,
 * swapping width and height for vertical axes, and empties the gridline and tick view lists. It
 * then lays out the line, ticks, labels, group gridlines, group labels, gridlines, unit label and
 * title in a fixed order. Last, it handles overlaps unless overlapping labels are shown, and sets
 * margins. _layoutGroupLabelViews stacks each group level in a band moving outward from the axis.
 * A running position and size carry from one band to the next.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        
        /// <summary>
        /// Places group labels one level per band. Each band's thickness is the largest rotated
        /// extent of its labels plus the default padding, and the next band starts past it.
        /// </summary>
        protected virtual void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Paired with restoreTransform at the end of the method. The label style is applied
            // second, after the general text style.
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, _textStyle());
            _OptionUtility._applyTextStyleOption(render, _labelStyle());

            var isNear = _isNear();
            var isHorizontal = _orientation() == Orientation.Horizontal;
            var defaultLabelPadding = _definition._getDefaultLabelPadding();

            var labelAngles = _groupLabelAngles();
            double position;
            position = 0;

            // Sets the starting edge of the first band. On a horizontal axis, near starts at the
            // top and far at the bottom. On a vertical axis, near starts at the right and far at
            // the left.
            if (isHorizontal)
                position = isNear ? rectangle.top : rectangle.bottom;
            else
                position = isNear ? rectangle.right : rectangle.left;

            ISize size = rectangle.size;
            List<List<IAxisGroupLabelView>> labelViews = _groupLabelViews();

            // Walks levels from the last index down to 0, so the last level in the list is laid
            // out first, nearest the starting edge.
            for (int groupCount = labelViews.Count - 1; groupCount >= 0; --groupCount)
            {
                List<IAxisGroupLabelView> sameLevelViews = ArrayExtension.get(labelViews, groupCount);
                double labelAngle = 0;
                // A level with no angle entry, or a null angle, keeps 0 degrees.
                if (labelAngles.Count > groupCount)
                {
                    double? groupAngle = ArrayExtension.get(labelAngles, groupCount);
                    if (groupAngle.HasValue)
                        labelAngle = groupAngle.Value;
                }

                // Degrees to radians: for example, 90 becomes π/2.
                double angleRadian = labelAngle * Math.PI / 180;
                double niceMin = _scaleModel._scale.niceMin();
                double niceMax = _scaleModel._scale.niceMax();

                // Hides labels whose value is outside [niceMin, niceMax]. Hidden labels are still
                // measured and laid out below.
                foreach (var labelV in sameLevelViews)
                {
                    double labelValue = (double)labelV.value;
                    if (labelValue < niceMin || labelValue > niceMax)
                        labelV._visible = false;
                }

                // The band thickness is the label's extent across the axis after rotation. On a
                // horizontal axis it is w·|sin a| + h·|cos a| + padding. For example, a 40×10
                // label at 90 degrees with padding 5 gives 40 + 0 + 5 = 45. On a vertical axis,
                // sin and cos swap, so at 0 degrees the same label gives 45 as well.
                double sideRectLength = 0;
                foreach (var labelV in sameLevelViews)
                {
                    ISize overflowSize = _labelsOverflowSize(render, size, labelV, sameLevelViews.Count, labelAngle);
                    ISize measureSize = labelV._measure(render, overflowSize)._size;
                    if (isHorizontal)
                        sideRectLength = Math.max(measureSize.width * Math.abs(Math.sin(angleRadian)) + measureSize.height * Math.abs(Math.cos(angleRadian)) + defaultLabelPadding, sideRectLength);
                    else
                        sideRectLength = Math.max(measureSize.width * Math.abs(Math.cos(angleRadian)) + measureSize.height * Math.abs(Math.sin(angleRadian)) + defaultLabelPadding, sideRectLength);
                }

                foreach (var _labelView in sameLevelViews)
                {
                    // Reads the size stored by _measure in the loop above, so measuring has to
                    // happen before this loop.
                    ISize labelSize = _labelView._textView()._getMeasureInfo()._size;
                    double value = (double)_labelView.value;

                    if (isHorizontal)
                    {
                        double? labelPos = _scaleModel._value(value);
                        // A missing or NaN position hides the label; a missing position is then
                        // laid out as NaN, the same as a NaN position.
                        if (!labelPos.HasValue || Functions.isNaN(labelPos))
                            _labelView._visible = false;

                        // Near anchors the label by its top point, padding below the band edge.
                        // Far anchors it by its bottom point, padding above the edge. The rotated
                        // rectangle, text location, angle and layout bounds all use that point.
                        if (isNear)
                        {
                            var idealPos = new Point(labelPos ?? double.NaN, position + defaultLabelPadding);
                            _labelView._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(idealPos, labelSize, angleRadian));
                            _labelView._setTextLocation(idealPos);
                            _labelView._setTextAngle(labelAngle);
                            _labelView._layout(render, _calculateTopConnectingLabelBounds(idealPos, labelSize, labelAngle), context);
                        }
                        else {
                            var idealPos = new Point(labelPos ?? double.NaN, position - defaultLabelPadding);
                            _labelView._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(idealPos, labelSize, angleRadian));
                            _labelView._setTextLocation(idealPos);
                            _labelView._setTextAngle(labelAngle);
                            _labelView._layout(render, _calculateBottomConnectingLabelBounds(idealPos, labelSize, labelAngle), context);
                        }
                    }
                    else {
                        double? labelPos = _scaleModel._value(value);
                        if (!labelPos.HasValue || Functions.isNaN(labelPos))
                            _labelView._visible = false;

                        // The x position depends on labelAlignment. For example, take near,
                        // position 100, band 30 and padding 5. Left gives 100-30-5 = 65, Center
                        // gives 100-15-5 = 80, and any other value gives 95.
                        HAlign? _alignment = _getDefinition()._option.labelAlignment;
                        var p = new Point(0, labelPos ?? double.NaN);

                        if (isNear)
                        {
                            if (_alignment == HAlign.Left)
                                p.x = position - sideRectLength - defaultLabelPadding;
                            else if (_alignment == HAlign.Center)
                                p.x = position - sideRectLength / 2 - defaultLabelPadding;
                            else
                                p.x = position - defaultLabelPadding;
                        }
                        else
                        {
                            // The far side mirrors the near case: the offsets are added instead of
                            // subtracted, and Right takes the place of Left as the outermost
                            // choice.
                            if (_alignment == HAlign.Right)
                                p.x = position + sideRectLength + defaultLabelPadding;
                            else if (_alignment == HAlign.Center)
                                p.x = position + sideRectLength / 2 + defaultLabelPadding;
                            else
                                p.x = position + defaultLabelPadding;
                        }

                        _labelView._setTextLocation(p);
                        _labelView._setTextAngle(labelAngle);

                        // Picks the connecting side from the alignment. Center uses a rectangle
                        // built around p. With no matching alignment, near connects on the right
                        // and far connects on the left.
                        if (_alignment == HAlign.Left)
                        {
                            _labelView._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(p, labelSize, angleRadian));
                            _labelView._layout(render, _calculateLeftConnectingLabelBounds(p, labelSize, labelAngle), context);
                        }
                        else if (_alignment == HAlign.Center)
                        {
                            _labelView._setRotatedRectangle(new _RectangleShape(p.x, p.y, labelSize.width, labelSize.height, angleRadian));
                            _labelView._layout(render, new Rect(p.x - labelSize.width / 2, p.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                        }
                        else if (_alignment == HAlign.Right)
                        {
                            _labelView._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(p, labelSize, angleRadian));
                            _labelView._layout(render, _calculateRightConnectingLabelBounds(p, labelSize, labelAngle), context);
                        }
                        else if (isNear)
                        {
                            _labelView._setRotatedRectangle(_RectangleShape._fromRightConnectingPoint(p, labelSize, angleRadian));
                            _labelView._layout(render, _calculateRightConnectingLabelBounds(p, labelSize, labelAngle), context);
                        }
                        else
                        {
                            _labelView._setRotatedRectangle(_RectangleShape._fromLeftConnectingPoint(p, labelSize, angleRadian));
                            _labelView._layout(render, _calculateLeftConnectingLabelBounds(p, labelSize, labelAngle), context);
                        }
                    }
                }

                // Moves to the next band. The position shifts by the thickness plus padding, but
                // the size shrinks by the thickness only. The shift goes down for near and up for
                // far on a horizontal axis, and left for near and right for far on a vertical
                // axis.
                if (isHorizontal)
                {
                    size.height -= sideRectLength;
                    if (isNear)
                        position += sideRectLength + defaultLabelPadding;
                    else
                        position -= sideRectLength + defaultLabelPadding;
                }
                else
                {
                    size.width -= sideRectLength;
                    if (isNear)
                        position -= sideRectLength + defaultLabelPadding;
                    else
                        position += sideRectLength + defaultLabelPadding;
                }
            }

            render.restoreTransform();
        }
        /// <summary>
        /// Lays out every part of the axis within the given rectangle, in a fixed order.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var cs = context._lineCartesianCoordinateSystemContent;
            if (_orientation() == Orientation.Vertical)
            {
                // A vertical axis stores its rectangle with width and height swapped.
                _updateRectangle(new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width));
            }
            else
            {
                _updateRectangle(rectangle.clone());
            }
            // Without line Cartesian content, only the axis rectangle is updated.
            if (cs == null)
            {
                return;
            }
            // Negative plot dimensions are clamped to 0.
            if (cs.width < 0)
                cs.width = 0;
            if (cs.height < 0)
                cs.height = 0;

            // Refreshes the scale and makes the unit label and title visible before anything is
            // placed.
            _scaleModel._scale._refresh();
            var unitLabelView = _unitLabelView();
            if (unitLabelView != null)
                unitLabelView._visible = true;
            var axisTitleView = _titleView();
            if (axisTitleView != null)
                axisTitleView._visible = true;

            // Empties the gridline, tick and group gridline view lists before this layout pass.
            ArrayExtension.setLength(_majorGridLineViews(), 0);
            ArrayExtension.setLength(_minorGridLineViews(), 0);

            ArrayExtension.setLength(_majorTickViews(), 0);
            ArrayExtension.setLength(_minorTickViews(), 0);
            ArrayExtension.setLength(_groupGridLineViews(), 0);


            // Records the plot rectangle, then lays out the line and ticks using a clone of the
            // axis rectangle.
            _plotRectangle = cs;
            var updateRect = _rectangle().clone();
            IRectangle otherRect = context._otherSideRect;
            _layoutLineView(render, updateRect, context);
            _layoutTickViews(render, updateRect, context);

            // Labels, gridlines and the unit label use the other-side rectangle when the context
            // has one, with width and height swapped for vertical axes. Otherwise they use the
            // axis rectangle. The title always uses the axis rectangle.
            var labelRect = updateRect;
            if (otherRect != null)
            {
                if (_orientation() == Orientation.Vertical)
                {
                    otherRect = new Rect(otherRect.left, otherRect.top, otherRect.height, otherRect.width);
                }
                labelRect = otherRect;
            }

            _layoutLabelViews(render, labelRect, context);
            _layoutGroupGridLineViews(render, labelRect, context);
            _layoutGroupLabelViews(render, labelRect, context);//这个要写在_layoutLabelViews后
            _layoutGridLineViews(render, labelRect, context);
            _layoutUnitLabelView(render, labelRect, context);
            _layoutTitleView(render, updateRect, context);

            // Overlap handling runs for every setting except Show, and margins are set afterwards.
            if (_overlappingLabels() != OverlappingLabels.Show)
            {
                _overlapAxis(context);
            }
            _setMargin();
        }
    }
}
