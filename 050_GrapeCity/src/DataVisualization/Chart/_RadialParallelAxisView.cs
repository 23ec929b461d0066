/*
 * Lays out and draws one axis of a radial parallel plot as a ray that starts at a shared center
 * point. The axis angle is the plot's start angle plus this axis's own _degree minus 180, wrapped
 * by a remainder of 360. The cosine and sine of that angle give the direction vector used for
 * values, the axis line, tick marks and labels. _initScale maps the scale onto distances from 0 to
 * _radius, so a scaled value is a distance from _center along that direction. _layoutContent gives
 * each label view a location, center and rotation, and _renderAxis draws the axis line, the major
 * ticks and then those label views.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialParallelAxisView : _ParallelAxisView, IRadialParallelAxisView, IParallelAxisView1, IView, IQueryInterface
    {
        /// <summary>
        /// Length of the axis ray in drawing units; _initScale uses it as the top of the scale's
        /// output range, and the axis line ends at this distance.
        /// </summary>
        private double radius = (double)0;
        public double _radius
        {
            get
            {
                return this.radius;
            }

            set
            {
                this.radius = value;
            }
        }

        /// <summary>
        /// This axis's own angle offset, added to the plot's start angle in _axisDegree.
        /// </summary>
        private double degree = (double)0;
        public double _degree
        {
            get
            {
                return this.degree;
            }

            set
            {
                this.degree = value;
            }
        }

        /// <summary>
        /// Origin of the ray; _toLocation and every drawing step read its coordinates, so it must
        /// be assigned before any of them runs.
        /// </summary>
        private IPoint center;
        public IPoint _center
        {
            get
            {
                return this.center;
            }

            set
            {
                this.center = value;
            }
        }

        public _RadialParallelAxisView(IParallelPlotView plotView, GrapeCity.DataVisualization.Options.IAxisOption option, IParallelCategoryValueModel categoryValue, IDimension dimension) : base(plotView, option, categoryValue, dimension)
        {
        }

        /// <summary>
        /// Maps a data value to a point by moving the scaled distance from _center along the axis
        /// direction; returns null when the scale gives no number or NaN.
        /// </summary>
        public override IPoint _toLocation(GrapeCity.DataVisualization.Options.DataValueType value)
        {
            var rate = this._scale().value((double)value);
            if (!rate.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(rate))
                return null;

            // Converts degrees to radians for cos and sin; for example, an axis degree of 90 gives
            // the direction (0, 1).
            var radian = this._axisDegree() * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
            var degreeSlope = new Size(GrapeCity.DataVisualization.TypeScript.Math.cos(radian), GrapeCity.DataVisualization.TypeScript.Math.sin(new System.Nullable<double>(radian)));
            return new Point(this._center.x + rate.Value * degreeSlope.width, this._center.y + rate.Value * degreeSlope.height);
        }

        /// <summary>
        /// After the base layout, computes where each axis label sits, using the tick geometry that
        /// _renderAxis also uses.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            var option = this._option();
            var scale = this._scale();
            var radian = this._axisDegree() * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
            var degreeSlope = new Size(GrapeCity.DataVisualization.TypeScript.Math.cos(radian), GrapeCity.DataVisualization.TypeScript.Math.sin(new System.Nullable<double>(radian)));

            var majorTickSize = this._majorTickSize();
            // The tick vector is (majorTickSize·sin, −majorTickSize·cos), which is perpendicular
            // to the axis direction (cos, sin); for a 0° axis it is (0, −size).
            var cxTickSize = majorTickSize * degreeSlope.height;
            var cyTickSize = majorTickSize * degreeSlope.width;

            // Begin/restore scope the applied tick style so it does not leak into later drawing.
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._defaultMajorTickStyle());
            _OptionUtility._applyLineStyleOption(render, option.majorTickStyle);
            foreach (var view in this._axisLabelViews())
            {
                var radialParallelAxisLabelView = view as IRadialParallelAxisLabelView;
                // Labels whose tick value the scale cannot map are left without a new location.
                var rate = scale.value(radialParallelAxisLabelView._tick());
                if (!rate.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(rate))
                    continue;

                var title = render.measureSingleLineString(radialParallelAxisLabelView._title());
                // The result list holds, in order, the label location, its rotation center and its
                // rotation in degrees, and the casts below rely on that order.
                var labelLocation = this.CalculateLabelLocation(option, degreeSlope, cxTickSize, cyTickSize, rate.Value, title);

                radialParallelAxisLabelView._setLocation((IPoint)labelLocation[0]);
                radialParallelAxisLabelView._setCenter((IPoint)labelLocation[1]);
                radialParallelAxisLabelView._setDegree((double)labelLocation[2]);
            }

            render.restoreTransform();
        }

        protected override IParallelAxisLabelView _createAxisLabelView(string title, double tick)
        {
            return new _RadialParallelAxisLabelView(this, title, tick);
        }

        /// <summary>
        /// Example: start angle 0 and _degree 90 give −90, and −90 % 360 + 360 = 270; start angle
        /// 180 and _degree 30 give 30.
        /// </summary>
        protected double _axisDegree()
        {
            var value = this._plotView()._getDefinition()._plotConfigOption.startAngle + this._degree - 180;
            if (value < 0)
                value = value % 360 + 360;
            else
                value %= 360;

            return value;
        }

        /// <summary>
        /// The base setup runs first, then the output range is set to [0, _radius], so scale values
        /// are distances from _center.
        /// </summary>
        public override void _initScale()
        {
            base._initScale();
            var scale = this._scale();
            var domain = new System.Collections.Generic.List<double> { (double)0, this._radius };
            scale._setRange(domain);
        }

        /// <summary>
        /// Draws the axis line, then a major tick at each scale tick that maps to a number, then
        /// the label views.
        /// </summary>
        protected override void _renderAxis(IRender render, IRenderContext context)
        {
            var radian = this._axisDegree() * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
            var degreeSlope = new Size(GrapeCity.DataVisualization.TypeScript.Math.cos(radian), GrapeCity.DataVisualization.TypeScript.Math.sin(new System.Nullable<double>(radian)));
            this._renderAxisLine(render, degreeSlope);

            var majorTickSize = this._majorTickSize();
            var cxTickSize = majorTickSize * degreeSlope.height;
            var cyTickSize = majorTickSize * degreeSlope.width;
            var scale = this._scale();
            foreach (var ds in scale.ticks())
            {
                var rate = scale.value(ds);
                if (!rate.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(rate))
                    continue;

                this._drawMajorTick(render, rate.Value, cxTickSize, cyTickSize, degreeSlope);
            }

            foreach (var view in this._axisLabelViews())
                view._render(render, context);
        }

        /// <summary>
        /// Draws nothing when the axisLine option is off; otherwise draws a line from _center to
        /// the point _radius along the direction.
        /// </summary>
        protected void _renderAxisLine(IRender render, ISize axisSlope)
        {
            var option = this._option();
            if (option.axisLine)
            {
                render.beginTransform();
                _StyleUtility._applyStyle(render, this._defaultLineStyle());
                _OptionUtility._applyLineStyleOption(render, option.lineStyle);
                render.drawLine(this._center.x, this._center.y, this._center.x + this._radius * axisSlope.width, this._center.y + this._radius * axisSlope.height, null, null);
                render.restoreTransform();
            }
        }

        /// <summary>
        /// Draws nothing when major ticks are None; otherwise draws a line between the two points
        /// from CalculateLabelTickMarksLocation.
        /// </summary>
        protected void _drawMajorTick(IRender render, double tick, double cxTickSize, double cyTickSize, ISize axisSlope)
        {
            var option = this._option();
            if (option.majorTicks == GrapeCity.DataVisualization.Options.TickMark.None)
                return;

            render.beginTransform();
            _StyleUtility._applyStyle(render, this._defaultMajorTickStyle());
            _OptionUtility._applyLineStyleOption(render, option.majorTickStyle);

            var coordinates = this.CalculateLabelTickMarksLocation(option, axisSlope, cxTickSize, cyTickSize, tick);
            var start = coordinates[0];
            var end = coordinates[1];
            render.drawLine(start.x, start.y, end.x, end.y, null, null);
            render.restoreTransform();
        }
        /// <summary>
        /// Returns two points for the tick at distance tick along the axis; the tick vector
        /// (cxTickSize, −cyTickSize) is perpendicular to the axis.
        /// </summary>
        private System.Collections.Generic.List<IPoint> CalculateLabelTickMarksLocation(GrapeCity.DataVisualization.Options.IAxisOption option, ISize axisSlope, double cxTickSize, double cyTickSize, double tick)
        {
            IPoint location = new Point(this._center.x + tick * axisSlope.width, this._center.y + tick * axisSlope.height);
            switch (option.majorTicks)
            {
                // Runs from the point offset by the full tick vector back to the axis point.
                case GrapeCity.DataVisualization.Options.TickMark.Outside:
                    {
                        var labelTickMarksLocation = new System.Collections.Generic.List<IPoint> {
                            new Point(location.x + cxTickSize, location.y - cyTickSize),
                            location
                        };
                        return labelTickMarksLocation;
                    }
                // Runs from the axis point to the point offset by the negated tick vector.
                case GrapeCity.DataVisualization.Options.TickMark.Inside:
                    {
                        var labelTickMarksLocation = new System.Collections.Generic.List<IPoint> {
                            location,
                            new Point(location.x - cxTickSize, location.y + cyTickSize)
                        };
                        return labelTickMarksLocation;
                    }
                // Spans half the tick vector on each side of the axis point.
                case GrapeCity.DataVisualization.Options.TickMark.Cross:
                    {
                        var labelTickMarksLocation = new System.Collections.Generic.List<IPoint> {
                            new Point(location.x + cxTickSize / 2, location.y - cyTickSize / 2),
                            new Point(location.x - cxTickSize / 2, location.y + cyTickSize / 2)
                        };
                        return labelTickMarksLocation;
                    }
                // Both points coincide, so a zero-length line is drawn.
                default:
                    return new System.Collections.Generic.List<IPoint> {
                        location,
                        location//do not render the tick.
                    };
            }
        }
        /// <summary>
        /// Its first point is entry 0 of the tick points: the offset end for Outside and Cross, and
        /// the axis point itself for Inside or any other tick mark. The title is then placed from
        /// that point, and a three-item list is returned for _layoutContent.
        /// </summary>
        private System.Collections.Generic.List<object> CalculateLabelLocation(
            GrapeCity.DataVisualization.Options.IAxisOption option,
            ISize axisSlope,
            double cxTickSize,
            double cyTickSize,
            double labelRate,
            ISize title)
        {
            var start = this.CalculateLabelTickMarksLocation(option, axisSlope, cxTickSize, cyTickSize, labelRate)[0];
            var labelAngle = option.labelAngle;
            // Only the first labelAngle entry is used, rounded; with no entries the anchor is 0.
            var anchor = labelAngle != null && labelAngle.Count > 0 ? GrapeCity.DataVisualization.TypeScript.Math.round(labelAngle[0]) : (double)0;
            var degree = this._axisDegree();
            // With no angle, the title is pushed along the tick vector direction (sin, −cos) by
            // half its width or half its height, depending on the quadrant of the axis angle. The
            // returned rotation is the angle minus its quadrant start, so a 300° axis yields 30.
            if (anchor == 0)
            {
                IPoint location;
                if (degree >= 270)
                {
                    degree -= 270;
                    location = new Point(start.x + title.width / 2 * axisSlope.height, start.y - title.width / 2 * axisSlope.width);
                }
                else if (degree >= 180)
                {
                    degree -= 180;
                    location = new Point(start.x + title.height / 2 * axisSlope.height, start.y - title.height / 2 * axisSlope.width);
                }
                else if (degree >= 90)
                {
                    degree -= 90;
                    location = new Point(start.x + title.width / 2 * axisSlope.height, start.y - title.width / 2 * axisSlope.width);
                }
                else
                {
                    location = new Point(start.x + title.height / 2 * axisSlope.height, start.y - title.height / 2 * axisSlope.width);
                }

                // The first point is the center moved left by half the title width and down by
                // half its height; the second is the center.
                return new System.Collections.Generic.List<object> { new Point(location.x - title.width / 2, location.y + title.height / 2), location, degree };
            }

            // A positive anchor is added to the axis angle, and a negative one is added after
            // turning the angle by 180.
            if (anchor > 0)
                degree += anchor;
            else
                degree = degree + 180 + anchor;

            // Moves the center by half the title height times cos(anchor) along the direction 90°
            // before the rotated angle. For example, an axis at 0° with anchor 45 gives an offset
            // of (h/4, −h/4).
            var x = title.height * GrapeCity.DataVisualization.TypeScript.Math.cos(anchor * GrapeCity.DataVisualization.TypeScript.Math.PI / 180) / 2 * GrapeCity.DataVisualization.TypeScript.Math.cos(degree * GrapeCity.DataVisualization.TypeScript.Math.PI / 180 - GrapeCity.DataVisualization.TypeScript.Math.PI / 2);
            var y = title.height * GrapeCity.DataVisualization.TypeScript.Math.cos(anchor * GrapeCity.DataVisualization.TypeScript.Math.PI / 180) / 2 * GrapeCity.DataVisualization.TypeScript.Math.sin(new System.Nullable<double>(degree * GrapeCity.DataVisualization.TypeScript.Math.PI / 180 - GrapeCity.DataVisualization.TypeScript.Math.PI / 2));
            IPoint center = new Point(start.x + x, start.y + y);

            // The same wrapping as _axisDegree, so the checks below see an angle of 0 or more.
            if (degree < 0)
                degree = degree % 360 + 360;
            else
                degree %= 360;

            // Angles above 90 and up to 270 are turned by 180 so the text does not appear upside
            // down; for example, 200 becomes 20.
            if (degree > 90 && degree <= 270)
                degree -= 180;

            // The first point sits half the title height below the center.
            return new System.Collections.Generic.List<object> { new Point(center.x, center.y + title.height / 2), center, degree };
        }
    }
}
