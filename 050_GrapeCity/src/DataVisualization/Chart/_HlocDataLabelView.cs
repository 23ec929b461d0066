/*
 * Lays out the data label for one HLOC point. _layoutContent hides the label when the point lacks
 * either high-low anchor. Otherwise it measures the text, reads the offset and placement from the
 * option, and lets _findPosition turn the requested position into Center, Inside or Outside.
 * _layoutPoint then anchors the label at the high-low start or end for vertical placements, or at
 * the left or right edge for horizontal ones. It shifts the label by the offset, clamps it into
 * the data-labels rectangle and lays out the text view. A negative offset swaps inside and
 * outside, and only its size is used as the gap.
 */
using GrapeCity.DataVisualization.Chart.Styles;
using GrapeCity.DataVisualization.Chart.Models;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    #region _HlocDataLabelView
    /// <summary>
    /// Specializes the point data label for owners that are IHlocPointView, so the layout can read
    /// the high-low, open and close anchors of the point.
    /// </summary>
    public class _HlocDataLabelView : _PointDataLabelView<IHlocPointView>
    {
        public _HlocDataLabelView(IHlocPointView pointView, IDataLabelContent model, IPlotConfigTextOption option)
            : base(pointView, model, option)
        {
        }
        /// <summary>
        /// Returns the owner view already typed as IHlocPointView; every geometry query below goes
        /// through it.
        /// </summary>
        public IHlocPointView _hlocPointView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Uses the point's legend color when it is set, otherwise the color of the cartesian
        /// series view that owns the point.
        /// </summary>
        protected override IColor _defaultStrokeColor()
        {
            return _hlocPointView()._legendColor ?? _hlocPointView()._getCartesianSeriesView().color;
        }

        /// <summary>
        /// Computes three points, each starting at the point rectangle's center: startPosition is
        /// the anchor on the point, textPosition is the label edge nearest that anchor after the
        /// offset, and endPosition is the center of the label box. positionRectangle bounds the
        /// box.
        /// </summary>
        private void _layoutPoint(IRender render, IRenderContext context, TextPosition position, Placement placement, double margin, ISize size, IRectangle positionRectangle)
        {
            IRectangle p = _hlocPointView()._rectangle();
            IPoint s = _hlocPointView()._highLowStart();
            IPoint e = _hlocPointView()._highLowEnd();
            IPoint textPosition = p.center;
            IPoint startPosition = p.center;
            IPoint endPosition = p.center;
            // Center keeps the label on the rectangle center and only shifts it sideways so the
            // box stays inside positionRectangle; e.g. right 100, width 40 and center x 90 give 90
            // + 20 > 100, so x becomes 80.
            if (position == TextPosition.Center)
            {
                if (endPosition.x + size.width / 2 > positionRectangle.right)
                {
                    endPosition.x = positionRectangle.right - size.width / 2;
                }
                else if (endPosition.x - size.width / 2 < positionRectangle.left)
                {
                    endPosition.x = positionRectangle.left + size.width / 2;
                }
            }
            else
            {
                // Any non-Center position other than Inside is laid out as outside.
                bool inside = position == TextPosition.Inside;
                // The sign of the offset was already used by _findPosition to swap inside and
                // outside, so only its size matters here.
                if (margin < 0)
                {
                    margin = -margin;
                }
                switch (placement)
                {
                    case Placement.Auto:
                    case Placement.Top:
                    case Placement.Bottom:
                        {
                            // Auto and Top anchor at the high-low start, Bottom at the high-low
                            // end.
                            bool spotPlacement = placement == Placement.Auto || placement == Placement.Top;
                            if (spotPlacement)
                            {
                                startPosition.y = s.y;
                                textPosition.y = s.y;
                            }
                            else
                            {
                                startPosition.y = e.y;
                                textPosition.y = e.y;
                            }
                            // Outside at the start or inside at the end moves the label toward the
                            // top (smaller y); the other two combinations move it toward the
                            // bottom.
                            if (spotPlacement != inside)
                            {
                                textPosition.y -= margin;
                                // Keeps the box top at or below positionRectangle.top, with the
                                // box bottom on textPosition.y; e.g. anchor y 50, margin 5 and
                                // height 20 give 45 and a box from 25 to 45, but with top 30 the
                                // clamp sets 50 and the box spans 30 to 50.
                                if (textPosition.y - size.height < positionRectangle.top)
                                {
                                    textPosition.y = positionRectangle.top + size.height;
                                }
                                endPosition.y = textPosition.y - size.height / 2;
                            }
                            else
                            {
                                // Moving down puts the box's top edge on textPosition.y, clamped
                                // so its bottom stays within positionRectangle.bottom.
                                textPosition.y += margin;
                                if (textPosition.y + size.height > positionRectangle.bottom)
                                {
                                    textPosition.y = positionRectangle.bottom - size.height;
                                }
                                endPosition.y = textPosition.y + size.height / 2;
                            }
                            break;
                        }
                    case Placement.Left:
                    case Placement.Right:
                        {
                            // Left anchors at the rectangle's left edge and, when an open point
                            // exists, at its y; Right uses the right edge and the close point's y.
                            // Without those points y stays at the rectangle center.
                            bool spotPlacement = placement == Placement.Left;
                            if (spotPlacement)
                            {
                                startPosition.x = p.left;
                                textPosition.x = startPosition.x;
                                if (_hlocPointView()._openStart() != null)
                                {
                                    startPosition.y = _hlocPointView()._openStart().y;
                                    textPosition.y = startPosition.y;
                                    endPosition.y = startPosition.y;
                                }
                            }
                            else
                            {
                                startPosition.x = p.right;
                                textPosition.x = startPosition.x;
                                if (_hlocPointView()._closeStart() != null)
                                {
                                    startPosition.y = _hlocPointView()._closeStart().y;
                                    textPosition.y = startPosition.y;
                                    endPosition.y = startPosition.y;
                                }
                            }
                            // Left outside or Right inside moves the label left so its right edge
                            // lies on textPosition.x; the other two combinations move it right so
                            // its left edge does, each clamped to positionRectangle.
                            if (inside != spotPlacement)
                            {
                                textPosition.x -= margin;
                                if (textPosition.x - size.width < positionRectangle.left)
                                {
                                    textPosition.x = positionRectangle.left + size.width;
                                }
                                endPosition.x = textPosition.x - size.width / 2;
                            }
                            else
                            {
                                textPosition.x += margin;
                                if (textPosition.x + size.width > positionRectangle.right)
                                {
                                    textPosition.x = positionRectangle.right - size.width;
                                }
                                endPosition.x = textPosition.x + size.width / 2;
                            }
                            break;
                        }
                }
            }

            // The anchor and the label edge nearest it are kept as this view's start and end
            // points, while the text is laid out in a box of the measured size centered on
            // endPosition.
            this._startPoint = startPosition;
            this._endPoint = textPosition;
            _textView()._layout(render, new Rect(endPosition.x - size.width / 2, endPosition.y - size.height / 2, size.width, size.height), context);
        }
        /// <summary>
        /// Resolves the requested position into Center, Inside or Outside, and a negative margin
        /// swaps Inside and Outside. For Auto it checks whether the label plus offset would cross
        /// the given rectangle. It returns Auto only for a placement outside the five handled ones,
        /// and _layoutPoint then leaves such a label at the rectangle center.
        /// </summary>
        private TextPosition _findPosition(TextPosition position, Placement placement, IRectangle seriesRectangle, IRectangle dataLabelRectangle, double margin, ISize size)
        {
            switch (position)
            {
                case TextPosition.Center:
                    {
                        return TextPosition.Center;
                    }
                case TextPosition.Auto:
                    {
                        // Because a negative offset swaps the sides, the reversed branches test
                        // the opposite direction; e.g. Top with offset -5 checks whether s.y + 5 +
                        // height passes the bottom, and if not returns Inside, which _layoutPoint
                        // draws below the start.
                        bool reversed = margin < 0;
                        if (margin < 0)
                        {
                            margin = -margin;
                        }
                        IPoint s = _hlocPointView()._highLowStart();
                        IPoint e = _hlocPointView()._highLowEnd();
                        // Left and Right test from the series rectangle's center x, not from its
                        // edges.
                        IPoint textPosition = seriesRectangle.center;
                        switch (placement)
                        {
                            case Placement.Auto:
                            case Placement.Top:
                                {
                                    if (reversed)
                                    {
                                        if (s.y + margin + size.height > dataLabelRectangle.bottom)
                                        {
                                            return TextPosition.Outside;
                                        }
                                        return TextPosition.Inside;
                                    }
                                    if (s.y - margin - size.height < dataLabelRectangle.top)
                                    {
                                        return TextPosition.Inside;
                                    }
                                    return TextPosition.Outside;
                                }
                            case Placement.Bottom:
                                {
                                    if (reversed)
                                    {
                                        if (e.y - margin - size.height < dataLabelRectangle.top)
                                        {
                                            return TextPosition.Outside;
                                        }
                                        return TextPosition.Inside;
                                    }
                                    if (e.y + margin + size.height > dataLabelRectangle.bottom)
                                    {
                                        return TextPosition.Inside;
                                    }
                                    return TextPosition.Outside;
                                }
                            case Placement.Left:
                                {
                                    if (reversed)
                                    {
                                        if (textPosition.x + margin + size.width > dataLabelRectangle.right)
                                        {
                                            return TextPosition.Outside;
                                        }
                                        return TextPosition.Inside;
                                    }
                                    if (textPosition.x - margin - size.width < dataLabelRectangle.left)
                                    {
                                        return TextPosition.Inside;
                                    }
                                    return TextPosition.Outside;
                                }
                            case Placement.Right:
                                {
                                    if (reversed)
                                    {
                                        if (textPosition.x - margin - size.width < dataLabelRectangle.left)
                                        {
                                            return TextPosition.Outside;
                                        }
                                        return TextPosition.Inside;
                                    }
                                    if (textPosition.x + margin + size.width > dataLabelRectangle.right)
                                    {
                                        return TextPosition.Inside;
                                    }
                                    return TextPosition.Outside;
                                }
                            default:
                                {
                                    return TextPosition.Auto;
                                }
                        }
                    }
                // An explicit Inside or Outside is kept for a non-negative margin and swapped for
                // a negative one.
                case TextPosition.Inside:
                    {
                        if (margin < 0)
                        {
                            return TextPosition.Outside;
                        }
                        return TextPosition.Inside;
                    }
                default:
                    {
                        if (margin < 0)
                        {
                            return TextPosition.Inside;
                        }
                        return TextPosition.Outside;
                    }
            }
        }

        /// <summary>
        /// True only when both high-low anchors exist; _findPosition and _layoutPoint read them
        /// without null checks.
        /// </summary>
        private bool _hasHighLow()
        {
            IHlocPointView pointView = _hlocPointView();
            IPoint highLowStart = pointView._highLowStart();
            IPoint highLowEnd = pointView._highLowEnd();
            if (highLowStart == null)
            {
                return false;
            }
            return highLowEnd != null;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Without both anchors the label is hidden and no layout is done.
            if (!_hasHighLow())
            {
                _visible = false;
                return;
            }

            ICartesianPlotView plotView = _hlocPointView()._getPlotView() as ICartesianPlotView;
            IRectangle seriesRectangle = _hlocPointView()._rectangle();
            IRectangle dataLabelRectangle = plotView._getLayoutView()._dataLabelsRectangle();
            // Height is unbounded, so only maxWidth limits the measured text.
            ISize size = _measure(render, new Size(maxWidth, double.MaxValue))._size;

            double margin = __option.offset;
            TextPosition position = _position();
            Placement placement = __option.placement;

            // The side is chosen against the plot rectangle, while _layoutPoint clamps the label
            // into the data-labels rectangle.
            TextPosition finalPosition = _findPosition(position, placement, seriesRectangle, plotView._rectangle(), margin, size);

            _layoutPoint(render, context, finalPosition, placement, margin, size, dataLabelRectangle);
        }
    }
    #endregion
}
