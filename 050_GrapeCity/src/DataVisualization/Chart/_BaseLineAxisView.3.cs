/*
 * Works out the geometry of a straight axis. It finds the label padding for the axis side, the
 * label rectangles anchored at a point for a given rotation, where the axis line sits, and the
 * major and minor tick views. _layoutLineView places _lineView along one edge of the layout
 * rectangle. _layoutTickViews maps each scale tick to a coordinate through _scaleModel. It then
 * builds a _RotatedLine for the tick, offset across the axis by _getTickLineOffset, and appends
 * the tick views it creates. The four rectangle helpers hand steep angles to one another.
 */
namespace GrapeCity.DataVisualization.Chart {
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder where TCoordinateSystemView : ICoordinateSystemView {
        protected double _getPadding()
        {
            var isHorizontal = _orientation() == Orientation.Horizontal;
            var isNear = _isNear();

            var defStyle = _labelStyle();
            var padding = defStyle.padding;

            // The definition's default padding is used only when the label style has no padding.
            // Otherwise one side is chosen: horizontal near takes top, horizontal far takes
            // bottom, vertical near takes right and vertical far takes left.
            var result = _getDefinition()._getDefaultLabelPadding();
            if (padding == null) {
                return result;
            }

            if (isHorizontal) {
                if (isNear) {
                    result = padding.top.value;
                } else {
                    result = padding.bottom.value;
                }
            } else {
                if (isNear) {
                    result = padding.right.value;
                } else {
                    result = padding.left.value;
                }
            }

            return result;
        }

        /// <summary>
        /// Here point is on the label's left edge. Near zero the label is centred vertically and
        /// extends right, so point (10,20) with size 30x8 gives Rect(10,16,30,8). A positive angle
        /// puts the bottom-left corner at point and a negative one puts the top-left there. At or
        /// beyond ±90 it hands off to the top or bottom layout with angle 0. That call always ends
        /// in its first branch, so the chain never goes deeper than one step.
        /// </summary>
        private IRectangle _rectRight(IPoint point, ISize size, double angle) {
            if (GrapeCity.DataVisualization.TypeScript.Math.abs(angle) < 0.01) {
                return new Rect(point.x, point.y - size.height / 2, size.width, size.height);
            }
            if (angle > 0) {
                if (angle >= 90) {
                    return _rectTop(point, size, 0);
                }
                return new Rect(point.x, point.y - size.height, size.width, size.height);
            }
            if (angle <= -90) {
                return _rectBottom(point, size, 0);
            }
            return new Rect(point.x, point.y, size.width, size.height);
        }

        /// <summary>
        /// Mirror of _rectRight with point on the right edge. Near zero it is centred vertically, a
        /// positive angle puts the top-right corner at point and a negative angle the bottom-right.
        /// At or beyond ±90 it hands off to bottom or top.
        /// </summary>
        private IRectangle _rectLeft(IPoint point, ISize size, double angle) {
            if (GrapeCity.DataVisualization.TypeScript.Math.abs(angle) < 0.01) {
                return new Rect(point.x - size.width, point.y - size.height / 2, size.width, size.height);
            }
            if (angle > 0) {
                if (angle >= 90) {
                    return _rectBottom(point, size, 0);
                }
                return new Rect(point.x - size.width, point.y, size.width, size.height);
            }
            if (angle <= -90) {
                return _rectTop(point, size, 0);
            }
            return new Rect(point.x - size.width, point.y - size.height, size.width, size.height);
        }

        /// <summary>
        /// Here point is on the label's top edge. Near zero it is centred horizontally, a positive
        /// angle puts the top-left corner at point and a negative one the top-right. At or beyond
        /// ±90 it hands off to right or left.
        /// </summary>
        private IRectangle _rectBottom(IPoint point, ISize size, double angle) {
            if (GrapeCity.DataVisualization.TypeScript.Math.abs(angle) < 0.01) {
                return new Rect(point.x - size.width / 2, point.y, size.width, size.height);
            }
            if (angle > 0) {
                if (angle >= 90) {
                    return _rectRight(point, size, 0);
                }
                return new Rect(point.x, point.y, size.width, size.height);
            }
            if (angle <= -90) {
                return _rectLeft(point, size, 0);
            }
            return new Rect(point.x - size.width, point.y, size.width, size.height);
        }

        /// <summary>
        /// Here point is on the label's bottom edge. Near zero it is centred horizontally, a
        /// positive angle puts the bottom-right corner at point and a negative one the bottom-left.
        /// At or beyond ±90 it hands off to left or right.
        /// </summary>
        private IRectangle _rectTop(IPoint point, ISize size, double angle) {
            if (GrapeCity.DataVisualization.TypeScript.Math.abs(angle) < 0.01) {
                return new Rect(point.x - size.width / 2, point.y - size.height, size.width, size.height);
            }
            if (angle > 0) {
                if (angle >= 90) {
                    return _rectLeft(point, size, 0);
                }
                return new Rect(point.x - size.width, point.y - size.height, size.width, size.height);
            }
            if (angle <= -90) {
                return _rectRight(point, size, 0);
            }
            return new Rect(point.x, point.y - size.height, size.width, size.height);
        }

        protected virtual void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context) {
            var actualOriginOption = _getAcutalOrigin();
            // The inset is half the stroke, so a centred stroke ends flush with the rectangle
            // edge. When an actual origin is set the inset is 0.
            var axisLineWidth = actualOriginOption.HasValue ? 0 : _getAxisLineWidth() * 0.5;
            var isVertical = _orientation() == Orientation.Vertical;
            var isNear = _position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;

            render.beginTransform();

            _StyleUtility._applyStyle(render, _defaultLineStyle());
            _OptionUtility._applyLineStyleOption(render, _lineStyle());

            if (isVertical) {
                // Near puts the line at the right edge: with right=100 and a line width of 2, x is
                // 99.
                var x = isNear ? rectangle.right - axisLineWidth : rectangle.left + axisLineWidth;

                _lineView._startPoint = new Point(x, rectangle.top);
                _lineView._endPoint = new Point(x, rectangle.bottom);
            } else {
                // Near puts the line at the top edge and far at the bottom, each moved inward by
                // half the stroke.
                var y = isNear ? rectangle.top + axisLineWidth : rectangle.bottom - axisLineWidth;

                _lineView._startPoint = new Point(rectangle.left, y);
                _lineView._endPoint = new Point(rectangle.right, y);
            }

            // The full width is stored here, whereas the placement above used only half of it.
            _lineView._setWidth(_getAxisLineWidth());

            // This pairs with beginTransform so the style applied above is undone once layout
            // ends.
            render.restoreTransform();
        }

