/*
 * Positions the data label for one candlestick point, drawing its default colour from the point's
 * legend colour or its series. _layoutContent measures the text, then _getPosition turns the
 * configured text position, placement and offset into a concrete Center, Inside or Outside choice.
 * _setPosition then turns that choice into three points: an anchor on the candle, an end point
 * shifted by the offset, and a text centre kept inside the data-label rectangle. The two points
 * are stored in _startPoint and _endPoint, and the text view is laid out around the text centre. A
 * point whose top or bottom line start is null gets no layout and is hidden.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    ///<include file='Doc/_CandlestickDataLabelView.xml' path='doc/class[@name="_CandlestickDataLabelView"]/*' />
    /// <exclude />
    public class _CandlestickDataLabelView : _PointDataLabelView<ICandlestickPointView>
    {
        ///<include file='Doc/_CandlestickDataLabelView.xml' path='doc/member[@name="M:_CandlestickDataLabelView.#ctor(GrapeCity.DataVisualization.Chart.ICandlestickPointView,GrapeCity.DataVisualization.Chart.IDataLabelContent,GrapeCity.DataVisualization.Options.IPlotConfigTextOption)"]/*' />
        public _CandlestickDataLabelView(ICandlestickPointView pointView, IDataLabelContent model, IPlotConfigTextOption option) : base(pointView, model, option)
        {
        }

        ///<include file='Doc/_CandlestickDataLabelView.xml' path='doc/member[@name="M:_CandlestickDataLabelView._candlestickPointView"]/*' />
        public ICandlestickPointView _candlestickPointView()
        {
            // The base class stores the owner view already typed as ICandlestickPointView, so no
            // cast is needed here.
            return _ownerView;
        }

        protected override IColor _defaultStrokeColor()
        {
            IColor color = _candlestickPointView()._legendColor;
            // A null legend colour falls back to the colour of the cartesian series view that owns
            // the point.
            if (color == null)
            {
                color = _candlestickPointView()._getCartesianSeriesView().color;
            }

            return color;
        }

        /// <exclude />
        private void _setPosition(IRender render, IRenderContext context, TextPosition position, Placement placement, double offset, ISize size, IRectangle plotRectangle)
        {
            ICandlestickPointView pointView = _candlestickPointView();

            IRectangle rectangle = pointView._rectangle();
            IPoint topLineStart = pointView._getTopLineStart();
            IPoint bottomLineStart = pointView._getBottomLineStart();
            IPoint topLineEnd = pointView._getTopLineEnd();
            IPoint bottomLineEnd = pointView._getBottomLineEnd();
            // The anchor is the midpoint between the ends of the top and bottom lines, which is
            // the candle's centre; the start, end and text points all begin as copies of it.
            IPoint middle = new Point((topLineEnd.x + bottomLineEnd.x) / 2.0, (topLineEnd.y + bottomLineEnd.y) / 2.0);

            IPoint endPoint = middle.clone();
            IPoint startPoint = middle.clone();
            IPoint textCenter = middle.clone();

            if (position == TextPosition.Center)
            {
                // Center placement only clamps horizontally, keeping the half-width on each side
                // within the plot. Example: x=195, width 20, right 200 gives 205 > 200, so x
                // becomes 190. The vertical position is not clamped.
                if (textCenter.x + size.width / 2.0 > plotRectangle.right)
                {
                    textCenter.x = plotRectangle.right - size.width / 2.0;
                }
                else if (textCenter.x - size.width / 2.0 < plotRectangle.left)
                {
                    textCenter.x = plotRectangle.left + size.width / 2.0;
                }
            }
            else
            {
                bool inside = position == TextPosition.Inside;
                if (offset < 0)
                {
                    // The sign of the offset was already used by _getPosition to choose Inside or
                    // Outside, so only its size matters here.
                    offset = -offset;
                }

                switch (placement)
                {
                    case Placement.Left:
                    case Placement.Right:
                        bool isLeft = placement == Placement.Left;
                        if (isLeft)
                        {
                            // The start point sits on the candle body's left or right edge, at
                            // half the body rectangle's width from the centre; y stays at the
                            // middle.
                            startPoint.x = middle.x - rectangle.width / 2.0;
                        }
                        else
                        {
                            startPoint.x = middle.x + rectangle.width / 2.0;
                        }
                        endPoint.x = startPoint.x;

                        // Inside on the left and outside on the right both move the text
                        // rightward. Example: middle.x=100, body width 20, Left and Inside gives
                        // start 90; with offset 5 the end is 95 and the text spans 95 to 95+width,
                        // clamped so its right edge stays within the plot.
                        if (inside == isLeft)
                        {
                            endPoint.x += offset;
                            if (endPoint.x + size.width > plotRectangle.right)
                            {
                                endPoint.x = plotRectangle.right - size.width;
                            }
                            textCenter.x = endPoint.x + size.width / 2.0;
                        }
                        else
                        {
                            // Here the text extends leftward from the end point, so the clamp
                            // keeps its left edge at or after the plot's left side.
                            endPoint.x -= offset;
                            if (endPoint.x - size.width < plotRectangle.left)
                            {
                                endPoint.x = plotRectangle.left + size.width;
                            }
                            textCenter.x = endPoint.x - size.width / 2.0;
                        }
                        break;
                    case Placement.Auto:
                    case Placement.Top:
                    case Placement.Bottom:
                        // Auto is handled as Top. The anchor moves vertically to the start of the
                        // top or bottom line, while x stays at the candle's centre.
                        bool isTop = placement == Placement.Auto || placement == Placement.Top;
                        if (isTop)
                        {
                            startPoint.y = topLineStart.y;
                            endPoint.y = topLineStart.y;
                        }
                        else
                        {
                            startPoint.y = bottomLineStart.y;
                            endPoint.y = bottomLineStart.y;
                        }

                        // Adding the offset moves down in screen coordinates, so Top-Inside and
                        // Bottom-Outside place the text below the anchor, with its bottom edge
                        // clamped to the plot.
                        if (isTop == inside)
                        {
                            endPoint.y += offset;
                            if (endPoint.y + size.height > plotRectangle.bottom)
                            {
                                endPoint.y = plotRectangle.bottom - size.height;
                            }
                            textCenter.y = endPoint.y + size.height / 2.0;
                        }
                        else
                        {
                            endPoint.y -= offset;
                            if (endPoint.y - size.height < plotRectangle.top)
                            {
                                endPoint.y = plotRectangle.top + size.height;
                            }
                            textCenter.y = endPoint.y - size.height / 2.0;
                        }
                        break;
                }
            }
            // The anchor and the offset end point are kept in the base class fields for later use.
            _startPoint = startPoint;
            _endPoint = endPoint;

            // The layout rectangle is built around the text centre using the measured size.
            _textView()._layout(render, new Rect(textCenter.x - size.width / 2.0, textCenter.y - size.height / 2.0, size.width, size.height), context);
        }

        /// <exclude />
        private TextPosition _getPosition(TextPosition position, Placement placement, IRectangle rectangle, IRectangle plotRectangle, double offset, ISize size)
        {
            // Center passes through unchanged. An explicit Inside or Outside is flipped when the
            // offset is negative, so a negative offset mirrors the side.
            if (position == TextPosition.Center)
            {
                return TextPosition.Center;
            }

            if (position != TextPosition.Auto)
            {
                if (position == TextPosition.Inside)
                {
                    return offset < 0 ? TextPosition.Outside : TextPosition.Inside;
                }
                return offset < 0 ? TextPosition.Inside : TextPosition.Outside;
            }

            // In Auto mode a negative offset means the text is tested on the opposite side of the
            // anchor, using the offset's absolute value.
            bool negative = offset < 0;
            if (negative)
            {
                offset = -offset;
            }

            IPoint topLineStart = _candlestickPointView()._getTopLineStart();
            IPoint center = rectangle.center;

            switch (placement)
            {
                case Placement.Auto:
                case Placement.Top:
                    if (negative)
                    {
                        return topLineStart.y + offset + size.height > plotRectangle.bottom ? TextPosition.Outside : TextPosition.Inside;
                    }
                    // Example for Top with a non-negative offset: top line start at y=30, offset
                    // 10, height 15 and plot top 0 gives 5, which fits, so the label goes Outside.
                    // Starting at y=20 gives -5, which does not fit, so the label falls back to
                    // Inside.
                    return topLineStart.y - offset - size.height < plotRectangle.top ? TextPosition.Inside : TextPosition.Outside;
                case Placement.Left:
                    if (negative)
                    {
                        // Left and Right measure from the body's horizontal centre, not its edge.
                        // The label falls back to the other side when the text would cross the
                        // plot's horizontal bound.
                        return center.x + offset + size.width > plotRectangle.right ? TextPosition.Outside : TextPosition.Inside;
                    }
                    return center.x - offset - size.width < plotRectangle.left ? TextPosition.Inside : TextPosition.Outside;
                case Placement.Right:
                    if (negative)
                    {
                        return center.x - offset - size.width < plotRectangle.left ? TextPosition.Outside : TextPosition.Inside;
                    }
                    return center.x + offset + size.width > plotRectangle.right ? TextPosition.Inside : TextPosition.Outside;
                case Placement.Bottom:
                    if (negative)
                    {
                        return topLineStart.y - offset - size.height < plotRectangle.top ? TextPosition.Outside : TextPosition.Inside;
                    }
                    return topLineStart.y + offset + size.height > plotRectangle.bottom ? TextPosition.Inside : TextPosition.Outside;
            }
            // Any placement not listed leaves the position as Auto.
            return TextPosition.Auto;
        }

        /// <exclude />
        private bool _isVisible()
        {
            ICandlestickPointView pointView = _candlestickPointView();
            IPoint a = pointView._getTopLineStart();
            IPoint b = pointView._getBottomLineStart();
            // Both the top and bottom line starts must exist. Otherwise the label is marked
            // invisible and no layout is done.
            return a != null && b != null;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (!_isVisible())
            {
                _visible = false;
                return;
            }
            ICartesianPlotView plotView = _candlestickPointView()._getPlotView() as ICartesianPlotView;

            // The incoming rectangle is replaced by the candle body's rectangle, which is what
            // both positioning steps measure from.
            rectangle = _candlestickPointView()._rectangle();
            IRectangle plotRectangle = plotView._getLayoutView()._dataLabelsRectangle();

            // The text is measured with the configured maxWidth and unlimited height, so it may
            // wrap but is never cut vertically.
            ISize size = _measure(render, new Size(maxWidth, double.MaxValue)).Size;
            double distance = __option.offset;
            TextPosition textPosition = _position();
            Placement placement = __option.placement;

            // The side is chosen against the plot view's own rectangle, while the final clamping
            // in _setPosition uses the data-labels rectangle of the layout view.
            TextPosition tp = _getPosition(textPosition, placement, rectangle, plotView._rectangle(), distance, size);

            _setPosition(render, context, tp, placement, distance, size, plotRectangle);
        }
    }
}
