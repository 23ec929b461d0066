/*
 * Lays out data labels for symbol points on radial plots. When no rectangle is supplied, it
 * measures the text, takes the point's angle and the plot centre, and resolves Auto through an
 * auto-position check. It then places the text centred on the point, pushed back toward the centre
 * (Inside), or pushed outward and clamped to the data-labels rectangle (any other position). The
 * radius comes from the overridable _calculateRadius, so subclasses change the outline the Auto
 * check uses. It finishes by storing the leader line's start and end points.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Data label view for symbol points of radial plots.
    /// </summary>
    public class _RadialSymbolDataLabelView : _RadialDataLabelView<ISymbolCartesianPointView>
    {
        public _RadialSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }

        /// <summary>
        /// A supplied rectangle sends layout to the base class unchanged. Only the null case runs
        /// the radial placement below, and each of its paths ends by setting _startPoint and
        /// _endPoint.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (rectangle != null)
            {
                base._layoutContent(render, rectangle, context);
                return;
            }

            var groupView = _cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
            rectangle = _cartesianPointView()._rectangle();
            var plotRect = groupView._getCartesianPlotView()._getLayoutView()._dataLabelsRectangle();
            // Width is capped by maxWidth while height is unbounded, so the measured size decides
            // how far the text box reaches from its anchor.
            var size = _measure(render, new Size(maxWidth, double.MaxValue))._size;
            var offset = __option.offset;
            // Cloned so the anchor can be derived without sharing the rectangle's center object.
            var point = rectangle.center.clone();
            IPoint nullPoint = null;
            var position = _position();
            if (position == GrapeCity.DataVisualization.Options.TextPosition.Center)
            {
                nullPoint = point.clone();
                _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y - size.height / 2d, size.width, size.height), context);
            }
            else
            {
                var center = __getDataLabelDefaultCenter();
                var sweep = __getAxisYValue().Value;
                // The radius feeds only the Auto check; the placement branches below use the
                // offset and angle alone.
                var radius = _calculateRadius(groupView._verticalAxisView() as IRadialAxisView, sweep).Value;
                if (position == GrapeCity.DataVisualization.Options.TextPosition.Auto)
                {
                    position = this.___afterCheckingPositionIsNone(position, center, sweep, radius, size, offset);
                }

                // Inside moves the anchor offset units back along the angle. The text then sits on
                // the anchor's side facing the plot centre: an anchor right of centre gets the
                // text's right edge, and an anchor below centre (greater y) gets its bottom edge.
                // On an axis where the anchor equals the centre, the text is centred on that axis.
                // No clamping is done here.
                if (position == GrapeCity.DataVisualization.Options.TextPosition.Inside)
                {
                    nullPoint = new Point(point.x - GrapeCity.DataVisualization.TypeScript.Math.cos(sweep) * offset, point.y - GrapeCity.DataVisualization.TypeScript.Math.sin(sweep) * offset);
                    if (nullPoint.x > center.x)
                    {
                        if (nullPoint.y > center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                    else if (nullPoint.x < center.x)
                    {
                        if (nullPoint.y > center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                    else
                    {
                        if (nullPoint.y > center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                }
                else
                {
                    // Every non-Inside position pushes the anchor offset units outward along the
                    // angle and places the text on the side away from the centre. Before layout,
                    // the anchor is clamped so the box stays within plotRect. An axis on which the
                    // anchor equals the centre is neither clamped nor pushed; the text is centred
                    // on it.
                    nullPoint = new Point(point.x + GrapeCity.DataVisualization.TypeScript.Math.cos(sweep) * offset, point.y + GrapeCity.DataVisualization.TypeScript.Math.sin(sweep) * offset);
                    if (nullPoint.x > center.x)
                    {
                        if (nullPoint.x + size.width > plotRect.right)
                        {
                            nullPoint.x = plotRect.right - size.width;
                        }

                        if (nullPoint.y > center.y)
                        {
                            if (nullPoint.y + size.height > plotRect.bottom)
                            {
                                nullPoint.y = plotRect.bottom - size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            // Here the text sits above the anchor (y - height), so the limit is
                            // top + height. For example, top 10, height 20 and anchor y 25 give 25
                            // - 20 = 5 < 10, so y becomes 30 and the text spans 10 to 30.
                            if (nullPoint.y - size.height < plotRect.top)
                            {
                                nullPoint.y = plotRect.top + size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                    else if (nullPoint.x < center.x)
                    {
                        // Left-side text is placed at x - width, so the clamp keeps x at least
                        // left + width. For example, left 0, width 40 and x 15 make x 40, giving a
                        // box from 0 to 40.
                        if (nullPoint.x - size.width < plotRect.left)
                        {
                            nullPoint.x = plotRect.left + size.width;
                        }

                        if (nullPoint.y > center.y)
                        {
                            if (nullPoint.y + size.height > plotRect.bottom)
                            {
                                nullPoint.y = plotRect.bottom - size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            if (nullPoint.y - size.height < plotRect.top)
                            {
                                nullPoint.y = plotRect.top + size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                    else
                    {
                        if (nullPoint.y > center.y)
                        {
                            if (nullPoint.y + size.height > plotRect.bottom)
                            {
                                nullPoint.y = plotRect.bottom - size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y, size.width, size.height), context);
                        }
                        else if (nullPoint.y < center.y)
                        {
                            if (nullPoint.y - size.height < plotRect.top)
                            {
                                nullPoint.y = plotRect.top + size.height;
                            }

                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y - size.height, size.width, size.height), context);
                        }
                        else
                        {
                            _textView()._layout(render, new Rect(nullPoint.x - size.width / 2d, nullPoint.y - size.height / 2d, size.width, size.height), context);
                        }
                    }
                }
            }

            // The leader line starts at the symbol centre either way, as the rectangle's center
            // object or as the clone taken earlier. It ends at the anchor, which for Inside and
            // outside placements is the offset, possibly clamped, point rather than the text box.
            if (_linePosition() == GrapeCity.DataVisualization.Options.LinePosition.Center)
            {
                _startPoint = rectangle.center;
            }
            else
            {
                _startPoint = point;
            }

            _endPoint = nullPoint;
        }

        /// <summary>
        /// Resolves Auto into a concrete position, and other positions pass through unchanged. A
        /// missing offset counts as zero, and the outward anchor is computed as in the outside
        /// branch of _layoutContent before _calculateTextAutoPositionBy decides. If that returns
        /// anything but Inside, the caller lays the text out as an outside label.
        /// </summary>
        private GrapeCity.DataVisualization.Options.TextPosition ___afterCheckingPositionIsNone(GrapeCity.DataVisualization.Options.TextPosition position, IPoint center, double sweep, double radius, ISize size, double? offset)
        {
            if (position != GrapeCity.DataVisualization.Options.TextPosition.Auto)
            {
                return position;
            }

            if (!offset.HasValue)
            {
                offset = 0d;
            }

            var rectCenter = _cartesianPointView()._rectangle().center;
            var x = rectCenter.x + GrapeCity.DataVisualization.TypeScript.Math.cos(sweep) * offset.Value;
            var y = rectCenter.y + GrapeCity.DataVisualization.TypeScript.Math.sin(sweep) * offset.Value;
            return _calculateTextAutoPositionBy(x, y, center, radius, sweep, size);
        }

        /// <summary>
        /// Gives the scale value used as the label's angle. With swapped axes it comes from the x
        /// axis scale at the point's x value index. Otherwise it comes from the y axis scale at the
        /// display value, and it is null when the point has no display value.
        /// </summary>
        private double? __getAxisYValue()
        {
            var o = _cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
            var i = _cartesianPointView();
            if (o._getCartesianPlotView()._swapAxes())
            {
                return o._xAxisView()._scaleModel._value(i._getXValueIndex());
            }

            var v = i._getDisplayValue();
            if (v == null)
            {
                return null;
            }

            return o._yAxisView()._scaleModel._value(v.value);
        }

        /// <summary>
        /// The centre of the radial group, which every quadrant test in _layoutContent compares the
        /// anchor against.
        /// </summary>
        private IPoint __getDataLabelDefaultCenter()
        {
            var o = _cartesianPointView()._getCartesianSeriesView()._getCartesianGroupView();
            return new Point(o._cx(), o._cy());
        }
    }
}
