/*
 * Lays out a symbol point's data label when its placement is Inside and leaves every other
 * placement to the inherited layout. A subclass picks the side of the point through
 * _calculatePosition. The measured text is then set against an edge of the point's rectangle,
 * moved by the configured offset and kept inside the plot's data-label rectangle. The edge point
 * and the final anchor are stored in _startPoint and _endPoint for the leader line.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _XySymbolPointDataLabelView<TOwnerView> : _XyPointDataLabelView<TOwnerView>
        where TOwnerView : ISymbolPointView
    {
        public _XySymbolPointDataLabelView(TOwnerView ownerView, IDataLabelContent content, IPlotConfigTextOption option) : base(ownerView, content, option)
        {
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            Placement placement = __option.placement;
            if (placement != Placement.Inside)
            {
                base._layoutContent(render, rectangle, context);
                return;
            }

            TextPosition textPosition = _position();

            IPlotView plotView = _pointView._getPlotView();
            // The side is computed from the unresolved text position, so an Auto setting still
            // yields a side here and is resolved only further down.
            Position calculatedPosition = _calculatePosition(textPosition, placement);

            // The incoming rectangle is replaced by the point's own rectangle. Clamping below uses
            // the data-label rectangle, while Auto resolution uses the plot rectangle.
            rectangle = _pointView._rectangle();
            IRectangle plotRectangle = plotView._getLayoutView()._dataLabelsRectangle();
            // Height is unbounded, so only maxWidth limits how the text wraps.
            ISize size = _measure(render, new Size(maxWidth, double.MaxValue))._size;

            double offset = __option.offset;
            // center is a copy because each branch moves it onto an edge of the point, and it
            // later becomes _startPoint.
            IPoint center = rectangle.center.clone();

            IPoint startPointCore = null;

            if (textPosition == TextPosition.Auto)
            {
                // Any result other than Inside sends the branches below to their outer variant.
                textPosition = _calculateAutoTextPosition(calculatedPosition, size, plotView._rectangle(), offset);
            }

            switch (calculatedPosition)
            {
                case Position.Top:
                    // Inside anchors on the rectangle's bottom edge and lays the text toward
                    // larger y. The other variant anchors on the top edge and lays the text toward
                    // smaller y.
                    if (textPosition == TextPosition.Inside)
                    {
                        center.y = rectangle.bottom;
                        startPointCore = center.clone();
                        startPointCore.y += offset;
                        // This pulls the anchor back so the text box ends at the data-label
                        // rectangle's bottom instead of crossing it.
                        if (startPointCore.y + size.height > plotRectangle.bottom)
                        {
                            startPointCore.y = plotRectangle.bottom - size.height;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width / 2, startPointCore.y, size.width, size.height), context);
                    }
                    else
                    {
                        center.y = rectangle.top;
                        startPointCore = center.clone();
                        startPointCore.y -= offset;
                        // Example: top 50, offset 5 and height 20 give an anchor at 45. Since 45 -
                        // 20 = 25 is above the data-label top of 40, the anchor moves to 60 and
                        // the box spans 40 to 60.
                        if (startPointCore.y - size.height < plotRectangle.top)
                        {
                            startPointCore.y = plotRectangle.top + size.height;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width / 2, startPointCore.y - size.height, size.width, size.height), context);
                    }
                    break;
                case Position.Bottom:
                    // This mirrors Top. Inside uses the top edge with the text toward smaller y;
                    // otherwise the bottom edge is used with the text toward larger y.
                    if (textPosition == TextPosition.Inside)
                    {
                        center.y = rectangle.top;
                        startPointCore = center.clone();
                        startPointCore.y -= offset;
                        if (startPointCore.y - size.height < plotRectangle.top)
                        {
                            startPointCore.y = plotRectangle.top + size.height;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width / 2, startPointCore.y - size.height, size.width, size.height), context);
                    }
                    else
                    {
                        center.y = rectangle.bottom;
                        startPointCore = center.clone();
                        startPointCore.y += offset;
                        if (startPointCore.y + size.height > plotRectangle.bottom)
                        {
                            startPointCore.y = plotRectangle.bottom - size.height;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width / 2, startPointCore.y, size.width, size.height), context);
                    }
                    break;
                case Position.Left:
                    // This is the horizontal counterpart. Inside for Left anchors on the right
                    // edge, with the text extending toward larger x and centred vertically on the
                    // point. The clamp keeps the box within the data-label rectangle's right edge.
                    if (textPosition == TextPosition.Inside)
                    {
                        center.x = rectangle.right;
                        startPointCore = center.clone();
                        startPointCore.x += offset;
                        if (startPointCore.x + size.width > plotRectangle.right)
                        {
                            startPointCore.x = plotRectangle.right - size.width;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    else
                    {
                        center.x = rectangle.left;
                        startPointCore = center.clone();
                        startPointCore.x -= offset;
                        if (startPointCore.x - size.width < plotRectangle.left)
                        {
                            startPointCore.x = plotRectangle.left + size.width;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    break;
                case Position.Right:
                    // This mirrors Left. Inside anchors on the left edge, and the text extends
                    // toward smaller x.
                    if (textPosition == TextPosition.Inside)
                    {
                        center.x = rectangle.left;
                        startPointCore = center.clone();
                        startPointCore.x -= offset;
                        if (startPointCore.x - size.width < plotRectangle.left)
                        {
                            startPointCore.x = plotRectangle.left + size.width;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x - size.width, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    else
                    {
                        center.x = rectangle.right;
                        startPointCore = center.clone();
                        startPointCore.x += offset;
                        if (startPointCore.x + size.width > plotRectangle.right)
                        {
                            startPointCore.x = plotRectangle.right - size.width;
                        }
                        _textView()._layout(render, new Rect(startPointCore.x, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    break;
                default:
                    // Position.None and any other value centre the text on the point and shift it
                    // sideways only to keep it in the data-label rectangle. Example: centre x 95,
                    // width 20 and right edge 100 put the box at 80 to 100. Vertical overflow is
                    // not adjusted in this case.
                    startPointCore = center.clone();
                    if (startPointCore.x + size.width / 2 > plotRectangle.right)
                    {
                        _textView()._layout(render, new Rect(plotRectangle.right - size.width, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    else if (startPointCore.x - size.width / 2 < plotRectangle.left)
                    {
                        _textView()._layout(render, new Rect(plotRectangle.left, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    else
                    {
                        _textView()._layout(render, new Rect(startPointCore.x - size.width / 2, startPointCore.y - size.height / 2, size.width, size.height), context);
                    }
                    break;
            }

            // The leader line starts at the point's centre when the line position is Center.
            // Otherwise it starts at the edge point chosen above, which in the default case is
            // still the centre.
            if (LinePosition.Center == _linePosition())
            {
                _startPoint = rectangle.center;
            }
            else
            {
                _startPoint = center;
            }

            // The line ends at the clamped anchor, not at a corner of the text box.
            _endPoint = startPointCore;
        }
    }
}
