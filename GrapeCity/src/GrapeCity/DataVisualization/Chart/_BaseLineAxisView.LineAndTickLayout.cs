/*
 * Lays out a line axis: it picks the label padding for the axis side, places the axis line along
 * one edge of the layout rectangle, and builds major and minor tick views from the scale's tick
 * values. Orientation and near/far position steer every step, with near meaning the top edge for a
 * horizontal axis and the right edge for a vertical one. Tick layout maps each tick value through
 * the scale model, takes a cross-axis offset from the tick mark setting, and hands a rotated line
 * to _createTickView. Four helpers place a label rectangle around an anchor point according to a
 * rotation angle.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;


    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView
    where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Returns the label padding on the side facing the axis line: top or bottom for horizontal
        /// axes, right or left for vertical ones. When the label style has no padding at all, the
        /// definition's default label padding is used instead.
        /// </summary>
        protected double _getPadding()
        {
            var orientation = this._orientation();
            var near = this._isNear();

            var labelStyle = this._labelStyle();
            var padding = labelStyle.padding;
            var defaultPadding = this._getDefinition()._getDefaultLabelPadding();
            if (padding == null)
            {
                return defaultPadding;
            }

            switch (orientation)
            {
                case Orientation.Horizontal:
                    {
                        if (near)
                        {
                            return padding.top.value;
                        }
                        else
                        {
                            return padding.bottom.value;
                        }
                    }
                default:
                    {
                        if (near)
                        {
                            return padding.right.value;
                        }

                        return padding.left.value;
                    }
            }
        }

        /// <summary>
        /// Places a label of the given size relative to its anchor point. With an angle within 0.01
        /// of zero, the label starts at the point and is centred vertically, so point (10,20) and
        /// size 30x8 give Rect(10,16,30,8). A positive angle puts it above and to the right, a
        /// negative one below and to the right. At 90 degrees or more in either direction it defers
        /// to another helper with angle 0, so the recursion stops after one hop.
        /// </summary>
        private IRectangle GetTopSideLabelRect(IPoint point, ISize size, double angle)
        {
            if (Math.abs(angle) < 0.01) return new Rect(point.x, point.y - size.height / 2, size.width, size.height);
            if (angle > 0)
            {
                if (angle >= 90) return this.GetBottomSideLabelRect(point, size, 0);
                return new Rect(point.x, point.y - size.height, size.width, size.height);
            }
            if (angle <= -90) return this.GetHorizontalLabelRect(point, size, 0);
            return new Rect(point.x, point.y, size.width, size.height);
        }

        /// <summary>
        /// Near-zero angle puts the label left of the point and centred vertically. Positive angles
        /// place it below-left, negative ones above-left, and ±90 or beyond falls back to the
        /// centred-below or centred-above layouts.
        /// </summary>
        private IRectangle GetLeftSideLabelRect(IPoint point, ISize size, double angle)
        {
            if (Math.abs(angle) < 0.01) return new Rect(point.x - size.width, point.y - size.height / 2, size.width, size.height);
            if (angle > 0)
            {
                if (angle >= 90) return this.GetHorizontalLabelRect(point, size, 0);
                return new Rect(point.x - size.width, point.y, size.width, size.height);
            }
            if (angle <= -90) return this.GetBottomSideLabelRect(point, size, 0);
            return new Rect(point.x - size.width, point.y - size.height, size.width, size.height);
        }

        /// <summary>
        /// Near-zero angle centres the label horizontally just below the point. Positive angles put
        /// it below-right, negative ones below-left, and ±90 or beyond falls back to the
        /// right-of-point or left-of-point layouts.
        /// </summary>
        private IRectangle GetHorizontalLabelRect(IPoint point, ISize size, double angle)
        {
            if (Math.abs(angle) < 0.01) return new Rect(point.x - size.width / 2, point.y, size.width, size.height);
            if (angle > 0)
            {
                if (angle >= 90) return this.GetTopSideLabelRect(point, size, 0);
                return new Rect(point.x, point.y, size.width, size.height);
            }
            if (angle <= -90) return this.GetLeftSideLabelRect(point, size, 0);
            return new Rect(point.x - size.width, point.y, size.width, size.height);
        }

        /// <summary>
        /// Near-zero angle centres the label horizontally just above the point. Positive angles put
        /// it above-left, negative ones above-right, and ±90 or beyond falls back to the
        /// left-of-point or right-of-point layouts.
        /// </summary>
        private IRectangle GetBottomSideLabelRect(IPoint point, ISize size, double angle)
        {
            if (Math.abs(angle) < 0.01) return new Rect(point.x - size.width / 2, point.y - size.height, size.width, size.height);
            if (angle > 0)
            {
                if (angle >= 90) return this.GetLeftSideLabelRect(point, size, 0);
                return new Rect(point.x - size.width, point.y - size.height, size.width, size.height);
            }
            if (angle <= -90) return this.GetTopSideLabelRect(point, size, 0);
            return new Rect(point.x, point.y - size.height, size.width, size.height);
        }

        protected virtual void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var actualOrigin = this._getAcutalOrigin();

            // When an actual origin is present the line is not inset. Otherwise it is inset by
            // half its width so the stroke stays inside the rectangle: a width of 2 on a right
            // edge at 100 puts the line at x=99, covering 98 to 100.
            double halfLineWidth = actualOrigin.HasValue ? 0 : this._getAxisLineWidth() * 0.5;

            var orientation = this._orientation();

            var near = this._position() == AxisPosition.Near;

            // The style calls sit between beginTransform and restoreTransform so they do not carry
            // over to later rendering. Default line style goes first so the user's line options
            // can override it.
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._defaultLineStyle());
            _OptionUtility._applyLineStyleOption(render, this._lineStyle());
            switch (orientation)
            {
                case Orientation.Vertical:
                    {
                        double lineLocation = near ? rectangle.right - halfLineWidth : rectangle.left + halfLineWidth;
                        this._lineView._startPoint = new Point(lineLocation, rectangle.top);
                        this._lineView._endPoint = new Point(lineLocation, rectangle.bottom);
                        break;
                    }
                default:
                    {
                        double ty = near ? rectangle.top + halfLineWidth : rectangle.bottom - halfLineWidth;

                        this._lineView._startPoint = new Point(rectangle.left, ty);
                        this._lineView._endPoint = new Point(rectangle.right, ty);
                        break;
                    }
            }

            this._lineView._setWidth(this._getAxisLineWidth());
            render.restoreTransform();
        }

        protected virtual void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var near = this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near;

            var horizontal = this._orientation() == Orientation.Horizontal;

            var majorTicksHeight = this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize());
            var minorTicksHeight = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());

            var majorTickSize = this._majorTickSize();
            var minorTickSize = this._minorTickSize();

            var lineWidth = this._getAxisLineWidth();

            // Each tick value is mapped to a pixel location. Values that map to null or NaN are
            // skipped, and a null tick view is not stored.
            foreach (var majorUnit in this._scaleModel._scale._getMajorTicks())
            {
                var location = this._scaleModel._value(majorUnit);
                if (location != null
                    && Functions.isNaN(location) == false
                    )
                {
                    // The offset depends only on the tick mark setting, the line width and the
                    // axis side, so it is the same for every major tick.
                    var offset = this.GetTickOffset(lineWidth, true, horizontal, near);
                    var tickLine = this.CreateRotatedTickLine(horizontal, location.Value, offset, rectangle, majorTicksHeight, majorTickSize, near);
                    var tickView = this._createTickView(majorUnit, tickLine);
                    if (tickView != null)
                    {
                        ArrayExtension.push(this._majorTickViews(), tickView);
                    }
                }
            }

            foreach (var minorUnit in this._scaleModel._scale._getMinorTicks())
            {
                var location = this._scaleModel._value(minorUnit);
                if (location != null
                    &&
                    Functions.isNaN(location) == false
                )
                {
                    var offset = this.GetTickOffset(lineWidth, false, horizontal, near);
                    var tickLine = this.CreateRotatedTickLine(horizontal, location.Value, offset, rectangle, minorTicksHeight, minorTickSize, near);
                    var tickView = this._createTickView(minorUnit, tickLine);
                    if (tickView != null)
                    {
                        ArrayExtension.push(this._minorTickViews(), tickView);
                    }
                }
            }
        }

        /// <summary>
        /// For a horizontal axis the location goes first and the offset second, and the order is
        /// swapped for a vertical one. Tick height is clamped to the rectangle's extent across the
        /// axis (height 10 in a 6-high rectangle gives 6), and the remainder uses the unclamped
        /// height (size 8, height 5 gives 3). The angle is 0 or π for horizontal axes and π/2 or
        /// -π/2 for vertical ones.
        /// </summary>
        private _RotatedLine CreateRotatedTickLine(bool horizontal, double location, double offset, IRectangle rectangle, double tickHeight, double tickSize, bool near)
        {
            if (horizontal)
            {
                return new _RotatedLine(location, offset, Math.Min(rectangle.height, tickHeight), tickSize - tickHeight, !near ? Math.PI : 0);
            }
            return new _RotatedLine(offset, location, Math.Min(rectangle.width, tickHeight), tickSize - tickHeight, Math.PI / 2 * (!near ? -1 : 1));
        }

        /// <summary>
        /// Horizontal axes take the offset from GetTickMarkOffset, vertical ones from
        /// ComputeTickPosition. The major or minor tick mark setting is passed through.
        /// </summary>
        private double GetTickOffset(double lineWidth, bool major, bool horizontal, bool near)
        {
            if (major)
            {
                return horizontal ? this.GetTickMarkOffset(this._majorTicks(), lineWidth, near) : this.ComputeTickPosition(this._majorTicks(), lineWidth, near);
            }
            return horizontal ? this.GetTickMarkOffset(this._minorTicks(), lineWidth, near) : this.ComputeTickPosition(this._minorTicks(), lineWidth, near);
        }

        /// <summary>
        /// Offsets are measured from the axis view's own rectangle edge: the top when near, the
        /// bottom otherwise. With top 50 and line width 2, near gives 52 for Outside, 50 for Inside
        /// and 51 for any other setting.
        /// </summary>
        private double GetTickMarkOffset(GrapeCity.DataVisualization.Options.TickMark tickMark, double lineWidth, bool near)
        {
            switch (tickMark)
            {
                case TickMark.Outside: return near ? this._rectangle().top + lineWidth : this._rectangle().bottom - lineWidth;
                case TickMark.Inside: return near ? this._rectangle().top : this._rectangle().bottom;
                default:
                    {
                        return near ? this._rectangle().top + lineWidth / 2 : this._rectangle().bottom - lineWidth / 2;
                    }
            }
        }
    }
}
