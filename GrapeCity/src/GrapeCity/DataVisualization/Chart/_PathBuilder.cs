/*
 * Builds chart path objects in three ways: from a path expression string, from a list of path
 * commands, or as a rectangle, arc or donut segment. The shape methods take move, line, arc and
 * close commands from the shared default command builder and collect them in a list. They then
 * pass that list to the static default builder's _buildPath, which wraps it in a _Path. An
 * expression string is first parsed into commands as a check, and it becomes an _SvgPath only when
 * that parse yields at least one command. The static constructor creates the shared default
 * instance before any member is used.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _PathBuilder : IPathBuilder {
        /// <summary>
        /// Shared instance set by the static constructor. The shape methods route their result
        /// through it rather than through this instance.
        /// </summary>
        public static readonly IPathBuilder _defaultPathBuilder;
        /// <summary>
        /// Returns null when the expression is null, cannot be parsed, or parses to zero commands.
        /// Otherwise the raw string is wrapped, and the commands parsed during the check are
        /// dropped.
        /// </summary>
        public IPath _buildPathFromExpression(string expression) {
            if (this.IsValidExpression(expression)) {
                return new _SvgPath(expression);
            }
            return null;
        }
        public IPath _buildPath(System.Collections.Generic.List<IPathCommand> commands = null) {
            return new _Path(commands);
        }
        /// <summary>
        /// Corners are joined in argument order and then closed back to leftTop, so passing them in
        /// another order gives a different, possibly self-crossing, quadrilateral.
        /// </summary>
        public IPath _buildRectangle(IPoint leftTop, IPoint rightTop, IPoint rightBottom, IPoint leftBottom) {
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            System.Collections.Generic.List<IPathCommand> commands = new System.Collections.Generic.List<IPathCommand>();
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildMoveToPathCommand(leftTop.x, leftTop.y, false, 0, 0) });
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildLineToPathCommand(rightTop.x, rightTop.y, false, 0, 0) });
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildLineToPathCommand(rightBottom.x, rightBottom.y, false, 0, 0) });
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildLineToPathCommand(leftBottom.x, leftBottom.y, false, 0, 0) });
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildClosePathCommand() });
            return _defaultPathBuilder._buildPath(commands);
        }
        public IPath _buildArc(double cx, double cy, double radius, double startAngle, double sweepAngle) {
            bool isFullCircle = false;
            // A sweep of at least 2π, or within 0.001 of it, counts as a full circle and is
            // clamped to 2π−0.001; e.g. 6.2834 becomes about 6.28218. A sweep near −2π does not
            // match either test, so it stays unclamped and is not closed.
            if (sweepAngle >= _Utility._PI2 || GrapeCity.DataVisualization.TypeScript.Math.abs(sweepAngle - _Utility._PI2) <= 0.001) {
                isFullCircle = true;
                sweepAngle = _Utility._PI2 - 0.001;
            }
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            System.Collections.Generic.List<IPathCommand> commands = new System.Collections.Generic.List<IPathCommand>();
            // Start point on the circle; e.g. cx=10, cy=10, radius=5, startAngle=0 gives (15, 10).
            double startX = cx + radius * GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle);
            double startY = cy + radius * GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildMoveToPathCommand(startX, startY, false, 0, 0) });
            double arcRadius = radius;
            // With a zero radius only the move is emitted, so the path is a single point.
            if (arcRadius != 0) {
                int counterClockwise = sweepAngle < 0 ? 1 : 0;
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildCanvasArcToPathCommand(arcRadius, arcRadius, 0, cx, cy, startAngle, sweepAngle, counterClockwise) });
            }
            // Only a full circle gets a close command, which bridges the 0.001 gap left by the
            // clamp.
            if (isFullCircle) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildClosePathCommand() });
            }
            return _defaultPathBuilder._buildPath(commands);
        }
        /// <summary>
        /// Outlines an outer arc from startAngle, then an inner arc running back from the end
        /// angle. For example, centre (0,0), radius 10, inner 5, start 0 and sweep π/2 go (10,0),
        /// arc to (0,10), line to (0,5), arc back to (5,0), then close.
        /// </summary>
        public IPath _buildDonutSegment(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle) {
            bool isFullCircle = false;
            if (sweepAngle >= _Utility._PI2 || GrapeCity.DataVisualization.TypeScript.Math.abs(sweepAngle - _Utility._PI2) <= 0.001) {
                isFullCircle = true;
                sweepAngle = _Utility._PI2 - 0.001;
            }
            // Uses the clamped sweep, so a full ring ends 0.001 short of the start angle.
            double endAngle = startAngle + sweepAngle;
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            System.Collections.Generic.List<IPathCommand> commands = new System.Collections.Generic.List<IPathCommand>();
            GrapeCity.DataVisualization.Chart.Point outerStart = new GrapeCity.DataVisualization.Chart.Point(cx, cy);
            outerStart.x += radius * GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle);
            outerStart.y += radius * GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildMoveToPathCommand(outerStart.x, outerStart.y, false, 0, 0) });
            double outerRadius = radius;
            if (outerRadius != 0) {
                int outerCounterClockwise = sweepAngle < 0 ? 1 : 0;
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildCanvasArcToPathCommand(outerRadius, outerRadius, 0, cx, cy, startAngle, sweepAngle, outerCounterClockwise) });
            }
            // Equal radii give only the outer arc, so the result matches _buildArc for the same
            // arguments.
            if (radius == innerRadius) {
                if (isFullCircle) {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildClosePathCommand() });
                }
                return _defaultPathBuilder._buildPath(commands);
            }
            GrapeCity.DataVisualization.Chart.Point innerEnd = new GrapeCity.DataVisualization.Chart.Point(cx, cy);
            innerEnd.x += innerRadius * GrapeCity.DataVisualization.TypeScript.Math.cos(endAngle);
            innerEnd.y += innerRadius * GrapeCity.DataVisualization.TypeScript.Math.sin(endAngle);
            // A full ring moves to the inner circle instead of drawing a line, which leaves no
            // radial edge between the two circles, and it emits no close command.
            if (isFullCircle) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildMoveToPathCommand(innerEnd.x, innerEnd.y, false, 0, 0) });
            } else {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildLineToPathCommand(innerEnd.x, innerEnd.y, false, 0, 0) });
            }
            double innerArcRadius = innerRadius;
            if (innerArcRadius != 0) {
                // The inner arc sweeps −sweepAngle, so its direction flag is always the opposite
                // of the outer one.
                int innerCounterClockwise = -sweepAngle < 0 ? 1 : 0;
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildCanvasArcToPathCommand(innerArcRadius, innerArcRadius, 0, cx, cy, endAngle, -sweepAngle, innerCounterClockwise) });
            }
            if (!isFullCircle) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, new IPathCommand[] { builder._buildClosePathCommand() });
            }
            return _defaultPathBuilder._buildPath(commands);
        }
        /// <summary>
        /// An expression is valid only when the parser returns a non-null list with at least one
        /// command.
        /// </summary>
        private bool IsValidExpression(string expression) {
            if (expression == null) {
                return false;
            }
            System.Collections.Generic.List<IPathCommand> commands = _PathCommandBuilder._defaultPathCommandBuilder._buildPathCommands(expression);
            if (commands == null) {
                return false;
            }
            return commands.Count != 0;
        }
        static _PathBuilder() {
            _defaultPathBuilder = new _PathBuilder();
        }
    }
}
