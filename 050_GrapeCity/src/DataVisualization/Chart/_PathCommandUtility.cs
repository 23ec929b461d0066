/*
 * Reads the end point of single path commands, finds the pen position a command list ends at,
 * writes command lists as SVG-style path strings, and converts arcs between the SVG endpoint form
 * and the canvas centre form. The end-point getters test the command's interface type and return
 * null or a caller-given default for close-path or unknown commands. The current-position getters
 * build on them and fall back to the latest move-to when the last command yields nothing. Canvas
 * arcs are written as SVG "A" segments, with their end point computed the same way as in the
 * getters.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds no state; every member is static and works only on the arguments passed in.
    /// </summary>
    public class _PathCommandUtility
    {
        /// <summary>从路径命令中提取终点的 x 坐标。</summary>
        /// <param name="pathCommand">路径命令。</param>
        /// <param name="defaultValue"></param>
        /// <returns>终点的 x 坐标。当传入的路径命令为闭合路径时，返回未定义。</returns>
        public static double? _getCommandEndPointXCoordinate(IPathCommand pathCommand, double? defaultValue = default)
        {
            // With no command there is no end point, so the caller's default comes back; without
            // one this is null.
            if (pathCommand == null)
            {
                return defaultValue;
            }

            // The type checks run in this order and the first match wins, so a command
            // implementing several of these interfaces is read through the earliest one.
            if (pathCommand is IMoveToPathCommand)
            {
                return (pathCommand as IMoveToPathCommand).x;
            }

            if (pathCommand is ILineToPathCommand)
            {
                return (pathCommand as ILineToPathCommand).x;
            }

            if (pathCommand is ICurveToPathCommand)
            {
                return (pathCommand as ICurveToPathCommand).x;
            }

            if (pathCommand is IQuadraticCurveToPathCommand)
            {
                return (pathCommand as IQuadraticCurveToPathCommand).x;
            }

            if (pathCommand is ISvgArcPathCommand)
            {
                return (pathCommand as ISvgArcPathCommand).x;
            }

            if (pathCommand is ICanvasArcPathCommand)
            {
                var arc = pathCommand as ICanvasArcPathCommand;
                // A canvas arc stores no end point, so it is derived from the centre, the x radius
                // and the final angle: cx 10, rx 5, startAngle 0, sweepAngle π/2 gives 10 +
                // 5·cos(π/2) = 10.
                return arc.cx + arc.rx * Math.cos(arc.startAngle + arc.sweepAngle);
            }

            // Close-path commands and any unlisted type reach this line.
            return defaultValue;
        }

        /**
         * 从路径命令中提取终点的 y 坐标。
         * @param pathCommand 路径命令。
         * @returns 终点的 y 坐标。当传入的路径命令为闭合路径时，返回 `undefined` 。
         */
        public static double? _getCommandEndPointYCoordinate(IPathCommand pathCommand, double? defaultValue = default)
        {
            if (pathCommand == null)
            {
                return defaultValue;
            }

            if (pathCommand is IMoveToPathCommand)
            {
                return (pathCommand as IMoveToPathCommand).y;
            }

            if (pathCommand is ILineToPathCommand)
            {
                return (pathCommand as ILineToPathCommand).y;
            }

            if (pathCommand is ICurveToPathCommand)
            {
                return (pathCommand as ICurveToPathCommand).y;
            }

            if (pathCommand is IQuadraticCurveToPathCommand)
            {
                return (pathCommand as IQuadraticCurveToPathCommand).y;
            }

            if (pathCommand is ISvgArcPathCommand)
            {
                return (pathCommand as ISvgArcPathCommand).y;
            }

            if (pathCommand is ICanvasArcPathCommand)
            {
                var arc = pathCommand as ICanvasArcPathCommand;
                // Same derivation as the x getter, using the y radius and sine: cy 4, ry 2, final
                // angle π/2 gives 4 + 2·1 = 6.
                return arc.cy + arc.ry * Math.sin(arc.startAngle + arc.sweepAngle);
            }

            return defaultValue;
        }

        /// <summary>获取路径命令数组中最近的子路径的起点坐标。</summary>
        /// <param name="pathCommands">路径命令数组。</param>
        /// <returns>最近的子路径的起点坐标。</returns>
        public static IPoint _getSubPathStartPoint(List<IPathCommand> pathCommands)
        {
            // Walks backwards so the nearest move-to before the end of the list is found; the
            // counter is a double and is cast to an int index on each read.
            double i = pathCommands.Count - 1;
            while (i >= 0)
            {
                var pathCommand = pathCommands.get((int)i);
                if (pathCommand is IMoveToPathCommand)
                {
                    var p = pathCommand as IMoveToPathCommand;
                    return new Point(p.x, p.y);
                }

                i--;
            }

            // No move-to anywhere, including an empty list, gives the origin.
            return new Point(0, 0);
        }

        /// <summary>获取路径命令数组的最后一个点的横坐标。</summary>
        /// <param name="pathCommands">路径命令数组。</param>
        /// <returns>最后一个点的横坐标。</returns>
        public static double _getPathCommandsCurrentX(List<IPathCommand> pathCommands)
        {
            // Stays null when the list is null or empty.
            double? endPointXCoordinate = default;

            if (pathCommands != null && pathCommands.Count > 0)
            {
                // Only the last command is inspected, because its end point is where drawing
                // continues.
                endPointXCoordinate = _getCommandEndPointXCoordinate(pathCommands.get(pathCommands.Count - 1));
            }

            // Example: for [M 1 2, L 3 4, Z] the last command is Z, which yields null, so the x of
            // the latest move-to, 1, is returned; a closed sub-path ends back at its start.
            if (endPointXCoordinate == null)
            {
                return _getSubPathStartPoint(pathCommands).x;
            }

            return endPointXCoordinate.Value;
        }

        /// <summary>获取路径命令数组的最后一个点的纵坐标。</summary>
        /// <param name="pathCommands">路径命令数组。</param>
        /// <returns>最后一个点的纵坐标。</returns>
        public static double _getPathCommandsCurrentY(List<IPathCommand> pathCommands)
        {
            // Mirrors the x version; for [M 1 2, L 3 4] the last command is L, so the result is 4.
            double? endPointYCoordinate = default;

            if (pathCommands != null && pathCommands.Count > 0)
            {
                endPointYCoordinate = _getCommandEndPointYCoordinate(pathCommands.get(pathCommands.Count - 1));
            }

            if (endPointYCoordinate == null)
            {
                return _getSubPathStartPoint(pathCommands).y;
            }

            return endPointYCoordinate.Value;
        }

        /// <summary>从路径对象生成路径表达式。</summary>
        /// <param name="path">路径对象。</param>
        /// <param name="autoFix">是否将坐标保留固定的小数位数。</param>
        /// <returns>路径表达式。</returns>
        public static string _getPathExpression(IPath path, bool autoFix = false)
        {
            // An SVG path already carries its expression, which is returned as stored; autoFix has
            // no effect on it.
            if (path is ISvgPath)
            {
                return (path as ISvgPath)._expression;
            }

            return _getPathExpression(path.commands, autoFix);
        }

        /// <summary>
        /// Builds the string by appending one segment per command, in list order.
        /// </summary>
        private static string _getPathExpression(List<IPathCommand> commands, bool autoFix)
        {
            {
                var expression = "";
                // With autoFix each coordinate goes through toFixed with this many digits, so 1.5
                // is written as 1.500; otherwise toString is used.
                var fractionDigits = 3;

                foreach (var pathCommand in commands)
                {
                    if (pathCommand is IMoveToPathCommand)
                    {
                        var p = pathCommand as IMoveToPathCommand;
                        var x = autoFix ? p.x.toFixed(fractionDigits) : p.x.toString();
                        var y = autoFix ? p.y.toFixed(fractionDigits) : p.y.toString();
                        // A move-to appends "M x y" plus a trailing space.
                        expression += "M " + x + " " + y + " ";
                    }
                    else if (pathCommand is ILineToPathCommand)
                    {
                        var p = pathCommand as ILineToPathCommand;
                        var x = autoFix ? p.x.toFixed(fractionDigits) : p.x.toString();
                        var y = autoFix ? p.y.toFixed(fractionDigits) : p.y.toString();
                        // A line-to appends "L x y".
                        expression += "L " + x + " " + y;
                    }
                    else if (pathCommand is ICurveToPathCommand)
                    {
                        var p = pathCommand as ICurveToPathCommand;
                        var p1x = autoFix ? p.cpx1.toFixed(fractionDigits) : p.cpx1.toString();
                        var p1y = autoFix ? p.cpy1.toFixed(fractionDigits) : p.cpy1.toString();
                        var p2x = autoFix ? p.cpx2.toFixed(fractionDigits) : p.cpx2.toString();
                        var p2y = autoFix ? p.cpy2.toFixed(fractionDigits) : p.cpy2.toString();
                        var x = autoFix ? p.x.toFixed(fractionDigits) : p.x.toString();
                        var y = autoFix ? p.y.toFixed(fractionDigits) : p.y.toString();
                        // Cubic segment: first control point, second control point, then the end
                        // point.
                        expression += "C " + p1x + " " + p1y + " " + p2x + " " + p2y + " " + x + " " + y;
                    }
                    else if (pathCommand is IQuadraticCurveToPathCommand)
                    {
                        var p = pathCommand as IQuadraticCurveToPathCommand;
                        var px = autoFix ? p.cpx.toFixed(fractionDigits) : p.cpx.toString();
                        var py = autoFix ? p.cpy.toFixed(fractionDigits) : p.cpy.toString();
                        var x = autoFix ? p.x.toFixed(fractionDigits) : p.x.toString();
                        var y = autoFix ? p.y.toFixed(fractionDigits) : p.y.toString();
                        // Quadratic segment: control point, then end point.
                        expression += "Q " + px + " " + py + " " + x + " " + y + " ";
                    }
                    else if (pathCommand is ISvgArcPathCommand)
                    {
                        var p = pathCommand as ISvgArcPathCommand;
                        var rx = autoFix ? p.rx.toFixed(fractionDigits) : p.rx.toString();
                        var ry = autoFix ? p.ry.toFixed(fractionDigits) : p.ry.toString();
                        var rotation = autoFix ? p.rotation.toFixed(fractionDigits) : p.rotation.toString();
                        var x = autoFix ? p.x.toFixed(fractionDigits) : p.x.toString();
                        var y = autoFix ? p.y.toFixed(fractionDigits) : p.y.toString();
                        // The arc flags are written unformatted; only the numeric fields go
                        // through autoFix.
                        expression += "A " + rx + " " + ry + " " + rotation + " " + p.largeArcFlag + " " + p.sweepFlag + " " + x + " " + y;
                    }
                    else if (pathCommand is ICanvasArcPathCommand)
                    {
                        var p = pathCommand as ICanvasArcPathCommand;
                        var cx1 = p.cx;
                        var cy1 = p.cy;
                        var rx = p.rx;
                        var ry = p.ry;
                        var theta1 = p.startAngle;
                        var dTheta = p.sweepAngle;
                        var theta2 = theta1 + dTheta;
                        // The flags come from the sweep: largeArcFlag is 1 only when the absolute
                        // sweep exceeds π, and sweepFlag is 0 only for a negative sweep;
                        // sweepAngle −3π/2 gives flags 1 and 0.
                        int largeArcFlag = Math.abs(dTheta) > Math.PI ? 1 : 0, sweepFlag = dTheta < 0 ? 0 : 1;
                        // SVG arcs name only their destination, so the end point is derived from
                        // the centre and the final angle, as in the end-point getters.
                        var x = cx1 + rx * Math.cos(theta2);
                        var y = cy1 + ry * Math.sin(theta2);
                        var fixedRx = autoFix ? rx.toFixed(fractionDigits) : rx.toString();
                        var fixedRy = autoFix ? ry.toFixed(fractionDigits) : ry.toString();
                        var fixedRotation = autoFix ? p.rotation.toFixed(fractionDigits) : p.rotation.toString();
                        var fixedX = autoFix ? x.toFixed(fractionDigits) : x.toString();
                        var fixedY = autoFix ? y.toFixed(fractionDigits) : y.toString();
                        expression += "A " + fixedRx + " " + fixedRy + " " + fixedRotation + " " + largeArcFlag + " " + sweepFlag + " " + fixedX + " " + fixedY;
                    }
                    else if (pathCommand is IClosePathCommand)
                    {
                        // A close command appends "Z".
                        expression += "Z";
                    }
                }

                return expression;
            }
        }

        /// <summary>将圆弧路径命令转换为符合 canvas 绘图接口的参数表示形式。</summary>
        /// <param name="command">圆弧路径命令。</param>
        /// <param name="currentX1">前一路径命令的终点横坐标。</param>
        /// <param name="currentY1">前一路径命令的终点纵坐标。</param>
        /// <returns>符合 canvas 绘图接口的圆弧路径命令</returns>
        public static ICanvasArcPathCommand _toCanvasArcPathCommand(IArcPathCommand command, double currentX1, double currentY1)
        {
            // A canvas arc needs no conversion and is returned as it is.
            if (command is ICanvasArcPathCommand)
            {
                return command as ICanvasArcPathCommand;
            }

            // Otherwise the command is read as an SVG arc, whose start point is not stored;
            // currentX1 and currentY1 supply it.
            var svgCommand = command as ISvgArcPathCommand;
            var rx = svgCommand.rx;
            var ry = svgCommand.ry;
            var rotation = svgCommand.rotation;
            var largeArcFlag = svgCommand.largeArcFlag;
            var sweepFlag = svgCommand.sweepFlag;
            var currentX2 = svgCommand.x;
            var currentY2 = svgCommand.y;
            // Half the vector from end to start is rotated by −rotation into the ellipse's axis
            // frame; these primed values drive the rest of the centre computation.
            var currentX1Prime = Math.cos(rotation) * (currentX1 - currentX2) / 2.0 + Math.sin(rotation) * (currentY1 - currentY2) / 2.0;
            var currentY1Prime = -Math.sin(rotation) * (currentX1 - currentX2) / 2.0 + Math.cos(rotation) * (currentY1 - currentY2) / 2.0;
            // A value above 1 means the radii are too small to join the two points, so both are
            // scaled up by its square root: x1' 2, y1' 0, rx = ry = 1 gives 4, and both radii
            // become 2.
            var radiiTest = Math.pow(currentX1Prime, 2) / Math.pow(rx, 2) + Math.pow(currentY1Prime, 2) / Math.pow(ry, 2);
            if (radiiTest > 1)
            {
                rx *= Math.sqrt(radiiTest);
                ry *= Math.sqrt(radiiTest);
            }

            // Two ellipse centres fit the two points; the sign picks one, negative when the
            // large-arc and sweep flags are equal.
            var sign = largeArcFlag == sweepFlag ? -1 : 1;
            double factor = sign * Math.sqrt((Math.pow(rx, 2) * Math.pow(ry, 2) - Math.pow(rx, 2) * Math.pow(currentY1Prime, 2) - Math.pow(ry, 2) * Math.pow(currentX1Prime, 2)) / (Math.pow(rx, 2) * Math.pow(currentY1Prime, 2) + Math.pow(ry, 2) * Math.pow(currentX1Prime, 2)));
            // With the scaled radii above (2, 2, x1' 2, y1' 0) the numerator is 16 − 0 − 16 = 0;
            // rounding can push it just below zero and make the root NaN, and zero then puts the
            // centre at the midpoint of the chord.
            if (Functions.isNaN(factor))
            {
                factor = 0;
            }

            // Centre in the rotated frame.
            var cxPrime = factor * rx * currentY1Prime / ry;
            var cyPrime = factor * -ry * currentX1Prime / rx;
            // Rotating back by rotation and shifting by the chord midpoint gives the centre in
            // path coordinates.
            var cx = (currentX1 + currentX2) / 2.0 + Math.cos(rotation) * cxPrime - Math.sin(rotation) * cyPrime;
            var cy = (currentY1 + currentY2) / 2.0 + Math.sin(rotation) * cxPrime + Math.cos(rotation) * cyPrime;

            // Start angle is the signed angle from the x axis to the normalised vector from the
            // centre to the start point.
            var startAngle = θ2ThetaDeltaTransform(new List<double> { 1, 0 }, new List<double> {
                (currentX1Prime - cxPrime) / rx,
                (currentY1Prime - cyPrime) / ry,
            });
            var U = new List<double> {
                (currentX1Prime - cxPrime) / rx,
                (currentY1Prime - cyPrime) / ry,
            };
            // The end point in the rotated frame is the negated start offset, so this is the
            // normalised vector from the centre to the end point.
            var V = new List<double> {
                (-currentX1Prime - cxPrime) / rx,
                (-currentY1Prime - cyPrime) / ry,
            };
            var sweepAngle = θ2ThetaDeltaTransform(U, V);
            // Rounding can push the cosine just past ±1, where acos returns NaN, so the sweep is
            // set to π or 0 directly.
            if (cosThetaDeltaTransform(U, V) <= -1)
            {
                sweepAngle = Math.PI;
            }
            else if (cosThetaDeltaTransform(U, V) >= 1)
            {
                sweepAngle = 0;
            }

            // The radii passed on are the possibly scaled ones; the last argument is 1 −
            // sweepFlag, so flag 1 becomes 0 and flag 0 becomes 1.
            return new _CanvasArcPathCommand(rx, ry, rotation, cx, cy, startAngle, sweepAngle, 1 - sweepFlag);
        }

        /// <summary>将圆弧路径命令转换为符合 svg 路径表达式接口的参数表示形式。</summary>
        /// <param name="command">圆弧路径命令。</param>
        /// <returns>符合 svg 路径表达式接口的圆弧路径命令。</returns>
        public static ISvgArcPathCommand _toSvgArcPathCommand(IArcPathCommand command)
        {
            // An SVG arc needs no conversion and is returned as it is.
            if (command is ISvgArcPathCommand)
            {
                return command as ISvgArcPathCommand;
            }
            var canvasCommand = command as ICanvasArcPathCommand;
            var cx = canvasCommand.cx;
            var cy = canvasCommand.cy;
            var rx = canvasCommand.rx;
            var ry = canvasCommand.ry;
            var rotation = canvasCommand.rotation;
            var startAngle = canvasCommand.startAngle;
            var sweepAngle = canvasCommand.sweepAngle;
            // Flags are derived as in the expression builder: sweepAngle 3π/2 gives largeArcFlag 1
            // and sweepFlag 1.
            var largeArcFlag = Math.abs(sweepAngle) > Math.PI ? 1 : 0;
            var sweepFlag = sweepAngle < 0 ? 0 : 1;
            // The start point is dropped, as the SVG form keeps only the destination, computed
            // from the final angle.
            var x = cx + rx * Math.cos(startAngle + sweepAngle);
            var y = cy + ry * Math.sin(startAngle + sweepAngle);
            return new _SvgArcPathCommand(rx, ry, rotation, largeArcFlag, sweepFlag, x, y);
        }

        private static double θ2ThetaDeltaTransform(List<double> u, List<double> v)
        {
            // The angle sign follows the 2-D cross product u0·v1 − u1·v0: u = (1, 0), v = (0, −1)
            // gives −1 and acos(0) = π/2, so the result is −π/2.
            var sign = u.get(0) * v.get(1) < u.get(1) * v.get(0) ? -1 : 1;
            return sign * Math.acos(cosThetaDeltaTransform(u, v));
        }

        private static double cosThetaDeltaTransform(List<double> u, List<double> v)
        {
            {
                // Cosine of the angle between the vectors is their dot product over the product of
                // their lengths; a zero-length vector makes this denominator zero.
                return (u.get(0) * v.get(0) + u.get(1) * v.get(1)) / (modThetaDeltaTransform(u) * modThetaDeltaTransform(v));
            }
        }

        private static double modThetaDeltaTransform(List<double> u)
        {
            {
                // Euclidean length of a two-component vector.
                return Math.sqrt(Math.pow(u.get(0), 2) + Math.pow(u.get(1), 2));
            }
        }
    }
}
