/*
 * Places one data label around its element's bounding box and records the two end points of its
 * connecting line. ResolvePosition picks a side from the label's text position and placement, or
 * from the element's axis swap, sign and reversal when placement is the zero value.
 * ResolveTextPosition then decides inside or outside, but only when the text position is the zero
 * value. LayoutLabel measures the text and positions the text view on the chosen side. It clamps
 * the label to the data-labels rectangle of the plot's layout view, and finally sets _startPoint
 * and _endPoint.
 */
using System;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Cartesian;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    /// <summary>
    /// T0 must be a series element that also implements ILabelPlacement. T1 supplies the placement
    /// and offset read during layout.
    /// </summary>
    internal abstract class DataLabelLayoutBase<T0, T1> : LayoutBase<T0, T1> where T0 : SeriesElement, ILabelPlacement where T1 : DataLabelSource
    {
        public DataLabelLayoutBase(T0 element, DataLabel2 dataLabel, T1 source) : base(element, dataLabel, source) { }
        /// <summary>
        /// An Auto text position always yields Position.Auto, before placement is looked at.
        /// </summary>
        protected virtual Position ResolvePosition(TextPosition textPosition, Placement placement)
        {
            Boolean reversed;
            Boolean positive;
            if (textPosition == TextPosition.Auto)
                return Position.Auto;
            // With the zero placement the side follows the value's direction. Not swapped:
            // positive is Top and negative is Bottom. Swapped: positive is Right and negative is
            // Left. Reversal flips each pair, so a positive value on a reversed, swapped axis gets
            // Left.
            if (placement == 0)
            {
                var element = buez;
                reversed = element._reversed();
                positive = element._isPositive();
                if (element._getSwapAxes())
                {
                    if (positive)
                    {
                        if (reversed)
                        {
                            return Position.Left;
                        }
                        return Position.Right;
                    }
                    else
                    {
                        if (reversed)
                        {
                            return Position.Right;
                        }
                        return Position.Left;
                    }
                }
                if (positive)
                {
                    if (reversed)
                    {
                        return Position.Bottom;
                    }
                    return Position.Top;
                }
                else
                {
                    if (reversed)
                    {
                        return Position.Top;
                    }
                    return Position.Bottom;
                }
            }
            // Placement is shifted down by one before matching. For example, placement 1 maps to
            // case 0 (Left), 2 to Top, 3 to Right and 4 to Bottom. Any other value gives Auto.
            switch ((int)placement - 1)
            {
                case 1:
                    return Position.Top;
                case 0:
                    return Position.Left;
                case 2:
                    return Position.Right;
                case 3:
                    return Position.Bottom;
                default:
                    return Position.Auto;
            }
        }
        /// <summary>
        /// Returns Inside when a label placed outside on the given side, past the offset, would
        /// cross that edge of bounds. The label box comes from bqcf(), not from bounds. Example:
        /// box top 20, offset 5, height 18 and bounds top 0 give 20 - 5 - 18 = -3 &lt; 0, so the
        /// result is Inside. Auto, or any side that fits, gives Outside.
        /// </summary>
        protected TextPosition ResolveTextPosition(Position position, SizeDef size, BoundingBox bounds, Double offset)
        {
            BoundingBox labelBounds;
            labelBounds = bqcf();
            // The Top test checks the overflow first. A Top label that fits therefore falls
            // through the other branches, none of which match Top, and returns Outside.
            if (labelBounds.top - offset - size.height < bounds.top && position == Position.Top)
            {
                return TextPosition.Inside;
            }
            else if (position == Position.Bottom)
            {
                if (labelBounds.bottom + offset + size.height > bounds.bottom)
                {
                    return TextPosition.Inside;
                }
            }
            else if (position == Position.Left && (labelBounds.left - offset - size.width < bounds.left))
            {
                return TextPosition.Inside;
            }
            else if ((position == Position.Right && (labelBounds.right + offset + size.width > bounds.right)))
            {
                return TextPosition.Inside;
            }
            return TextPosition.Outside;
        }
        protected override void LayoutLabel(IRenderContext2 context, BoundingBox bounds, IRenderOptions options)
        {
            PlotLayoutView plotView;
            TextPosition textPosition;
            Placement placement;
            Position position;
            BoundingBox labelsRectangle;
            SizeDef size;
            Double offset;
            Point2D anchor;
            Point2D labelPoint;
            T1 source;
            T0 element = buez;
            plotView = element._getPlotView();
            textPosition = _position();
            source = bslr;
            placement = source.placement;
            // The text is measured against maxWidth with a height limit of 30. Every branch below
            // uses this measured size.
            size = _measure(context, GeometryFactory.buildSize(maxWidth, 30))._size;
            labelsRectangle = plotView._getLayoutView()._dataLabelsRectangle();
            // From here on, bounds holds the bqcf() box. The anchor starts at its center.
            bounds = bqcf();
            anchor = bounds.center.clone();
            // The side must be known before ResolveTextPosition runs, because that method tests
            // only the chosen side.
            position = ResolvePosition(textPosition, placement);
            offset = source.offset;
            // Only the zero text position is resolved here, against the plot view's rectangle.
            // Explicit Inside or Outside values are kept as given.
            if (textPosition == 0)
            {
                textPosition = ResolveTextPosition(position, size, plotView._rectangle(), offset);
            }
            // For Top, the anchor is the midpoint of the top edge. Inside, labelPoint becomes the
            // label's top edge; outside, it becomes the label's bottom edge. Example: with top
            // 100, offset 4 and height 16, an outside label gets labelPoint.y 96 and spans 80 to
            // 96. If the labels rectangle starts at 85, labelPoint.y becomes 101 and the label
            // spans 85 to 101.
            if (position == Position.Top)
            {
                anchor.y = bounds.top;
                labelPoint = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    labelPoint.y += offset;
                    if (labelPoint.y + size.height > labelsRectangle.bottom)
                    {
                        labelPoint.y = labelsRectangle.bottom - size.height;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width / 2, labelPoint.y, size.width, size.height), options);
                }
                else
                {
                    labelPoint.y -= offset;
                    if (labelPoint.y - size.height < labelsRectangle.top)
                    {
                        labelPoint.y = labelsRectangle.top + size.height;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width / 2, labelPoint.y - size.height, size.width, size.height), options);
                }
            }
            else if (position == Position.Bottom)
            {
                anchor.y = bounds.bottom;
                labelPoint = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    labelPoint.y -= offset;
                    if (labelPoint.y - size.height < labelsRectangle.top)
                    {
                        labelPoint.y = labelsRectangle.top + size.height;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width / 2, labelPoint.y - size.height, size.width, size.height), options);
                }
                else
                {
                    labelPoint.y += offset;
                    if (labelPoint.y + size.height > labelsRectangle.bottom)
                    {
                        labelPoint.y = labelsRectangle.bottom - size.height;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width / 2, labelPoint.y, size.width, size.height), options);
                }
            }
            else if (position == Position.Left)
            {
                anchor.x = bounds.left;
                labelPoint = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    labelPoint.x += offset;
                    if (labelPoint.x + size.width > labelsRectangle.right)
                    {
                        labelPoint.x = labelsRectangle.right - size.width;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
                else
                {
                    labelPoint.x -= offset;
                    if (labelPoint.x - size.width < labelsRectangle.left)
                    {
                        labelPoint.x = labelsRectangle.left + size.width;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
            }
            else if (position == Position.Right)
            {
                anchor.x = bounds.right;
                labelPoint = anchor.clone();
                if (textPosition == TextPosition.Inside)
                {
                    labelPoint.x -= offset;
                    if (labelPoint.x - size.width < labelsRectangle.left)
                    {
                        labelPoint.x = labelsRectangle.left + size.width;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
                else
                {
                    labelPoint.x += offset;
                    if (labelPoint.x + size.width > labelsRectangle.right)
                    {
                        labelPoint.x = labelsRectangle.right - size.width;
                    }
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
            }
            else
            {
                labelPoint = anchor.clone();
                if ((labelPoint.x + size.width / 2 > labelsRectangle.right))
                {
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelsRectangle.right - size.width, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
                else if (labelPoint.x - size.width / 2 < labelsRectangle.left)
                {
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelsRectangle.left, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
                else
                {
                    _textView()._layout(context, GeometryFactory.buildRectangle(labelPoint.x - size.width / 2, labelPoint.y - size.height / 2, size.width, size.height), options);
                }
            }
            // The line starts at the box center for an Auto line position, otherwise at the edge
            // anchor. It ends at labelPoint, which is the label's near edge after clamping.
            if (_linePosition() == LinePosition.Auto)
            {
                _startPoint = bounds.center;
            }
            else
            {
                _startPoint = anchor;
            }
            _endPoint = labelPoint;
        }
    }
}
