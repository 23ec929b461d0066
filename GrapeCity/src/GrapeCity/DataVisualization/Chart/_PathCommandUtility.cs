/*
 * Reads and converts chart path commands. It finds where each command ends, tracks the current pen
 * position across a command list, writes a list out as an SVG path string, and converts arcs
 * between the SVG end-point form and the canvas center-and-angle form. The current-position
 * helpers can supply the start point that _toCanvasArcPathCommand needs, since an SVG arc command
 * does not store where it begins. Command kinds are recognized by interface type checks tested in
 * a fixed order, and every member is static with no shared state.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class _PathCommandUtility {
        /// <summary>
        /// Returns the end X of a command according to its interface type. For a canvas arc it is
        /// derived from the center: cx 10, rx 5, startAngle 0 and sweepAngle π/2 give 10 +
        /// 5·cos(π/2) = 10. A command matching none of the types, such as a close command, yields
        /// defaultValue, which is null unless given.
        /// </summary>
        public static double? _getCommandEndPointXCoordinate(IPathCommand pathCommand, double? defaultValue = default(double?)) {
            if (pathCommand is IMoveToPathCommand) {
                return ((IMoveToPathCommand)pathCommand).TargetX;
            }
            if (pathCommand is ILineToPathCommand) {
                return ((ILineToPathCommand)pathCommand).TargetX;
            }
            if (pathCommand is ICurveToPathCommand) {
                return ((ICurveToPathCommand)pathCommand).x;
            }
            if (pathCommand is IQuadraticCurveToPathCommand) {
                return ((IQuadraticCurveToPathCommand)pathCommand).EndPointX;
            }
            if (pathCommand is ISvgArcPathCommand) {
                return ((ISvgArcPathCommand)pathCommand).x;
            }
            if (pathCommand is ICanvasArcPathCommand) {
                var command = (ICanvasArcPathCommand)pathCommand;
                return command.cx + command.rx * Math.cos(command.startAngle + command.sweepAngle);
            }
            return defaultValue;
        }

        /// <summary>
        /// Mirror of the X lookup for Y. A canvas arc uses cy + ry·sin(startAngle + sweepAngle), so
        /// cy 0, ry 5, startAngle 0 and sweepAngle π/2 give 5.
        /// </summary>
        public static double? _getCommandEndPointYCoordinate(IPathCommand pathCommand, double? defaultValue = default(double?)) {
            if (pathCommand is IMoveToPathCommand) {
                return ((IMoveToPathCommand)pathCommand).TargetY;
            }
            if (pathCommand is ILineToPathCommand) {
                return ((ILineToPathCommand)pathCommand).TargetY;
            }
            if (pathCommand is ICurveToPathCommand) {
                return ((ICurveToPathCommand) pathCommand).y;
            }
            if (pathCommand is IQuadraticCurveToPathCommand) {
                return ((IQuadraticCurveToPathCommand)pathCommand).EndPointY;
            }
            if (pathCommand is ISvgArcPathCommand) {
                return ((ISvgArcPathCommand)pathCommand).y;
            }
            if (pathCommand is ICanvasArcPathCommand) {
                var command = (ICanvasArcPathCommand)pathCommand;
                return command.cy + command.ry * Math.sin(command.startAngle + command.sweepAngle);
            }
            return defaultValue;
        }

        /// <summary>
        /// Scans from the end for the most recent move-to, whose target is where the current
        /// sub-path began. An empty list, or one with no move-to, gives (0, 0); a null list is not
        /// checked here.
        /// </summary>
        public static IPoint _getSubPathStartPoint(List<IPathCommand> pathCommands) {
            var index = pathCommands.Count - 1;
            while (index > -1) {
                if (pathCommands.get(index) is IMoveToPathCommand) {
                    var command = pathCommands.get(index) as IMoveToPathCommand;

                    return new Point(command.TargetX, command.TargetY);
                }

                index--;
            }

            return new Point(0, 0);
        }

        /// <summary>
        /// Computes the pen's X after the whole list: 0 for a null or empty list, otherwise the end
        /// X of the last command.
        /// </summary>
        public static double _getPathCommandsCurrentX(List<IPathCommand> pathCommands){
            double? currentX = null;
            if(pathCommands == null || pathCommands.Count <= 0) {
                currentX = 0;
            } else {
                currentX = _getCommandEndPointXCoordinate(pathCommands.get(pathCommands.Count - 1));
                // The last command has no end point of its own, for example a close command, so
                // the target of the last move-to is used instead.
                if(!currentX.HasValue) {
                    currentX = _getSubPathStartPoint(pathCommands).x;
                }
            }
            return (double)currentX;
        }

        /// <summary>
        /// Same steps as the X version, applied to Y.
        /// </summary>
        public static double _getPathCommandsCurrentY(List<IPathCommand> pathCommands){
            double? currentY = null;
            if(pathCommands == null || pathCommands.Count <= 0) {
                currentY = 0;
            } else {
                currentY = _getCommandEndPointYCoordinate(pathCommands.get(pathCommands.Count - 1));
                if(!currentY.HasValue) {
                    currentY = _getSubPathStartPoint(pathCommands).y;
                }
            }
            return (double)currentY;
        }

        /// <summary>
        /// An ISvgPath already carries its expression, which is returned as is, so autoFix has no
        /// effect on it; other paths are built from their command list.
        /// </summary>
        public static string _getPathExpression(IPath path, bool autoFix = default(bool)) {
            if (path is ISvgPath) {
                return ((ISvgPath)path)._expression;
            }

            return __getPathExpression(path.commands, autoFix);
        }

        /// <summary>
        /// Appends one SVG path segment per command, in list order. With autoFix each number is
        /// written through toFixed with three decimals, so 1.23456 becomes "1.235". Commands of
        /// types not tested here add nothing.
        /// </summary>
        private static string __getPathExpression(List<IPathCommand> commands, bool autoFix = default(bool)) {
            double fixResult = 3;
            string output = "";
            foreach (var command in commands) {
                if (command is IMoveToPathCommand) {
                    var moveToPathCommand = (IMoveToPathCommand)command;

                    string x = (autoFix ? moveToPathCommand.TargetX.toFixed(fixResult) : moveToPathCommand.TargetX.toString());
                    string y = (autoFix ? moveToPathCommand.TargetY.toFixed(fixResult) : moveToPathCommand.TargetY.toString());

                    output += "M " + x + " " + y + " ";
                } else if (command is ILineToPathCommand) {
                    var lineToPathCommand = (ILineToPathCommand)command;

                    string x = (autoFix ? lineToPathCommand.TargetX.toFixed(fixResult) : lineToPathCommand.TargetX.toString());
                    string y = (autoFix ? lineToPathCommand.TargetY.toFixed(fixResult) : lineToPathCommand.TargetY.toString());

                    output += "L " + x + " " + y;
                } else if (command is ICurveToPathCommand) {
                    var curveToCommand = (ICurveToPathCommand)command;

                    string cpx1 = (autoFix ? curveToCommand.cpx1.toFixed(fixResult) : curveToCommand.cpx1.toString());
                    string cpy1 = (autoFix ? curveToCommand.cpy1.toFixed(fixResult) : curveToCommand.cpy1.toString());
                    string cpx2 = (autoFix ? curveToCommand.cpx2.toFixed(fixResult) : curveToCommand.cpx2.toString());
                    string cpy2 = (autoFix ? curveToCommand.cpy2.toFixed(fixResult) : curveToCommand.cpy2.toString());
                    string x = (autoFix ? curveToCommand.x.toFixed(fixResult) : curveToCommand.x.toString());
                    string y = (autoFix ? curveToCommand.y.toFixed(fixResult) : curveToCommand.y.toString());

                    output += "C "
                        + cpx1 + " "
                        + cpy1 + " "
                        + cpx2 + " "
                        + cpy2 + " "
                        + x + " "
                        + y;
                } else if (command is IQuadraticCurveToPathCommand) {
                    var quadraticCurveToCommand = (IQuadraticCurveToPathCommand)command;

                    string cpx = (autoFix ? quadraticCurveToCommand.ControlPointX.toFixed(fixResult) : quadraticCurveToCommand.ControlPointX.toString());
                    string cpy = (autoFix ? quadraticCurveToCommand.ControlPointY.toFixed(fixResult) : quadraticCurveToCommand.ControlPointY.toString());
                    string x = (autoFix ? quadraticCurveToCommand.EndPointX.toFixed(fixResult) : quadraticCurveToCommand.EndPointX.toString());
                    string y = (autoFix ? quadraticCurveToCommand.EndPointY.toFixed(fixResult) : quadraticCurveToCommand.EndPointY.toString());

                    output += "Q "
                        + cpx + " "
                        + cpy + " "
                        + x + " "
                        + y + " ";
                } else if (command is ISvgArcPathCommand) {
                    var svgArcPathCommand = (ISvgArcPathCommand)command;

                    string rx = (autoFix ? svgArcPathCommand.rx.toFixed(fixResult) : svgArcPathCommand.rx.toString());
                    string ry = (autoFix ? svgArcPathCommand.ry.toFixed(fixResult) : svgArcPathCommand.ry.toString());
                    string rotation = (autoFix ? svgArcPathCommand.rotation.toFixed(fixResult) : svgArcPathCommand.rotation.toString());
                    string x = (autoFix ? svgArcPathCommand.x.toFixed(fixResult) : svgArcPathCommand.x.toString());
                    string y = (autoFix ? svgArcPathCommand.y.toFixed(fixResult) : svgArcPathCommand.y.toString());

                    output += "A "
                        + rx + " "
                        + ry + " "
                        + rotation + " "
                        + svgArcPathCommand.largeArcFlag + " "
                        + svgArcPathCommand.sweepFlag + " "
                        + x + " "
                        + y;
                } else if (command is ICanvasArcPathCommand) {
                    // A canvas arc is written as an SVG "A" segment ending at the arc's end point,
                    // with the flags derived the same way as in _toSvgArcPathCommand.
                    var canvasArcPathCommand = (ICanvasArcPathCommand)command;

                    double cx = canvasArcPathCommand.cx;
                    double cy = canvasArcPathCommand.cy;
                    double rx = canvasArcPathCommand.rx;
                    double ry = canvasArcPathCommand.ry;
                    double startAngle = canvasArcPathCommand.startAngle;
                    double sweepAngle = canvasArcPathCommand.sweepAngle;
                    double endAngle = startAngle + sweepAngle;

                    // A sweep larger than π in either direction sets the large-arc flag, and a
                    // negative sweep maps to sweep flag 0.
                    int largeArc = (Math.abs(sweepAngle) > Math.PI) ? 1 : 0;
                    int sweepClockwise = (sweepAngle < 0) ? 0 : 1;

                    double xs = cx + rx * Math.cos(endAngle);
                    double ys = cy + ry * Math.sin(endAngle);
                    
                    string rxx = (autoFix ? rx.toFixed(fixResult) : rx.toString());
                    string ryy = (autoFix ? ry.toFixed(fixResult) : ry.toString());
                    string rotationn = (autoFix ? canvasArcPathCommand.rotation.toFixed(fixResult) : canvasArcPathCommand.rotation.toString());
                    string endX = (autoFix ? xs.toFixed(fixResult) : xs.toString());
                    string endY = (autoFix ? ys.toFixed(fixResult) : ys.toString());
                    output += "A " + rxx + " " + ryy + " " + rotationn + " " + largeArc + " " + sweepClockwise + " " + endX + " " + endY;
                } else if (command is IClosePathCommand) {
                    output += "Z";
                }
            }

            return output;
        }

        /// <summary>
        /// Signed angle in radians from uab to vab. acos gives the unsigned angle in [0, π], and
        /// the cross-product test picks the sign. For u (1,0) and v (0,1), 1·1 &lt; 0·0 is false,
        /// so k is 1 and the result is π/2; for v (0,-1), 1·(-1) &lt; 0 holds, giving -π/2.
        /// </summary>
        private static double _countDegree(List<double> uab, List<double> vab) {
            var k = (uab.get(0) * vab.get(1) < uab.get(1) * vab.get(0)) ? -1 : 1;
            return k * Math.acos(_countAngle(uab, vab));
        }

        /// <summary>
        /// Cosine of the angle between two 2D vectors: the dot product divided by the product of
        /// their lengths. A zero-length vector gives 0/0, which is NaN.
        /// </summary>
        private static double _countAngle(List<double> a, List<double> b) {
            return (a.get(0) * b.get(0) + a.get(1) * b.get(1)) / (_getCorrectLength(a) * _getCorrectLength(b));
        }

        /// <summary>
        /// Euclidean length of the first two entries of the list.
        /// </summary>
        private static double _getCorrectLength(List<double> v) {
            return Math.sqrt(Math.pow(v.get(0), 2) + Math.pow(v.get(1), 2));
        }

        /// <summary>
        /// Converts an SVG arc, which stores only its end point, into center form. currentX1 and
        /// currentY1 must be the point the arc starts from, such as the values from
        /// _getPathCommandsCurrentX/Y. A canvas arc is returned unchanged, and any other
        /// IArcPathCommand fails the cast.
        /// </summary>
        public static ICanvasArcPathCommand _toCanvasArcPathCommand(IArcPathCommand command, double currentX1, double currentY1) {
            if (command is ICanvasArcPathCommand) {
                return (ICanvasArcPathCommand)command;
            }

            ISvgArcPathCommand svgArcPathCommand = (ISvgArcPathCommand)command;
            double rx = svgArcPathCommand.rx;
            double ry = svgArcPathCommand.ry;
            double rotation = svgArcPathCommand.rotation;
            int largeArcFlag = svgArcPathCommand.largeArcFlag;
            int sweepFlag = svgArcPathCommand.sweepFlag;
            double x = svgArcPathCommand.x;
            double y = svgArcPathCommand.y;

            // Takes half the start-minus-end difference and rotates it by -rotation into the
            // ellipse's own axes, where the center is then solved.
            double x1_ = Math.cos(rotation) * (currentX1 - x) / 2 + Math.sin(rotation) * (currentY1 - y) / 2;
            double y1_ = -Math.sin(rotation) * (currentX1 - x) / 2 + Math.cos(rotation) * (currentY1 - y) / 2;
            double lambda = ((x1_ * x1_) / (rx * rx)) + ((y1_ * y1_) / (ry * ry));

            // When lambda exceeds 1, the radii are too small to span the two points, so both are
            // scaled by √lambda until they just fit. Example: start (0,0), end (4,0), rotation 0
            // and rx = ry = 1 give x1_ = -2, y1_ = 0 and lambda = 4, so both radii become 2.
            if (lambda > 1) {
                rx *= Math.sqrt(lambda);
                ry *= Math.sqrt(lambda);
            }

            // Equal large-arc and sweep flags take the negative root and differing flags the
            // positive one, choosing between the two possible centers. In the example the
            // numerator is 16 − 0 − 16 = 0, so s is 0 and the center is the midpoint (2, 0).
            int sign = (largeArcFlag == sweepFlag) ? -1 : 1;
            double s = sign * Math.sqrt(
                ((rx * rx * ry * ry) - (rx * rx * y1_ * y1_) - (ry * ry * x1_ * x1_))
                /
                ((rx * rx * y1_ * y1_) + (ry * ry * x1_ * x1_)));

            // After the radius scaling, rounding can leave the radicand slightly below zero,
            // making sqrt return NaN; s then falls back to 0, which puts the center at the
            // midpoint.
            if (double.IsNaN(s)) {
                s = 0d;
            }

            double cx_ = s * rx * y1_ / ry;
            double cy_ = s * -ry * x1_ / rx;
            // Rotates the center back by rotation and shifts it by the midpoint of the two points.
            double cx = (currentX1 + x) / 2 + Math.cos(rotation) * cx_ - Math.sin(rotation) * cy_;
            double cy = (currentY1 + y) / 2 + Math.sin(rotation) * cx_ + Math.cos(rotation) * cy_;

            // The start angle runs from the +X axis to the start point, and the sweep runs from
            // the start point to the end point, which is -x1_, -y1_ in this frame; both vectors
            // are divided by the radii first. In the example the start vector is (-1,0), giving a
            // start angle of π and a sweep of π to (1,0).
            double startAngle = _countDegree(new List<double> { 1, 0 }, new List<double> { (x1_ - cx_) / rx, (y1_ - cy_) / ry });
            double sweepAngle = _countDegree(new List<double> { (x1_ - cx_) / rx, (y1_ - cy_) / ry }, new List<double> { (-x1_ - cx_) / rx, (-y1_ - cy_) / ry });

            // Rounding can push the cosine just outside [-1, 1], where acos returns NaN, so the
            // sweep is pinned to π or 0 at those limits.
            if (_countAngle(new List<double> { (x1_ - cx_) / rx, (y1_ - cy_) / ry }, new List<double> { (-x1_ - cx_) / rx, (-y1_ - cy_) / ry }) <= -1) {
                sweepAngle = Math.PI;
            }

            if (_countAngle(new List<double> { (x1_ - cx_) / rx, (y1_ - cy_) / ry }, new List<double> { (-x1_ - cx_) / rx, (-y1_ - cy_) / ry }) >= 1) {
                sweepAngle = 0;
            }

            // The canvas form takes a direction flag that is the inverse of the SVG sweep flag.
            int anticlockwise = 1 - sweepFlag;

            return new _CanvasArcPathCommand(rx, ry, rotation, cx, cy, startAngle, sweepAngle, anticlockwise);
        }

        /// <summary>
        /// Converts a canvas arc to SVG form by keeping the radii and rotation and computing the
        /// end point from the center and the end angle; an SVG arc is returned unchanged. Example:
        /// sweepAngle -3π/2 gives large-arc flag 1 and sweep flag 0. The start point is not stored
        /// in the SVG form.
        /// </summary>
        public static ISvgArcPathCommand _toSvgArcPathCommand(IArcPathCommand command) {
            if (command is ISvgArcPathCommand) {
                return (ISvgArcPathCommand)command;
            }

            ICanvasArcPathCommand canvasArcPathCommand = (ICanvasArcPathCommand)command;
            double cx = canvasArcPathCommand.cx;
            double cy = canvasArcPathCommand.cy;
            double rx = canvasArcPathCommand.rx;
            double ry = canvasArcPathCommand.ry;
            double rotation = canvasArcPathCommand.rotation;
            double startAngle = canvasArcPathCommand.startAngle;
            double sweepAngle = canvasArcPathCommand.sweepAngle;
            int largeArcFlag = (Math.abs(sweepAngle) > Math.PI) ? 1 : 0;
            int sweepFlag = (sweepAngle < 0) ? 0 : 1;

            double x = cx + rx * Math.cos(startAngle + sweepAngle);
            double y = cy + ry * Math.sin(startAngle + sweepAngle);

            return new _SvgArcPathCommand(rx, ry, rotation, largeArcFlag, sweepFlag, x, y);
        }
    }
}
