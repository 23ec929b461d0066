/*
 * Places one axis of a radial parallel chart as a ray from a shared center point, turned by the
 * plot's start angle plus this axis's own _degree and reaching _radius units out. The scale is
 * mapped onto 0.._radius, so each scaled value is a distance along that ray. _toLocation, the axis
 * line, the major ticks and the labels all build points as center plus distance times the (cos,
 * sin) slope of _axisDegree. _layoutContent stores each radial label's location, center and
 * rotation, which _renderAxis draws after the line and ticks. _center and _radius are read without
 * checks, so they must be set before _initScale, layout or drawing.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using static GrapeCity.DataVisualization.Chart._StyleUtility;
using static GrapeCity.DataVisualization.Chart._OptionUtility;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialParallelAxisView : _ParallelAxisView, IRadialParallelAxisView
    {
        /// <summary>
        /// Stays null until assigned; _toLocation, the axis line and the tick points all
        /// dereference it.
        /// </summary>
        private IPoint centerPoint = null;
        private double radiusValue = 0;
        /// <summary>
        /// Per-axis angle in degrees, added to the plot's startAngle in _axisDegree.
        /// </summary>
        private double degreeValue = 0;

        public IPoint _center
        {
            get => centerPoint;
            set => centerPoint = value;
        }
        public double _radius
        {
            get => radiusValue;
            set => radiusValue = value;
        }

        public double _degree
        {
            get => degreeValue;
            set => degreeValue = value;
        }

        public _RadialParallelAxisView(IParallelPlotView plotView,
            IAxisOption option,
            IParallelCategoryValueModel categoryValue,
            IDimension dimension) : base(plotView, option, categoryValue, dimension)
        {
        }

        /// <summary>
        /// Returns null when the scale gives null or NaN for the value, so callers must handle a
        /// missing point.
        /// </summary>
        public override IPoint _toLocation(DataValueType value)
        {
            double? valuePercent = _scale().value(new double?((double)value));
            if (!(valuePercent is { }) || Functions.isNaN(valuePercent))
            {
                return null as IPoint;
            }

            double radian = _axisDegree() * Math.PI / 180;
            var slope = new Size(Math.cos(radian), Math.sin(new double?(radian)));
            // Example: an axis degree of 90 gives slope (0, 1), so a value scaled to 40 lands at
            // (center.x, center.y + 40).
            return new Point(_center.x + (double)valuePercent * slope.width, _center.y + (double)valuePercent * slope.height);
        }

        /// <summary>
        /// Only labels that are IRadialParallelAxisLabelView get a location, center and degree;
        /// other label views are left as the base layout set them.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            var option = _option();
            var scale = _scale();

            double radian = _axisDegree() * Math.PI / 180;
            var axisSlope = new Size(Math.cos(radian), Math.sin(new double?(radian)));
            double majorTickSize = _majorTickSize();
            double cyTickSize = majorTickSize * axisSlope.height;
            double cxTickSize = majorTickSize * axisSlope.width;
            // Label text is measured inside this transform with the major tick style applied, and
            // the transform is restored afterwards so the style does not leak into later drawing.
            render.beginTransform();
            _applyStyle(render, _defaultMajorTickStyle());
            _applyLineStyleOption(render, option.majorTickStyle);
            foreach (var labelView in _axisLabelViews())
            {
                if (labelView is IRadialParallelAxisLabelView label)
                {
                    double? position = scale.value(label._tick());
                    // Labels whose tick scales to null or NaN are skipped and keep whatever
                    // location they had before.
                    if (position is { } && !Functions.isNaN(position))
                    {
                        var labelTitleSize = render.measureSingleLineString(label._title());
                        var labelMetrics = _calculateLabelLocationAndDegree(option,
                            axisSlope,
                            cyTickSize,
                            cxTickSize,
                            position.Value,
                            labelTitleSize);
                        var location = labelMetrics[0] as IPoint;
                        var center = labelMetrics[1] as IPoint;
                        double degree = (double)labelMetrics[2];

                        label._setLocation(location);
                        label._setCenter(center);
                        label._setDegree(degree);
                    }
                }
            }
            render.restoreTransform();
        }

        protected override IParallelAxisLabelView _createAxisLabelView(string title, double tick)
        {
            return new _RadialParallelAxisLabelView(this, title, tick);
        }

        /// <summary>
        /// Folds the angle into one turn. Example: startAngle 0 and _degree 90 give -90, which
        /// becomes -90 % 360 + 360 = 270; a sum of 450 gives 90.
        /// </summary>
        protected double _axisDegree()
        {
            double degree = _plotView()._getDefinition()._plotConfigOption.startAngle + _degree - 180;
            if (degree < 0)
            {
                degree = degree % 360 + 360;
            }
            else
            {
                degree = degree % 360;
            }

            return degree;
        }

        public override void _initScale()
        {
            base._initScale();
            // Maps the scale onto 0.._radius, so every scaled value is a distance from _center
            // along the axis ray.
            _scale()._setRange(new List<double> { 0, _radius });
        }

        /// <summary>
        /// Draws in a fixed order: the axis line, then one major tick per scale tick, then the
        /// labels positioned earlier by _layoutContent.
        /// </summary>
        protected override void _renderAxis(IRender render, IRenderContext context)
        {
            double radian = _axisDegree() * Math.PI / 180;
            var axisSlope = new Size(Math.cos(radian), Math.sin(new double?(radian)));
            _renderAxisLine(render, axisSlope);

            double majorTickSize = _majorTickSize();
            double cyTickSize = majorTickSize * axisSlope.height;
            double cxTickSize = majorTickSize * axisSlope.width;
            var axisScale = _scale();

            // Calculate axis major ticks
            foreach (double tick in axisScale.ticks())
            {
                double? position = axisScale.value(tick);
                if (position is { } && !Functions.isNaN(position))
                {
                    // The vertical tick size goes into the cxTickSize slot and the horizontal one
                    // into cyTickSize; CalculateTicksPoints relies on this order to set ticks
                    // across the axis.
                    _drawMajorTick(render, position.Value, cyTickSize, cxTickSize, axisSlope);
                }
            }

            foreach (var labelView in _axisLabelViews())
            {
                labelView._render(render, context);
            }
        }

        protected void _renderAxisLine(IRender render, ISize axisSlope)
        {
            var option = _option();
            if (option.axisLine)
            {
                render.beginTransform();
                _applyStyle(render, _defaultLineStyle());
                _applyLineStyleOption(render, option.lineStyle);
                // Runs from _center to the far end of the ray, _radius along the slope.
                render.drawLine(_center.x, _center.y,
                    _center.x + _radius * axisSlope.width,
                    _center.y + _radius * axisSlope.height);
                render.restoreTransform();
            }
        }

        /// <summary>
        /// Draws nothing when majorTicks is None; otherwise one segment whose ends come from
        /// CalculateTicksPoints.
        /// </summary>
        protected void _drawMajorTick(IRender render, double ds, double cxTickSize, double cyTickSize, ISize axisSlope)
        {
            var option = _option();
            if (option.majorTicks != TickMark.None)
            {
                render.beginTransform();
                _applyStyle(render, _defaultMajorTickStyle());
                _applyLineStyleOption(render, option.majorTickStyle);
                var ticksPoints = CalculateTicksPoints(option, axisSlope, cxTickSize, cyTickSize, ds);
                var p1 = ticksPoints[0];
                var p2 = ticksPoints[1];
                render.drawLine(p1.x, p1.y, p2.x, p2.y);
                render.restoreTransform();
            }
        }

        /// <summary>
        /// ds is the scaled distance from _center. Callers pass size × sin as cxTickSize and size ×
        /// cos as cyTickSize, so the offset (cx, -cy) is the axis direction turned a quarter turn,
        /// and ticks cross the axis. Example: axis degree 0 and tick size 6 give cx = 0 and cy = 6,
        /// so an Outside tick runs from (p0.x, p0.y - 6) to p0.
        /// </summary>
        private List<IPoint> CalculateTicksPoints(IAxisOption option, ISize axisSlope, double cxTickSize, double cyTickSize, double ds)
        {
            var p0 = new Point(_center.x + ds * axisSlope.width,
                _center.y + ds * axisSlope.height);

            if (option.majorTicks == TickMark.Outside)
            {
                return new List<IPoint>
                {
                    new Point(p0.x + cxTickSize, p0.y - cyTickSize),p0
                };
            }
            // Cross splits the tick evenly, half on each side of the axis.
            if (option.majorTicks == TickMark.Cross)
            {
                return new List<IPoint>
                {
                    new Point(p0.x + cxTickSize / 2, p0.y - cyTickSize / 2),
                    new Point(p0.x - cxTickSize / 2, p0.y + cyTickSize / 2)
                };
            }
            if (option.majorTicks == TickMark.Inside)
            {
                return new List<IPoint>
                {
                    p0, new Point(p0.x - cxTickSize, p0.y + cyTickSize)
                };
            }

            // Any other mark gives a zero-length segment at p0, which still serves as the label
            // anchor.
            return new List<IPoint>
            {
                p0, p0
            };
        }

        /// <summary>
        /// Returns three items: the text location, the label center and the rotation in degrees,
        /// anchored at the first tick point (the outer end for Outside, the positive half end for
        /// Cross, or p0).
        /// </summary>
        private List<object> _calculateLabelLocationAndDegree(IAxisOption option, ISize axisSlope, double cyTickSize, double cxTickSize, double ds, ISize labelTitleSize)
        {
            var ticksPosition = CalculateTicksPoints(option, axisSlope, cyTickSize, cxTickSize, ds)[0];

            var labelAngle = option.labelAngle;
            // Only the first labelAngle entry is used, rounded; a null or empty list means no
            // rotation.
            double angle = labelAngle != null && labelAngle.Count > 0 ? Math.round(labelAngle[0]) : 0;
            double degree = _axisDegree();

            // Without an explicit angle, the axis degree is reduced into [0, 90) by its quadrant.
            // The label is then pushed sideways from the tick by half its width or half its
            // height. Example: 100 becomes 10 and uses half the width.
            if (angle == 0)
            {
                IPoint center;
                if (degree >= 270)
                {
                    degree -= 270;
                    center = new Point(ticksPosition.x + labelTitleSize.width / 2 * axisSlope.height,
                        ticksPosition.y - labelTitleSize.width / 2 * axisSlope.width);
                }
                else if (degree >= 180)
                {
                    degree -= 180;
                    center = new Point(ticksPosition.x + labelTitleSize.height / 2 * axisSlope.height,
                        ticksPosition.y - labelTitleSize.height / 2 * axisSlope.width);
                }
                else if (degree >= 90)
                {
                    degree -= 90;
                    center = new Point(ticksPosition.x + labelTitleSize.width / 2 * axisSlope.height,
                        ticksPosition.y - labelTitleSize.width / 2 * axisSlope.width);
                }
                else
                {
                    center = new Point(ticksPosition.x + labelTitleSize.height / 2 * axisSlope.height,
                        ticksPosition.y - labelTitleSize.height / 2 * axisSlope.width);
                }

                // The location is the center moved left by half the width and down by half the
                // height.
                return new List<object>
                {
                    new Point(center.x - labelTitleSize.width / 2, center.y + labelTitleSize.height / 2),
                    center,
                    degree
                };
            }

            // A positive angle adds to the axis direction. A negative angle adds 180 plus the
            // angle, which flips the text to the other side.
            if (angle > 0)
            {
                degree += angle;
            }
            else
            {
                degree = degree + 180 + angle;
            }

            // Half the label height, shrunk by cos(angle), moved a quarter turn back from the
            // rotated direction. Example: angle 45 and height 20 give an offset of about 7.07.
            double offset = labelTitleSize.height * Math.cos(angle * Math.PI / 180) / 2;
            double offsetRadian = degree * Math.PI / 180 - Math.PI / 2;
            IPoint labelCenter = new Point(ticksPosition.x + offset * Math.cos(offsetRadian),
                ticksPosition.y + offset * Math.sin(new double?(offsetRadian)));

            if (degree < 0)
            {
                degree = degree % 360 + 360;
            }
            else
            {
                degree %= 360;
            }

            // Angles in (90, 270] are turned by 180 so the text does not read upside down.
            // Example: axis 30 with angle -45 gives 165, which becomes -15.
            if (degree <= 270 && degree > 90)
            {
                degree -= 180;
            }

            // For rotated labels the location is the center lowered by half the text height.
            return new List<object>
            {
                new Point(labelCenter.x, labelCenter.y + labelTitleSize.height / 2),
                labelCenter,
                degree
            };
        }
    }
}
