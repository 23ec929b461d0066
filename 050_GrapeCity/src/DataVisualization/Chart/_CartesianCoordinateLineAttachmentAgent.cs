/*
 * Turns an object's line coordinate values into start and end points on a Cartesian group view.
 * lineAttachmentInfo asks the object for ILineCoordinateValues, then places each endpoint either
 * directly on the group view's _cx/_cy point or through convertToPoint. convertToPoint uses a
 * polar path for polygonal and radial axis modes and a plain x/y path otherwise, and fills missing
 * values with axis minimums. Both paths pass single values to valueToCoordinate. A null from any
 * step makes the whole result null.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
using _Array = GrapeCity.DataVisualization.TypeScript._Array;
using _RegExp = GrapeCity.DataVisualization.TypeScript._RegExp;
using Date = GrapeCity.DataVisualization.TypeScript.Date;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinateLineAttachmentAgent : _LineAttachmentAgent
    {
        /// <summary>
        /// Set once by the constructor; each conversion reads the axes, the swap state and the
        /// _cx/_cy point from it at call time.
        /// </summary>
        private readonly ICartesianGroupView _groupView;

        public override ILineAttachInfo lineAttachmentInfo(IQueryInterface obj)
        {
            var lineCoordinateValues = _queryInterface(obj, "ILineCoordinateValues") as ILineCoordinateValues;
            // A null here means the queried object offers no line coordinates, so no attachment
            // info is produced.
            if (lineCoordinateValues == null)
            {
                return null;
            }

            IPoint start = null;
            // An endpoint flagged by _center skips axis conversion and uses the group view's
            // _cx/_cy point in every axis mode.
            if (lineCoordinateValues._start()._center())
            {
                start = new Point(this._groupView._cx(), this._groupView._cy());
            }
            else
            {
                start = this.convertToPoint(lineCoordinateValues._start().x, lineCoordinateValues._start().y);
            }

            IPoint end = null;
            if (lineCoordinateValues._end()._center())
            {
                end = new Point(this._groupView._cx(), this._groupView._cy());
            }
            else
            {
                end = this.convertToPoint(lineCoordinateValues._end().x, lineCoordinateValues._end().y);
            }

            // convertToPoint returns null when an axis scale cannot map a value, and one
            // unmappable endpoint drops the whole line.
            if (start == null || end == null)
            {
                return null;
            }

            var lineAttachmentInfo = new LineAttachInfo();

            lineAttachmentInfo.start = start;
            lineAttachmentInfo.end = end;

            return lineAttachmentInfo;
        }

        private ICartesianGroupView getGroupView()
        {
            return _groupView;
        }

        public _CartesianCoordinateLineAttachmentAgent(ICartesianGroupView groupView)
        {
            this._groupView = groupView;
        }

        /// <summary>
        /// _a is the caller's first coordinate value and _b the second; either may be null, which
        /// means the minimum of the axis that consumes it.
        /// </summary>
        private IPoint convertToPoint(double? _a, double? _b)
        {
            var axisMode = this.getGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial)
            {
                double? angle = null;
                double? radius = null;
                var verticalAxisView = this.getGroupView()._verticalAxisView();
                var horizontalAxisView = this.getGroupView()._horizontalAxisView();

                // The defaults follow the swap used below, so with swapped axes a null _a takes
                // the vertical axis minimum.
                if (_a == null)
                {
                    _a = this.getGroupView()._getCartesianPlotView()._swapAxes()
                        ? verticalAxisView._scaleModel._minimum
                        : horizontalAxisView._scaleModel._minimum;
                }

                if (_b == null)
                {
                    _b = this.getGroupView()._getCartesianPlotView()._swapAxes()
                        ? horizontalAxisView._scaleModel._minimum
                        : verticalAxisView._scaleModel._minimum;
                }

                // With swapped axes the vertical axis supplies the angle from the first value. The
                // radius comes from the horizontal axis with the second value.
                if (this.getGroupView()._getCartesianPlotView()._swapAxes())
                {
                    angle = this.valueToCoordinate(verticalAxisView, _a) + GrapeCity.DataVisualization.TypeScript.Math.PI / 2d;
                    radius = this.valueToCoordinate(horizontalAxisView, _b);
                }
                else
                {
                    angle = this.valueToCoordinate(verticalAxisView, _b) + GrapeCity.DataVisualization.TypeScript.Math.PI / 2d;
                    radius = this.valueToCoordinate(horizontalAxisView, _a);
                }

                if (angle == null || radius == null)
                {
                    return null;
                }

                // The quarter turn added above is removed again, so theta equals the angle axis
                // coordinate; for example, theta 0 with radius 50 gives (_cx + 50, _cy).
                double theta = angle.Value - GrapeCity.DataVisualization.TypeScript.Math.PI / 2d;
                return new Point(
                    this.getGroupView()._cx() + radius.Value * GrapeCity.DataVisualization.TypeScript.Math.cos(theta),
                    this.getGroupView()._cy() + radius.Value * GrapeCity.DataVisualization.TypeScript.Math.sin(theta));
            }

            // Swapping here lets the rest of the method always send _a to the horizontal axis and
            // _b to the vertical one.
            if (this.getGroupView()._getCartesianPlotView()._swapAxes())
            {
                var swap = _a;
                _a = _b;
                _b = swap;
            }

            var verticalAxis = this.getGroupView()._verticalAxisView();
            var horizontalAxis = this.getGroupView()._horizontalAxisView();

            // Defaults are applied after the swap, so a null first value with swapped axes ends up
            // as the vertical axis minimum.
            if (_a == null)
            {
                _a = horizontalAxis._scaleModel._minimum;
            }

            if (_b == null)
            {
                _b = verticalAxis._scaleModel._minimum;
            }

            var x = this.valueToCoordinate(horizontalAxis, _a);
            var y = this.valueToCoordinate(verticalAxis, _b);
            if (x == null || y == null)
            {
                return null;
            }

            return new Point(x.Value, y.Value);
        }

        /// <summary>
        /// Horizontal radial axes treat null as 0 and add the axis radius offset before scaling, so
        /// a value of 5 with offset 2 is scaled as 7; every other axis passes the value, null
        /// included, straight to its scale model.
        /// </summary>
        private double? valueToCoordinate(IAxisView axisView, double? axisValue)
        {
            if (axisView is IRadialAxisView radialAxisView && radialAxisView._getDefinition()._orientation == GrapeCity.DataVisualization.Options.Orientation.Horizontal)
            {
                double axisOffset = 0;
                if (axisValue != null)
                {
                    axisOffset = axisValue.Value;
                }

                return radialAxisView._scaleModel._value(axisOffset + radialAxisView._getRadiusOffset());
            }
            else
            {
                return axisView._scaleModel._value(axisValue);
            }
        }
    }
}
