/*
 * Lays out the data label of a point in an XY plot relative to that point's rectangle. The
 * configured text position and placement are mapped to a side, or to none for centered text. Auto
 * is then resolved to inside or outside by checking whether the label would overflow the plot
 * rectangle on that side. The label is placed at that edge of the point, shifted by the configured
 * offset and clamped to the data-labels rectangle. Finally the start and end points of the label's
 * connector line are recorded.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XyPointDataLabelView<TOwnerView> : _PointDataLabelView<TOwnerView> where TOwnerView : IPointView
    {
        public _XyPointDataLabelView(TOwnerView ownerView, IDataLabelContent content, IPlotConfigTextOption option) : base(ownerView, content, option)
        {
        }

        /// <summary>
        /// Center text always yields Position.None, so the label is centered on the point. Any
        /// other text position takes its side from the placement, and a placement not listed also
        /// gives None.
        /// </summary>
        protected virtual Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
        {
            switch (textPosition)
            {
                case TextPosition.Center:
                    return Position.None;
                default:
                    switch (textPlacement)
                    {
                        case Placement.Left:
                            return Position.Left;
                        case Placement.Top:
                            return Position.Top;
                        case Placement.Right:
                            return Position.Right;
                        case Placement.Bottom:
                            return Position.Bottom;
                        default:
                            return Position.None;
                    }
            }
        }

        /// <summary>
        /// Decides Auto by testing whether an outside label, pushed offset away from the point's
        /// edge, would cross the given bounds on that side; if it would, the label goes Inside.
        /// Example: Right with rect.right 380, offset 5, label width 30 and bounds right 400 gives
        /// 380+5+30=415 &gt; 400, so Inside. Position.None gives Outside.
        /// </summary>
        protected TextPosition _calculateAutoTextPosition(Position position, ISize labelSize, IRectangle layoutRectangle, double offset)
        {
            var rect = _pointView._rectangle();
            switch (position)
            {
                case Position.Left:
                    if (rect.left - offset - labelSize.width < layoutRectangle.left)
                    {
                        return TextPosition.Inside;
                    }
                    else
                    {
                        return TextPosition.Outside;
                    }
                case Position.Right:
                    if (rect.right + offset + labelSize.width > layoutRectangle.right)
                    {
                        return TextPosition.Inside;
                    }
                    else
                    {
                        return TextPosition.Outside;
                    }
                case Position.Top:
                    if (rect.top - offset - labelSize.height < layoutRectangle.top)
                    {
                        return TextPosition.Inside;
                    }
                    else
                    {
                        return TextPosition.Outside;
                    }
                case Position.Bottom:
                    if (rect.bottom + offset + labelSize.height > layoutRectangle.bottom)
                    {
                        return TextPosition.Inside;
                    }
                    else
                    {
                        return TextPosition.Outside;
                    }
                default:
                    return TextPosition.Outside;
            }
        }

        /// <summary>
        /// The incoming rectangle is overwritten with the point's own rectangle before it is used,
        /// so every placement is relative to the point.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var plotView = _pointView._getPlotView();
            var position = _position();

            var category = __option.placement;

            var actuallyPosition = _calculatePosition(position, category);

            rectangle = _pointView._rectangle();
            var layoutRectangle = plotView._getLayoutView()._dataLabelsRectangle();

            // Width is limited to maxWidth and height is unbounded. The measured size drives both
            // the Auto decision and every clamp below.
            var labelSize = _measure(render, new Size(maxWidth, double.MaxValue)).Size;

            var offset = __option.offset;

            // defaultCenter starts at the point's center and is moved to the chosen edge.
            // startPoint is a clone that receives the offset, so defaultCenter keeps the bare edge
            // point for the connector line.
            var defaultCenter = rectangle.center.clone();

            IPoint startPoint = null;

            // Auto is resolved against the plot view's rectangle, whereas the clamps below use the
            // layout view's data-labels rectangle.
            if (position == TextPosition.Auto)
            {
                position = _calculateAutoTextPosition(actuallyPosition, labelSize, plotView._rectangle(), offset);
            }

            switch (actuallyPosition)
            {
                case Position.Top:
                    defaultCenter.y = rectangle.top;
                    startPoint = defaultCenter.clone();
                    // For Top, an outside label sits above the edge with startPoint as its bottom,
                    // and an inside label hangs below the edge with startPoint as its top.
                    switch (position)
                    {
                        case TextPosition.Inside:
                            startPoint.y += offset;
                            // The anchor moves so the whole label fits. Example: layout bottom
                            // 200, label height 20 and startPoint.y 190 give 190+20=210 > 200, so
                            // y becomes 180.
                            if (startPoint.y + labelSize.height > layoutRectangle.bottom)
                            {
                                startPoint.y = layoutRectangle.bottom - labelSize.height;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width / 2, startPoint.y, labelSize.width, labelSize.height), context);
                            break;
                        default:
                            startPoint.y -= offset;
                            if (startPoint.y - labelSize.height < layoutRectangle.top)
                            {
                                // Here startPoint is the label's bottom, so it may not rise above
                                // the layout top plus the label height.
                                startPoint.y = layoutRectangle.top + labelSize.height;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width / 2, startPoint.y - labelSize.height,
                                labelSize.width, labelSize.height), context);
                            break;
                    }
                    break;
                case Position.Bottom:
                    defaultCenter.y = rectangle.bottom;
                    startPoint = defaultCenter.clone();
                    // Bottom mirrors Top: an inside label rises above the bottom edge and an
                    // outside label drops below it.
                    switch (position)
                    {
                        case TextPosition.Inside:
                            startPoint.y -= offset;
                            if (startPoint.y - labelSize.height < layoutRectangle.top)
                            {
                                startPoint.y = layoutRectangle.top + labelSize.height;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width / 2, startPoint.y - labelSize.height,
                                labelSize.width, labelSize.height), context);
                            break;
                        default:
                            startPoint.y += offset;
                            if (startPoint.y + labelSize.height > layoutRectangle.bottom)
                            {
                                startPoint.y = layoutRectangle.bottom - labelSize.height;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width / 2, startPoint.y, labelSize.width, labelSize.height), context);
                            break;
                    }
                    break;
                case Position.Left:
                    defaultCenter.x = rectangle.left;
                    startPoint = defaultCenter.clone();
                    // Left and Right center the label vertically on the edge point. startPoint is
                    // the label's left side when the label extends rightwards and its right side
                    // when it extends leftwards.
                    switch (position)
                    {
                        case TextPosition.Inside:
                            startPoint.x += offset;
                            if (startPoint.x + labelSize.width > layoutRectangle.right)
                            {
                                startPoint.x = layoutRectangle.right - labelSize.width;
                            }
                            _textView()._layout(render, new Rect(startPoint.x, startPoint.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                            break;
                        default:
                            startPoint.x -= offset;
                            if (startPoint.x - labelSize.width < layoutRectangle.left)
                            {
                                startPoint.x = layoutRectangle.left + labelSize.width;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width, startPoint.y - labelSize.height / 2,
                                labelSize.width, labelSize.height), context);
                            break;
                    }
                    break;
                case Position.Right:
                    defaultCenter.x = rectangle.right;
                    startPoint = defaultCenter.clone();
                    switch (position)
                    {
                        case TextPosition.Inside:
                            startPoint.x -= offset;
                            if (startPoint.x - labelSize.width < layoutRectangle.left)
                            {
                                startPoint.x = layoutRectangle.left + labelSize.width;
                            }
                            _textView()._layout(render, new Rect(startPoint.x - labelSize.width, startPoint.y - labelSize.height / 2,
                                labelSize.width, labelSize.height), context);
                            break;
                        default:
                            startPoint.x += offset;
                            if (startPoint.x + labelSize.width > layoutRectangle.right)
                            {
                                startPoint.x = layoutRectangle.right - labelSize.width;
                            }
                            _textView()._layout(render, new Rect(startPoint.x, startPoint.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                            break;
                    }
                    break;
                // With no side (centered text or an unmatched placement), the label is centered on
                // the point without any offset. If it would spill past the layout rectangle's
                // right or left edge, it is pinned flush to that edge instead. Example: center x
                // 395, width 30, right 400 gives 395+15 > 400, so the label's left becomes 370.
                default:
                    startPoint = defaultCenter.clone();
                    if (startPoint.x + labelSize.width / 2 > layoutRectangle.right)
                    {
                        _textView()._layout(render, new Rect(layoutRectangle.right - labelSize.width, startPoint.y - labelSize.height / 2,
                            labelSize.width, labelSize.height), context);
                    }
                    else if (startPoint.x - labelSize.width / 2 < layoutRectangle.left)
                    {
                        _textView()._layout(render, new Rect(layoutRectangle.left, startPoint.y - labelSize.height / 2,
                            labelSize.width, labelSize.height), context);
                    }
                    else
                    {
                        _textView()._layout(render, new Rect(startPoint.x - labelSize.width / 2, startPoint.y - labelSize.height / 2,
                            labelSize.width, labelSize.height), context);
                    }
                    break;
            }

            // The connector starts at the point's center for LinePosition.Center and otherwise at
            // the edge point. It ends at startPoint, the offset and clamped anchor, which in the
            // no-side case is the point's center.
            if (_linePosition() == LinePosition.Center)
            {
                _startPoint = rectangle.center;
            }
            else
            {
                _startPoint = defaultCenter;
            }
            _endPoint = startPoint;
        }
    }
}
