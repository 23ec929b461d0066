/*
 * Places a data label next to the rectangle of its owning point view in an XY plot. Layout first
 * picks a side from the text position and the placement option, then measures the label. An Auto
 * position is resolved into Inside or Outside by testing whether the label fits beyond the point
 * on that side. The label is then offset from an anchor on that edge and clamped to the plot's
 * data-labels rectangle. Finally _startPoint is set on the point and _endPoint at the label's near
 * edge.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Infrastructure;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XyPointDataLabelView<TOwnerView>: _PointDataLabelView<TOwnerView> where TOwnerView: IPointView
    {
        public _XyPointDataLabelView(TOwnerView ownerView, IDataLabelContent content, IPlotConfigTextOption option): base(ownerView, content, option) {}

        /// <summary>
        /// A Center text position yields None whatever the placement, which sends layout to the
        /// centered branch; a placement other than the four sides also yields None.
        /// </summary>
        protected virtual Position _calculatePosition(TextPosition textPosition, Placement textPlacement)
        {
            if (textPosition == TextPosition.Center)
            {
                return Position.None;
            }
            switch (textPlacement)
            {
                case Placement.Left:
                {
                    return Position.Left;
                }
                case Placement.Top:
                {
                    return Position.Top;
                }
                case Placement.Right:
                {
                    return Position.Right;
                }
                case Placement.Bottom:
                {
                    return Position.Bottom;
                }
            }
            return Position.None;
        }

        /// <summary>
        /// Chooses Inside when a label placed outside, offset from the point's edge on the given
        /// side, would cross the matching edge of layoutRectangle. Example for Top: point top 50,
        /// offset 5 and label height 20 give 25, and with a layoutRectangle top of 30 that
        /// overflows, so Inside. Position None gives Outside.
        /// </summary>
        protected TextPosition _calculateAutoTextPosition(Position position, ISize labelSize, IRectangle layoutRectangle, double offset)
        {
            IRectangle pointRectangle = this._pointView._rectangle();
            if (position == Position.Top)
            {
                if (pointRectangle.top - offset - labelSize.height < layoutRectangle.top)
                {
                    return TextPosition.Inside;
                }
                return TextPosition.Outside;
            }
            if (position == Position.Bottom)
            {
                if (pointRectangle.bottom + offset + labelSize.height > layoutRectangle.bottom)
                {
                    return TextPosition.Inside;
                }
                return TextPosition.Outside;
            }
            if (position == Position.Left)
            {
                if (pointRectangle.left - offset - labelSize.width < layoutRectangle.left)
                {
                    return TextPosition.Inside;
                }
                return TextPosition.Outside;
            }
            if (position == Position.Right)
            {
                if (pointRectangle.right + offset + labelSize.width > layoutRectangle.right)
                {
                    return TextPosition.Inside;
                }
                return TextPosition.Outside;
            }
            return TextPosition.Outside;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            IPlotView plotView = this._pointView._getPlotView();
            TextPosition textPosition = this._position();
            Placement placement = this.__option.placement;
            Position position = this._calculatePosition(textPosition, placement);
            // The rectangle argument is replaced by the point view's rectangle, so all placement
            // is measured from the point rather than from the rectangle passed in.
            rectangle = this._pointView._rectangle();
            IRectangle layoutRectangle = plotView._getLayoutView()._dataLabelsRectangle();
            // Width is capped at maxWidth while height is unbounded, so only width constrains the
            // measured size.
            ISize labelSize = this._measure(render, new Size(maxWidth, double.MaxValue))._size;
            double offset = this.__option.offset;
            // Cloned so that moving the anchor onto an edge does not alter the point rectangle's
            // center; location is cloned from anchor for the same reason.
            IPoint anchor = rectangle.center.clone();
            IPoint location = null;

            if (textPosition == TextPosition.Auto)
            {
                // The auto test checks against the plot view's rectangle, while the clamping below
                // uses the data-labels rectangle.
                textPosition = this._calculateAutoTextPosition(position, labelSize, plotView._rectangle(), offset);
            }

            if (position == Position.Top)
            {
                anchor.y = rectangle.top;
                location = anchor.clone();
                // Inside: location is the label's top edge and moves down into the point; the
                // clamp lifts the label so its bottom stays within the data-labels rectangle.
                if (textPosition == TextPosition.Inside)
                {
                    location.y += offset;
                    if (location.y + labelSize.height > layoutRectangle.bottom)
                    {
                        location.y = layoutRectangle.bottom - labelSize.height;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width / 2, location.y, labelSize.width, labelSize.height), context);
                }
                else
                {
                    // Outside: location is the label's bottom edge, offset upward. Example: edge
                    // at 40 and offset 5 give 35; with height 20 the top would be 15, so with a
                    // layout top of 30 location becomes 50 and the label spans 30 to 50.
                    location.y -= offset;
                    if (location.y - labelSize.height < layoutRectangle.top)
                    {
                        location.y = layoutRectangle.top + labelSize.height;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width / 2, location.y - labelSize.height, labelSize.width, labelSize.height), context);
                }
            }
            else if (position == Position.Bottom)
            {
                anchor.y = rectangle.bottom;
                location = anchor.clone();
                // Mirror of the Top case: inside, location is the label's bottom edge moving up
                // into the point; outside, it is the label's top edge moving down.
                if (textPosition == TextPosition.Inside)
                {
                    location.y -= offset;
                    if (location.y - labelSize.height < layoutRectangle.top)
                    {
                        location.y = layoutRectangle.top + labelSize.height;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width / 2, location.y - labelSize.height, labelSize.width, labelSize.height), context);
                }
                else
                {
                    location.y += offset;
                    if (location.y + labelSize.height > layoutRectangle.bottom)
                    {
                        location.y = layoutRectangle.bottom - labelSize.height;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width / 2, location.y, labelSize.width, labelSize.height), context);
                }
            }
            else if (position == Position.Left)
            {
                // Horizontal counterpart of Top: inside, location is the label's left edge moving
                // right into the point; outside, it is the right edge moving left. In both cases
                // the label is centered vertically on the anchor.
                anchor.x = rectangle.left;
                location = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    location.x += offset;
                    if (location.x + labelSize.width > layoutRectangle.right)
                    {
                        location.x = layoutRectangle.right - labelSize.width;
                    }
                    this._textView()._layout(render, new Rect(location.x, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
                else
                {
                    location.x -= offset;
                    if (location.x - labelSize.width < layoutRectangle.left)
                    {
                        location.x = layoutRectangle.left + labelSize.width;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
            }
            else if (position == Position.Right)
            {
                // Mirror of Left: inside, location is the label's right edge moving left into the
                // point; outside, it is the left edge moving right.
                anchor.x = rectangle.right;
                location = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    location.x -= offset;
                    if (location.x - labelSize.width < layoutRectangle.left)
                    {
                        location.x = layoutRectangle.left + labelSize.width;
                    }
                    this._textView()._layout(render, new Rect(location.x - labelSize.width, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
                else
                {
                    location.x += offset;
                    if (location.x + labelSize.width > layoutRectangle.right)
                    {
                        location.x = layoutRectangle.right - labelSize.width;
                    }
                    this._textView()._layout(render, new Rect(location.x, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
            }
            else
            {
                // With no side chosen the label is centered on the point and shifted only
                // horizontally to stay within the data-labels rectangle. Location keeps the
                // point's center, not the shifted label position.
                location = anchor.clone();
                if (location.x + labelSize.width / 2 > layoutRectangle.right)
                {
                    this._textView()._layout(render, new Rect(layoutRectangle.right - labelSize.width, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
                else if (location.x - labelSize.width / 2 < layoutRectangle.left)
                {
                    this._textView()._layout(render, new Rect(layoutRectangle.left, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
                else
                {
                    this._textView()._layout(render, new Rect(location.x - labelSize.width / 2, location.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
            }

            // The start point is the point's center for a Center line position and otherwise the
            // anchor on the chosen edge. The end point is the label-side location after offset and
            // clamping.
            if (this._linePosition() == LinePosition.Center)
            {
                this._startPoint = rectangle.center;
            }
            else
            {
                this._startPoint = anchor;
            }
            this._endPoint = location;
        }
    }
}
