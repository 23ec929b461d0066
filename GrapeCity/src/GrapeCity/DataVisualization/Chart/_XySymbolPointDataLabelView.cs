/*
 * Lays out a symbol point's data label text when placement is Auto; any other placement defers
 * wholly to the base layout. A side from _calculatePosition and an inside or outside choice become
 * one of four edge flags, or a centred case. The text rectangle is then offset from the point's
 * rectangle and pushed back inside the plot's data-label boundary. It also records the start and
 * end points of the label's connecting line.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XySymbolPointDataLabelView<TOwnerView> : _XyPointDataLabelView<TOwnerView> where TOwnerView : ISymbolPointView
    {
        public _XySymbolPointDataLabelView(TOwnerView ownerView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
            : base(ownerView, content, option)
        {
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            Placement placement = __option.placement;
            if (placement != Placement.Auto)
            {
                // This early return also leaves _startPoint and _endPoint unset by this method.
                base._layoutContent(render, rectangle, context);
                return;
            }

            TextPosition textPosition = _position();
            var pointView = _pointView;
            var layoutView = pointView._getPlotView();

            Position renderPosition = _calculatePosition(textPosition, placement);
            // The rectangle argument is ignored and replaced by the point's own rectangle; base_
            // starts at its centre.
            rectangle = pointView._rectangle();
            IRectangle boundary = layoutView._getLayoutView()._dataLabelsRectangle();
            // Text width is limited to maxWidth, and height is unbounded.
            ISize textSize = _measure(render, new Size(maxWidth, double.MaxValue)).Size;
            double offset = __option.offset;
            IPoint base_ = rectangle.center.clone();
            IPoint location = null;

            if (textPosition == TextPosition.Auto)
            {
                // Auto is resolved here to a concrete text position from the side, the text size,
                // the plot rectangle and the offset.
                textPosition = _calculateAutoTextPosition(renderPosition, textSize, layoutView._rectangle(), offset);
            }

            bool above;
            bool below;
            bool left;
            bool right;
            // Inside flips the side. For example, Top with Inside sets below, so the text goes
            // under the point's bottom edge instead of over its top edge.
            bool inside = textPosition == TextPosition.Inside;

            if (renderPosition == Position.Top)
            {
                above = !inside;
                below = inside;
                left = false;
                right = false;
            }
            else if (renderPosition == Position.Bottom)
            {
                above = inside;
                below = !inside;
                left = false;
                right = false;
            }
            else if (renderPosition == Position.Left)
            {
                above = false;
                below = false;
                left = !inside;
                right = inside;
            }
            else if (renderPosition == Position.Right)
            {
                above = false;
                below = false;
                left = inside;
                right = !inside;
            }
            else
            {
                // Position.None, and any side not listed, clears all flags and falls to the
                // centred case.
                above = false;
                below = false;
                left = false;
                right = false;
            }

            if (above)
            {
                // location.y is the text's bottom edge. Example: top 50, offset 5, text height 20,
                // boundary.top 40 gives location.y 45. Since 25 is below 40, location.y becomes 60
                // and the text spans 40 to 60.
                base_.y = rectangle.top;
                location = base_.clone();
                location.y -= offset;
                if (location.y - textSize.height < boundary.top)
                {
                    location.y = boundary.top + textSize.height;
                }
                _textView()._layout(render, new Rect(location.x - textSize.width / 2, location.y - textSize.height, textSize.width, textSize.height), context);
            }
            else if (below)
            {
                // Mirror of the above case: location.y is the text's top edge, clamped so its
                // bottom stays at or above boundary.bottom.
                base_.y = rectangle.bottom;
                location = base_.clone();
                location.y += offset;
                if (location.y + textSize.height > boundary.bottom)
                {
                    location.y = boundary.bottom - textSize.height;
                }
                _textView()._layout(render, new Rect(location.x - textSize.width / 2, location.y, textSize.width, textSize.height), context);
            }
            else if (left)
            {
                // location.x is the text's right edge, clamped so its left edge stays at or right
                // of boundary.left; the text is centred vertically on the point.
                base_.x = rectangle.left;
                location = base_.clone();
                location.x -= offset;
                if (location.x - textSize.width < boundary.left)
                {
                    location.x = boundary.left + textSize.width;
                }
                _textView()._layout(render, new Rect(location.x - textSize.width, location.y - textSize.height / 2, textSize.width, textSize.height), context);
            }
            else if (right)
            {
                // Mirror of the left case: location.x is the text's left edge, clamped so its
                // right edge stays at or left of boundary.right.
                base_.x = rectangle.right;
                location = base_.clone();
                location.x += offset;
                if (location.x + textSize.width > boundary.right)
                {
                    location.x = boundary.right - textSize.width;
                }
                _textView()._layout(render, new Rect(location.x, location.y - textSize.height / 2, textSize.width, textSize.height), context);
            }
            else
            {
                // Only horizontal overflow is adjusted here, by snapping the text to whichever
                // boundary edge it crosses. location stays at the centre, so the line ends there.
                location = base_.clone();
                if (location.x + textSize.width / 2 > boundary.right)
                {
                    _textView()._layout(render, new Rect(boundary.right - textSize.width, location.y - textSize.height / 2, textSize.width, textSize.height), context);
                }
                else if (location.x - textSize.width / 2 < boundary.left)
                {
                    _textView()._layout(render, new Rect(boundary.left, location.y - textSize.height / 2, textSize.width, textSize.height), context);
                }
                else
                {
                    _textView()._layout(render, new Rect(location.x - textSize.width / 2, location.y - textSize.height / 2, textSize.width, textSize.height), context);
                }
            }

            // The line starts at the point's centre or at the edge anchor base_. It ends at
            // location, the clamped text edge nearest the point.
            if (_linePosition() == LinePosition.Center)
            {
                _startPoint = rectangle.center;
            }
            else
            {
                _startPoint = base_;
            }

            _endPoint = location;
        }
    }
}
