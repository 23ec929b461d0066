/*
 * Places a data label for a symbol point on a radial plot, either in a rectangle passed in or
 * around the point along its angle from the plot center. The layout reads the point's angle
 * (_getSweep), the plot center (_getCenterPoint) and the axis radius (the overridable
 * _calculateRadius), and resolves an Auto position. It then lays out the text and records the
 * start and end points of the label line.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using System;
    using TS = GrapeCity.DataVisualization.TypeScript;

    public class _RadialSymbolDataLabelView : _RadialDataLabelView<ISymbolCartesianPointView>
    {
        public _RadialSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option)
            : base(pointView, content, option)
        {
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A rectangle passed in takes the base layout, and the line points below are left
            // unset.
            if (rectangle != null)
                base._layoutContent(render, rectangle, context);
            else
            {
                var cartesianGroupView = this._cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
                rectangle = this._cartesianPointView()._rectangle();
                var plotAreaRectangle = cartesianGroupView._getCartesianPlotView()._getLayoutView()._dataLabelsRectangle();
                // Only the width is bounded, by maxWidth, so the text can grow to any height.
                var size = this._measure(render, new Size(this.maxWidth, double.MaxValue)).Size;

                var offset = this.__option.offset;
                var startPoint = rectangle.center.clone();
                IPoint endPoint = null;
                var position = this._position();

                // A centered label ignores offset and angle, so it needs neither the sweep nor the
                // radius.
                if (position == TextPosition.Center)
                {
                    endPoint = startPoint.clone();
                    this._textView()._layout(render, new Rect(endPoint.x - size.width / 2, endPoint.y - size.height / 2, size.width, size.height), context);
                }
                else
                {
                    var centerPoint = this._getCenterPoint();
                    var sweep = this._getSweep().Value;
                    // The sweep must not be null here, because .Value is read at once.
                    var calculatedRadius = this._calculateRadius(cartesianGroupView._verticalAxisView() as IRadialAxisView, sweep).Value;

                    // The configured offset is passed as the text block distance for the Auto
                    // check.
                    if (position == TextPosition.Auto)
                        position = this._calculateAutoPosition(position, centerPoint, sweep, calculatedRadius, size, offset);

                    double left;
                    double top;
                    if (position == TextPosition.Inside)
                    {
                        // Inside moves the anchor toward the center by offset along the angle.
                        endPoint = new Point(startPoint.x - TS.Math.cos(sweep) * offset, startPoint.y - TS.Math.sin(sweep) * offset);

                        // The text is aligned so it extends from the anchor toward the center. For
                        // example, right of center its right edge sits on the anchor, and directly
                        // above or below center it is centered.
                        if (endPoint.x > centerPoint.x)
                            left = endPoint.x - size.width;
                        else if (endPoint.x < centerPoint.x)
                            left = endPoint.x;
                        else
                            left = endPoint.x - size.width / 2;

                        if (endPoint.y > centerPoint.y)
                            top = endPoint.y - size.height;
                        else if (endPoint.y < centerPoint.y)
                            top = endPoint.y;
                        else
                            top = endPoint.y - size.height / 2;
                    }
                    else
                    {
                        // Outside moves the anchor away from the center, and the text extends
                        // outward from it.
                        endPoint = new Point(startPoint.x + TS.Math.cos(sweep) * offset, startPoint.y + TS.Math.sin(sweep) * offset);

                        if (endPoint.x > centerPoint.x)
                        {
                            if (endPoint.x + size.width > plotAreaRectangle.right)
                                endPoint.x = plotAreaRectangle.right - size.width;
                            left = endPoint.x;
                        }
                        else if (endPoint.x < centerPoint.x)
                        {
                            // On the left side, clamping sets endPoint.x to plot left + width, so
                            // left becomes exactly the plot's left edge. For example, with left 0,
                            // width 40 and anchor x 25, endPoint.x becomes 40 and left becomes 0.
                            // The other three sides work the same way.
                            if (endPoint.x - size.width < plotAreaRectangle.left)
                                endPoint.x = plotAreaRectangle.left + size.width;
                            left = endPoint.x - size.width;
                        }
                        else
                            left = endPoint.x - size.width / 2;

                        if (endPoint.y > centerPoint.y)
                        {
                            if (endPoint.y + size.height > plotAreaRectangle.bottom)
                                endPoint.y = plotAreaRectangle.bottom - size.height;
                            top = endPoint.y;
                        }
                        else if (endPoint.y < centerPoint.y)
                        {
                            if (endPoint.y - size.height < plotAreaRectangle.top)
                                endPoint.y = plotAreaRectangle.top + size.height;
                            top = endPoint.y - size.height;
                        }
                        else
                            top = endPoint.y - size.height / 2;
                    }

                    this._textView()._layout(render, new Rect(left, top, size.width, size.height), context);
                }

                if (this._linePosition() == LinePosition.Center)
                    this._startPoint = rectangle.center;
                else
                    this._startPoint = startPoint;
                // The line ends at the moved and clamped anchor, not at the text's corner.
                this._endPoint = endPoint;
            }
        }

        /// <summary>
        /// Only Auto is resolved; any other position is returned unchanged.
        /// </summary>
        private TextPosition _calculateAutoPosition(TextPosition position, IPoint centerPoint, double sweep, double r, ISize size, System.Nullable<double> textBlockR)
        {
            if (position != TextPosition.Auto)
                return position;

            if (textBlockR == null)
                textBlockR = 0;

            {
                // The probe point lies textBlockR along the sweep angle from the point's own
                // center, not from the plot center.
                var center = this._cartesianPointView()._rectangle().center;

                var x = center.x + TS.Math.cos(sweep) * textBlockR.Value;
                var y = center.y + TS.Math.sin(sweep) * textBlockR.Value;
                return this._calculateTextAutoPositionBy(x, y, centerPoint, r, sweep, size);
            }
        }

        private System.Nullable<double> _getSweep()
        {
            var cartesianGroupView = this._cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
            var cartesianPointView = this._cartesianPointView();

            // With swapped axes, the angle comes from the x axis scale at the point's x index.
            // Otherwise it comes from the y axis scale at its display value.
            if (cartesianGroupView._getCartesianPlotView()._swapAxes())
            {
                var offsetValue = cartesianGroupView._xAxisView()._scaleModel._value(cartesianPointView._getXValueIndex());
                return offsetValue;
            }

            var displayValue = cartesianPointView._getDisplayValue();
            if (displayValue != null)
            {
                var offsetValue = cartesianGroupView._yAxisView()._scaleModel._value(displayValue.value);
                return offsetValue;
            }

            // A point with no display value has no angle.
            return null;
        }

        private IPoint _getCenterPoint()
        {
            var cartesianGroupView = this._cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
            // The plot center comes from the group view's cx and cy, and sets the inward and
            // outward direction used above.
            return new Point(cartesianGroupView._cx(), cartesianGroupView._cy());
        }
    }
}
