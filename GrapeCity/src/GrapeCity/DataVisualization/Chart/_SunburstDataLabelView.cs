/*
 * Lays out the data label for one ring segment of a sunburst-style chart, placing it at the
 * segment's middle angle. Labels go either at the centre of the ring band or just inside or
 * outside the outer arc. With Auto, the side is picked by checking whether the label would leave
 * the plot's data-label rectangle. Outside labels are clamped into that rectangle. Start and end
 * points for a connector line are recorded, and labels whose value is null, zero or negative are
 * hidden.
 */
using Math = GrapeCity.DataVisualization.TypeScript.Math;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstDataLabelView : _PointDataLabelView<ISunburstPointView>
    {
        public _SunburstDataLabelView(ISunburstPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }

        public ISunburstPointView _sunburstPointView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Returns the given position unless it is Auto. Otherwise it projects a point from
        /// anglePoint by padding plus textPadding, then extends it by the full text width and
        /// height away from anglePoint. If that far corner falls outside limitRect, it returns
        /// Inside; otherwise it returns Outside. Example: centre (100,100), radius 50, padding 10,
        /// angle 0 and text width 40 give x = 160 + 40 = 200, so a limitRect right edge of 190
        /// yields Inside.
        /// </summary>
        private TextPosition _calcLabelPosition(
            TextPosition position,
            IPoint anglePoint,
            double angle,
            double textPadding,
            ISize textSize,
            double padding,
            IRectangle limitRect)
        {
            if (position != TextPosition.Auto)
            {
                return position;
            }

            var x = anglePoint.x + Math.cos(angle) * (padding + textPadding);
            var y = anglePoint.y + Math.sin(angle) * (padding + textPadding);

            // An x exactly equal to anglePoint.x (straight up or down) adds no width, so only the
            // vertical extent is tested.
            if (x > anglePoint.x)
            {
                x += textSize.width;
            }
            else if (x < anglePoint.x)
            {
                x -= textSize.width;
            }

            if (y > anglePoint.y)
            {
                y += textSize.height;
            }
            else if (y < anglePoint.y)
            {
                y -= textSize.height;
            }

            if (x < limitRect.left || x > limitRect.right || y < limitRect.top || y > limitRect.bottom)
            {
                return TextPosition.Inside;
            }

            return TextPosition.Outside;
        }

        /// <summary>
        /// The label sits at the segment's mid-angle. Its rectangle, start point and end point all
        /// come from the point view's geometry rather than from the incoming rectangle.
        /// </summary>
        protected override void _layoutContent(
            IRender render,
            IRectangle rectangle,
            IRenderContext context)
        {
            var sunburstPointView = this._sunburstPointView();
            var sunburstPlotView = sunburstPointView._getPlotView() as ISunburstPlotView;
            rectangle = sunburstPointView._rectangle();
            var limitRect = sunburstPlotView._getLayoutView()._dataLabelsRectangle();
            // The text is measured against maxWidth with unbounded height, so long text wraps to
            // the width and may grow taller.
            var textSize = this._measure(
                render,
                new Size(maxWidth, double.MaxValue)
            ).Size;

            var padding = this.__option.offset;
            IPoint anglePoint = null, textPoint = null;
            var position = this._position();
            var center = sunburstPointView._getCenter();
            // The mid-angle of the segment is in radians because it feeds Math.cos and Math.sin.
            // For example, start 0 and sweep π/2 give π/4.
            var angle = sunburstPointView._getStartAngle() + sunburstPointView._getSweep() / 2;

            if (position == TextPosition.Center)
            {
                // This is the radius halfway through the band. For example, inner 40 and outer 80
                // give 60.
                var innerRadius =
                    sunburstPointView._getInnerRadius() +
                    (sunburstPointView._getRadius() -
                        sunburstPointView._getInnerRadius()) /
                    2;

                anglePoint = new Point(
                    center.x + Math.cos(angle) * innerRadius,
                    center.y + Math.sin(angle) * innerRadius
                );

                textPoint = anglePoint.clone();
                // Only Center labels are rotated to follow the segment angle; the other branch
                // never sets a text angle.
                this._setTextAngle(angle);
                this._setTextLocation(new Point(textPoint.x, textPoint.y));
                this._textView()._layout(
                    render,
                    new Rect(
                        textPoint.x - textSize.width / 2,
                        textPoint.y - textSize.height / 2,
                        textSize.width,
                        textSize.height
                    ),
                    context
                );
            }
            else
            {
                var radius = sunburstPointView._getRadius();

                // Auto is resolved here with center as the reference point and the outer radius as
                // the base distance, so the test checks a label placed outside the outer arc.
                if (position == TextPosition.Auto)
                {
                    position = this._calcLabelPosition(
                        position,
                        center,
                        angle,
                        radius,
                        textSize,
                        padding,
                        limitRect
                    );
                }

                // This is the point on the outer arc at the mid-angle, used as the connector start
                // unless the line position is Center.
                anglePoint = new Point(
                    center.x + Math.cos(angle) * radius,
                    center.y + Math.sin(angle) * radius
                );

                double left, top;

                // Inside labels are pulled in by the offset and anchored so the text extends back
                // toward the centre. On the right of centre the text's right edge is at textPoint;
                // on the left, its left edge is.
                if (position == TextPosition.Inside)
                {
                    radius -= padding;
                    textPoint = new Point(
                        center.x + Math.cos(angle) * radius,
                        center.y + Math.sin(angle) * radius
                    );

                    if (textPoint.x > center.x)
                    {
                        left = textPoint.x - textSize.width;
                    }
                    else if (textPoint.x < center.x)
                    {
                        left = textPoint.x;
                    }
                    else
                    {
                        // A textPoint level with the centre horizontally centres the text on it.
                        left = textPoint.x - textSize.width / 2;
                    }

                    if (textPoint.y > center.y)
                    {
                        top = textPoint.y - textSize.height;
                    }
                    else if (textPoint.y < center.y)
                    {
                        top = textPoint.y;
                    }
                    else
                    {
                        top = textPoint.y - textSize.height / 2;
                    }
                }
                else
                {
                    // Outside labels are pushed out by the offset and extend away from the centre.
                    radius += padding;
                    textPoint = new Point(
                        center.x + Math.cos(angle) * radius,
                        center.y + Math.sin(angle) * radius
                    );

                    if (textPoint.x > center.x)
                    {
                        // Clamping moves textPoint itself, so the connector end follows the
                        // shifted label.
                        if (textPoint.x + textSize.width > limitRect.right)
                        {
                            textPoint.x = limitRect.right - textSize.width;
                        }

                        left = textPoint.x;
                    }
                    else if (textPoint.x < center.x)
                    {
                        // On the left side textPoint marks the text's right edge, so the check
                        // subtracts the width.
                        if (textPoint.x - textSize.width < limitRect.left)
                        {
                            textPoint.x = limitRect.left + textSize.width;
                        }

                        left = textPoint.x - textSize.width;
                    }
                    else
                    {
                        left = textPoint.x - textSize.width / 2;
                    }

                    if (textPoint.y > center.y)
                    {
                        if (textPoint.y + textSize.height > limitRect.bottom)
                        {
                            textPoint.y = limitRect.bottom - textSize.height;
                        }

                        top = textPoint.y;
                    }
                    else if (textPoint.y < center.y)
                    {
                        // Above the centre, textPoint marks the text's bottom edge.
                        if (textPoint.y - textSize.height < limitRect.top)
                        {
                            textPoint.y = limitRect.top + textSize.height;
                        }

                        top = textPoint.y - textSize.height;
                    }
                    else
                    {
                        top = textPoint.y - textSize.height / 2;
                    }
                }

                this._textView()._layout(
                    render,
                    new Rect(
                        left,
                        top,
                        textSize.width,
                        textSize.height
                    ),
                    context
                );
            }

            // With Center, the connector starts in the middle of the ring band instead of on the
            // outer arc.
            if (this._linePosition() == LinePosition.Center)
            {
                var midRadius =
                    sunburstPointView._getInnerRadius() +
                    (sunburstPointView._getRadius() -
                        sunburstPointView._getInnerRadius()) /
                    2;
                this._startPoint = new Point(
                    center.x + Math.cos(angle) * midRadius,
                    center.y + Math.sin(angle) * midRadius
                );
            }
            else
            {
                this._startPoint = anglePoint;
            }

            // For Center labels this is the label's centre; for the other positions it is the
            // possibly clamped anchor corner next to the arc.
            this._endPoint = textPoint;
        }

        public override bool _isVisible()
        {
            // A null value counts as 0, so missing, zero and negative values hide the label before
            // the base visibility rules run.
            var value = this._sunburstPointView()._value() ?? 0d;

            if (value <= 0)
            {
                return false;
            }

            return base._isVisible();
        }
    }
}