        protected virtual void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context) {

            var isNear = _position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;
            var isHorizontal = _orientation() == Orientation.Horizontal;
            var majorHeight = _getTickHeightBelowAxis(_majorTicks(), _majorTickSize());
            var minorHeight = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize());
            var majorSize = _majorTickSize();
            var minorSize = _minorTickSize();
            var w = _getAxisLineWidth();

            {
                foreach (var i in _scaleModel._scale._getMajorTicks()) {
                    var s = _scaleModel._value(i);

                    // Ticks the scale cannot map, shown by no value or NaN, produce no view.
                    if (!s.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(s)) {
                        continue;
                    }

                    // w is the full line width; the tick-position helpers halve it themselves
                    // where needed.
                    var offset = _getTickLineOffset(w, true, isHorizontal, isNear);

                    var line = _tickLine(isHorizontal, (double)s, offset, rectangle, majorHeight, majorSize, isNear);
                    var tick = _createTickView(i, line);
                    // _createTickView can return null, and only non-null views are collected.
                    if (tick != null) {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(_majorTickViews(), new[] { tick });
                    }
                }
            }

            {
                foreach (var i in _scaleModel._scale._getMinorTicks()) {
                    var s = _scaleModel._value(i);

                    if (!s.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(s)) {
                        continue;
                    }

                    // Minor ticks use the minor tick-mark setting, height and size, but otherwise
                    // follow the major loop.
                    var offset = _getTickLineOffset(w, false, isHorizontal, isNear);

                    var line = _tickLine(isHorizontal, (double)s, offset, rectangle, minorHeight, minorSize, isNear);

                    var tick = _createTickView(i, line);
                    if (tick != null) {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(_minorTickViews(), new[] { tick });
                    }
                }
            }
        }

        private _RotatedLine _tickLine(bool isHorizontal, double value, double offset, IRectangle rectangle, double heightBelowAxis, double tickSize, bool isNear) {
            if (isHorizontal) {
                // The scale coordinate goes first on a horizontal axis and the cross-axis offset
                // second. The angle is 0 on the near side and π on the far side, flipping the tick
                // direction.
                return new _RotatedLine(value, offset, GrapeCity.DataVisualization.TypeScript.Math.a(rectangle.height, heightBelowAxis), tickSize - heightBelowAxis, !isNear ? GrapeCity.DataVisualization.TypeScript.Math.PI : 0);
            }

            // On a vertical axis the two coordinates swap. The angle is π/2 on the near side and
            // −π/2 on the far side.
            return new _RotatedLine(offset, value, GrapeCity.DataVisualization.TypeScript.Math.a(rectangle.width, heightBelowAxis), tickSize - heightBelowAxis, GrapeCity.DataVisualization.TypeScript.Math.PI / 2 * (!isNear ? -1 : 1));
        }

        private double _getTickLineOffset(double w, bool isMajor, bool isHorizontal, bool isNear) {
            double result;
            // Only the tick-mark setting differs between major and minor; orientation picks which
            // position helper runs.
            if (isMajor) {
                result = isHorizontal
                    ? _getHorizontalTickPosition(_majorTicks(), w, isNear)
                    : _getVerticalTickPosition(_majorTicks(), w, isNear);
            } else {
                result = isHorizontal
                    ? _getHorizontalTickPosition(_minorTicks(), w, isNear)
                    : _getVerticalTickPosition(_minorTicks(), w, isNear);
            }
            return result;
        }

        private double _getHorizontalTickPosition(GrapeCity.DataVisualization.Options.TickMark tickMark, double lineWidth, bool isNear) {
            // When the tick mark is neither Outside nor Inside, the tick starts at the centre of
            // the axis stroke. With top=50 and lineWidth=2 on the near side, the result is 51.
            var result = isNear ? _rectangle().top + lineWidth / 2 : _rectangle().bottom - lineWidth / 2;
            if (tickMark == GrapeCity.DataVisualization.Options.TickMark.Outside) {
                // With Outside the tick starts at the stroke's inner edge, giving 52 in the same
                // example.
                result = isNear ? _rectangle().top + lineWidth : _rectangle().bottom - lineWidth;
            } else if (tickMark == GrapeCity.DataVisualization.Options.TickMark.Inside) {
                // With Inside the tick starts at the rectangle edge itself, giving 50.
                result = isNear ? _rectangle().top : _rectangle().bottom;
            }
            return result;
        }
    }
}
