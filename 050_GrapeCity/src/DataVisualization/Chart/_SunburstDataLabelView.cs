/*
 * Places and sizes the data label for one sunburst segment, and decides whether the label is shown
 * at all. Layout measures the text and takes the angle halfway through the segment's sweep. It
 * then puts the label in one of three places: rotated at the ring's middle radius (Center), just
 * inside the outer edge (Inside), or beyond it and clamped to the plot's data-label rectangle
 * (anything else). Auto is first turned into Inside or Outside by a bounds test. Layout also
 * records a connector from a point on the segment to the text point. Labels whose point value is
 * null, zero or negative are hidden.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Specialises the point data label for sunburst segments, whose geometry (centre, radii, start
    /// angle and sweep) comes from the owning point view.
    /// </summary>
    public class _SunburstDataLabelView : _PointDataLabelView<ISunburstPointView>
    {
        public _SunburstDataLabelView(ISunburstPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }

        public ISunburstPointView _sunburstPointView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// Returns the given position unless it is Auto. For Auto it projects a point offset+radius
        /// along the angle, then pushes it one full label width and height further from the centre
        /// on each axis where it differs. If that corner leaves the bounds it returns Inside,
        /// otherwise Outside. For example, with centre (100,100), angle 0, radius 50, offset 10 and
        /// width 40, x = 160+40 = 200; if bounds.right is 180 the result is Inside.
        /// </summary>
        TextPosition _autoPosition(TextPosition position, IPoint center, double angle, double radius, ISize size, double offset, IRectangle bounds) {
            if (position != TextPosition.Auto)
                return position;
            var x = center.x + Math.cos(angle) * (offset + radius);
            var y = center.y + Math.sin(angle) * (offset + radius);
            if (x > center.x)
                x += size.width;
            else if (x < center.x)
                x -= size.width;
            if (y > center.y)
                y += size.height;
            else if (y < center.y)
                y -= size.height;
            if (x < bounds.left || x > bounds.right || y < bounds.top || y > bounds.bottom)
                return TextPosition.Inside;
            return TextPosition.Outside;
        }

        /// <summary>
        /// The incoming rectangle is replaced by the point view's own rectangle. Placement is
        /// driven by the segment geometry and the layout view's data-label rectangle.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            double radius = 0;
            var dataPointView = this._sunburstPointView();
            var plotView = dataPointView._getPlotView() as ISunburstPlotView;
            rectangle = dataPointView._rectangle();
            var labelsRectangle = plotView._getLayoutView()._dataLabelsRectangle();
            // Measuring against maxWidth with unbounded height lets the text wrap to maxWidth
            // while its height grows as needed.
            var size = this._measure(render, new Size(this.maxWidth, double.MaxValue))._size;
            var offset = __option.offset;
            IPoint anchorPoint = null;
            IPoint textPoint = null;
            var position = this._position();
            var center = dataPointView._getCenter();
            // Despite the name, this is the mid-angle of the segment in radians, as passed to
            // Math.cos and Math.sin. For example, a start of 0 and a sweep of π/2 give π/4.
            var startAngle = dataPointView._getStartAngle() + dataPointView._getSweep() / 2;
            if (position == TextPosition.Center)
            {
                // Halfway between the inner and outer radii. For example, inner 40 and outer 80
                // give 60.
                var middleRadius = dataPointView._getInnerRadius() + (dataPointView._getRadius() - dataPointView._getInnerRadius()) / 2;
                anchorPoint = new Point(center.x + Math.cos(startAngle) * middleRadius, center.y + Math.sin(startAngle) * middleRadius);
                textPoint = anchorPoint.clone();
                // A centred label is rotated to the mid-angle, and its box is centred on the
                // anchor.
                this._setTextAngle(startAngle);
                this._setTextLocation(new Point(textPoint.x, textPoint.y));
                this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y - size.height / 2, size.width, size.height), context);
            }
            else
            {
                // Inside and Outside labels both anchor on the segment's outer edge.
                radius = dataPointView._getRadius();
                if (position == TextPosition.Auto)
                    position = this._autoPosition(position, center, startAngle, radius, size, offset, labelsRectangle);
                anchorPoint = new Point(center.x + Math.cos(startAngle) * radius, center.y + Math.sin(startAngle) * radius);
                if (position == TextPosition.Inside)
                {
                    // Inside labels move toward the centre by the offset. The box is then placed
                    // so the text extends from textPoint back toward the centre. On the right half
                    // the box's right edge sits at textPoint, and below the centre (larger y) its
                    // bottom edge does.
                    radius -= offset;
                    textPoint = new Point(center.x + Math.cos(startAngle) * radius, center.y + Math.sin(startAngle) * radius);
                    if (textPoint.x > center.x)
                    {
                        // Comparisons are against the centre's exact coordinates. Only an angle
                        // that lands exactly on an axis reaches the middle-aligned branches.
                        if (textPoint.y > center.y)
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y - size.height, size.width, size.height), context);
                        else if (textPoint.y < center.y)
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y, size.width, size.height), context);
                        else
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                    else if (textPoint.x < center.x)
                    {
                        if (textPoint.y > center.y)
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y - size.height, size.width, size.height), context);
                        else if (textPoint.y < center.y)
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y, size.width, size.height), context);
                        else
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                    else
                    {
                        if (textPoint.y > center.y)
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y - size.height, size.width, size.height), context);
                        else if (textPoint.y < center.y)
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y, size.width, size.height), context);
                        else
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                }
                else
                {
                    // Outside labels move away from the centre by the offset. The box extends
                    // outward from textPoint, which is first pulled back so the box stays within
                    // the data-label rectangle.
                    radius += offset;
                    textPoint = new Point(center.x + Math.cos(startAngle) * radius, center.y + Math.sin(startAngle) * radius);
                    if (textPoint.x > center.x)
                    {
                        // On the right half textPoint is the box's left edge, so the clamp keeps
                        // its right edge at or before labelsRectangle.right.
                        if (textPoint.x + size.width > labelsRectangle.right)
                            textPoint.x = labelsRectangle.right - size.width;
                        if (textPoint.y > center.y)
                        {
                            if (textPoint.y + size.height > labelsRectangle.bottom)
                                textPoint.y = labelsRectangle.bottom - size.height;
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y, size.width, size.height), context);
                        }
                        else if (textPoint.y < center.y)
                        {
                            // Above the centre textPoint.y is the box's bottom edge. Setting it to
                            // top + height puts the box's top exactly on labelsRectangle.top.
                            if (textPoint.y - size.height < labelsRectangle.top)
                                textPoint.y = labelsRectangle.top + size.height;
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                            this._textView()._layout(render, new Rect(textPoint.x, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                    else if (textPoint.x < center.x)
                    {
                        // On the left half textPoint.x is the box's right edge. Setting it to left
                        // + width puts the box's left edge on labelsRectangle.left.
                        if (textPoint.x - size.width < labelsRectangle.left)
                            textPoint.x = labelsRectangle.left + size.width;
                        if (textPoint.y > center.y)
                        {
                            if (textPoint.y + size.height > labelsRectangle.bottom)
                                textPoint.y = labelsRectangle.bottom - size.height;
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y, size.width, size.height), context);
                        }
                        else if (textPoint.y < center.y)
                        {
                            if (textPoint.y - size.height < labelsRectangle.top)
                                textPoint.y = labelsRectangle.top + size.height;
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                            this._textView()._layout(render, new Rect(textPoint.x - size.width, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                    else
                    {
                        // A label straight above or below the centre is centred horizontally, and
                        // only its vertical overflow is clamped.
                        if (textPoint.y > center.y)
                        {
                            if (textPoint.y + size.height > labelsRectangle.bottom)
                                textPoint.y = labelsRectangle.bottom - size.height;
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y, size.width, size.height), context);
                        }
                        else if (textPoint.y < center.y)
                        {
                            if (textPoint.y - size.height < labelsRectangle.top)
                                textPoint.y = labelsRectangle.top + size.height;
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                            this._textView()._layout(render, new Rect(textPoint.x - size.width / 2, textPoint.y - size.height / 2, size.width, size.height), context);
                    }
                }
            }

            // With LinePosition.Center the connector starts at the ring's middle radius. Otherwise
            // it starts at the anchor, which is the outer edge for Inside and Outside labels and
            // the middle radius for Center labels.
            if (_linePosition() == LinePosition.Center)
            {
                var middleRadius = dataPointView._getInnerRadius() + (dataPointView._getRadius() - dataPointView._getInnerRadius()) / 2;
                this._startPoint = new Point(center.x + Math.cos(startAngle) * middleRadius, center.y + Math.sin(startAngle) * middleRadius);
            }
            else
                this._startPoint = anchorPoint;
            // The connector ends at textPoint after any clamping, so for clamped outside labels it
            // points to the moved text rather than the ideal spot.
            this._endPoint = textPoint;
        }

        public override bool _isVisible()
        {
            // A missing value counts as 0, so segments without a value never show a label.
            double? val = _sunburstPointView()._value();
            if (!val.HasValue)
                val = 0;
            double max = 0;
            // Only strictly positive values reach the base visibility check; zero and negative
            // values are always hidden.
            if (val <= max)
                return false;
            else
                return base._isVisible();
        }
    }
}
