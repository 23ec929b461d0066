/*
 * Turns an SVG-style path string into a list of path command objects, and also exposes builders
 * that create each command kind directly. _buildPathCommands splits the string into segments that
 * each begin with a command letter. It tokenizes each segment into the letter and its numbers,
 * then hands fixed-size groups of numbers to a private mapping helper for that command kind. Each
 * helper parses and checks the numbers, reads relative versus absolute from the letter's case,
 * reads the current point from the commands built so far where it needs it, and calls the matching
 * public _build method, which turns relative values into absolute ones. Because the helpers read
 * the growing list, each command must be pushed before the next group is mapped.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    #region _PathCommandBuilder
    /// <summary>
    /// It has no instance fields, so every method's result depends only on its arguments.
    /// </summary>
    public class _PathCommandBuilder : IPathCommandBuilder
    {
        /// <summary>
        /// Shared instance that callers can reuse, since the class keeps no per-instance state.
        /// </summary>
        public static readonly IPathCommandBuilder _defaultPathCommandBuilder = new _PathCommandBuilder();
        
        /// <summary>
        /// Maps the first coordinate pair of an m or M segment to a move-to. Lowercase m is
        /// relative, so the current point is read from the commands already in pathCommands and
        /// added by _buildMoveToPathCommand. Uppercase passes zero offsets, which the builder
        /// ignores when isRelative is false. A coordinate that parses to NaN throws
        /// InvalidArgument, which abandons the whole parse.
        /// </summary>
        private IMoveToPathCommand __mapExpressionToPathCommandInMoveToSection(string command,
            string px, string py, List<IPathCommand> pathCommands)
        {
            double x, y;
            bool isRelative;
            double currentX, currentY;
            // Only the exact lowercase letter selects relative mode. The caller keeps the original
            // case in command, so M, or any other value, takes the absolute branch.
            if (command == "m")
            {
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = false;
                currentX = 0;
                currentY = 0;
            }
            return this._buildMoveToPathCommand(x, y, isRelative, currentX, currentY);
        }

        /// <summary>
        /// Same pattern as the move-to helper but produces a line-to. It is called both for
        /// explicit l/L segments and for the extra pairs after a move-to, which the caller relabels
        /// as l or L.
        /// </summary>
        private ILineToPathCommand __mapExpressionToPathCommandInLineToSection(string command, string px, string py, List<IPathCommand> pathCommands)
        {
            double x, y;
            bool isRelative;
            double currentX, currentY;
            if (command == "l")
            {
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = false;
                currentX = 0;
                currentY = 0;
            }
            return this._buildLineToPathCommand(x, y, isRelative, currentX, currentY);
        }

        /// <summary>
        /// Horizontal line helper: only x comes from the text. Both branches need the current y
        /// because the line keeps it. For example, with the current point at (5, 7), h3 yields a
        /// line to (8, 7), while H3 yields (3, 7). Unlike most helpers, the NaN error carries the
        /// offending text.
        /// </summary>
        private ILineToPathCommand __mapExpressionToPathCommandInHorizontalLineToSection(string command, string px, List<IPathCommand> pathCommands)
        {
            double x, currentY;
            bool isRelative;
            double currentX;
            if (command == "h")
            {
                x = Functions.parseFloat(px);
                if (Functions.isNaN(x))
                    throw new RuntimeError(ErrorCode.InvalidArgument, px);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                x = Functions.parseFloat(px);
                if (Functions.isNaN(x))
                    throw new RuntimeError(ErrorCode.InvalidArgument, px);
                isRelative = false;
                currentX = 0;
                // Absolute H still reads the current y, because the resulting line must stay at
                // that height; only currentX is zeroed.
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            return this._buildHorizontalLineToPathCommand(x, currentY, isRelative, currentX);
        }

        /// <summary>
        /// Vertical line helper, the mirror of the horizontal one. Only y comes from the text, and
        /// the current x is kept in both branches, so from (5, 7) v3 gives (5, 10) and V3 gives (5,
        /// 3).
        /// </summary>
        private ILineToPathCommand __mapExpressionToPathCommandInVerticalLineToSection(string command, string py, List<IPathCommand> pathCommands)
        {
            double y, currentX;
            bool isRelative;
            double currentY;
            if (command == "v")
            {
                y = Functions.parseFloat(py);
                if (Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument, py);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                y = Functions.parseFloat(py);
                if (Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument, py);
                isRelative = false;
                // Absolute V still needs the current x, for the same reason H needs the current y.
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = 0;
            }
            return this._buildVerticalLineToPathCommand(y, currentX, isRelative, currentY);
        }

        /// <summary>
        /// Cubic curve helper for c/C. All six numbers (two control points and the end point) must
        /// parse. In relative mode every one of them is offset by the same current point, not by
        /// the previous control point.
        /// </summary>
        private ICurveToPathCommand __mapExpressionToPathCommandInCurveToSection(string command,
            string pcx1, string pcy1, string pcx2, string pcy2, string px, string py,
            List<IPathCommand> pathCommands)
        {
            double cx1, cy1, cx2, cy2, x, y;
            bool isRelative;
            double currentX;
            double currentY;
            if (command == "c")
            {
                cx1 = Functions.parseFloat(pcx1);
                cy1 = Functions.parseFloat(pcy1);
                cx2 = Functions.parseFloat(pcx2);
                cy2 = Functions.parseFloat(pcy2);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(cx1) || Functions.isNaN(cy1) || Functions.isNaN(cx2) || Functions.isNaN(cy2) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                cx1 = Functions.parseFloat(pcx1);
                cy1 = Functions.parseFloat(pcy1);
                cx2 = Functions.parseFloat(pcx2);
                cy2 = Functions.parseFloat(pcy2);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(cx1) || Functions.isNaN(cy1) || Functions.isNaN(cx2) || Functions.isNaN(cy2) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = false;
                currentX = 0;
                currentY = 0;
            }
            return this._buildCurveToPathCommand(cx1, cy1, cx2, cy2, x, y, isRelative, currentX, currentY);
        }

        /// <summary>
        /// Smooth cubic helper for s/S. Unlike most helpers it reads the current point and the last
        /// command in both modes, because the first control point is implied by the previous
        /// segment even when the given coordinates are absolute.
        /// </summary>
        private ICurveToPathCommand __mapExpressionToPathCommandInSmoothCurveToSection(string command,
            string pcx2, string pcy2, string px, string py, List<IPathCommand> pathCommands)
        {
            double cx2, cy2, x, y;
            IPathCommand lastCommand;
            double currentX;
            double currentY;
            bool isRelative;
            cx2 = Functions.parseFloat(pcx2);
            cy2 = Functions.parseFloat(pcy2);
            x = Functions.parseFloat(px);
            y = Functions.parseFloat(py);
            if (Functions.isNaN(cx2) || Functions.isNaN(cy2) || Functions.isNaN(x) || Functions.isNaN(y))
                throw new RuntimeError(ErrorCode.InvalidArgument);
            // The last command built so far decides whether the implied first control point is a
            // reflection or the current point. This runs before the new command is pushed, so
            // within one s chain each curve reflects the one before it.
            lastCommand = ArrayExtension.get(pathCommands, pathCommands.Count - 1);
            currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
            currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            // Lowercase s is relative; any other letter passed here, including S, is absolute.
            isRelative = (command == "s") ? true : false;
            return this._buildSmoothCurveToPathCommand(cx2, cy2, x, y, lastCommand, currentX, currentY, isRelative);
        }

        /// <summary>
        /// Quadratic curve helper for q/Q. In relative mode both the control point and the end
        /// point are offset from the current point.
        /// </summary>
        private IQuadraticCurveToPathCommand __mapExpressionToPathCommandInQuadraticCurveToSection(string command, string pcx, string pcy, string px, string py, List<IPathCommand> pathCommands)
        {
            double cx, cy, x, y;
            bool isRelative;
            double currentX;
            double currentY;
            if (command == "q")
            {
                cx = Functions.parseFloat(pcx);
                cy = Functions.parseFloat(pcy);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(cx) || Functions.isNaN(cy) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                cx = Functions.parseFloat(pcx);
                cy = Functions.parseFloat(pcy);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(cx) || Functions.isNaN(cy) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = false;
                currentX = 0;
                currentY = 0;
            }
            return this._buildQuadraticCurveToPathCommand(cx, cy, x, y, isRelative, currentX, currentY);
        }

        /// <summary>
        /// Smooth quadratic helper for t/T. Only the end point comes from the text, and the builder
        /// derives the control point from the last command, so the current point and last command
        /// are read in both modes.
        /// </summary>
        private IQuadraticCurveToPathCommand __mapExpressionToPathCommandInSmoothQuadraticCurveToSection(string command,
            string px, string py, List<IPathCommand> pathCommands)
        {
            double x, y;
            IPathCommand lastCommand;
            double currentX;
            double currentY;
            bool isRelative;
            x = Functions.parseFloat(px);
            y = Functions.parseFloat(py);
            if (Functions.isNaN(x) || Functions.isNaN(y))
                throw new RuntimeError(ErrorCode.InvalidArgument);
            lastCommand = ArrayExtension.get(pathCommands, pathCommands.Count - 1);
            currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
            currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            isRelative = (command == "t") ? true : false;
            return this._buildSmoothQuadraticCurveToPathCommand(x, y, lastCommand, currentX, currentY, isRelative);
        }

        /// <summary>
        /// Arc helper for a/A. All seven numbers must parse. The two flags are parsed as floats and
        /// then truncated to int, so "1" gives 1 and "0.9" gives 0. Only the end point is made
        /// relative; radii and rotation pass through unchanged.
        /// </summary>
        private ISvgArcPathCommand __mapExpressionToPathCommandInArcSection(string command, string prx,
            string pry, string protation, string plargeArc, string psweep, string px, string py, List<IPathCommand> pathCommands)
        {
            double rx, ry, rotation, x, y;
            double largeArc, sweep;
            bool isRelative;
            double currentX;
            double currentY;
            if (command == "a")
            {
                rx = Functions.parseFloat(prx);
                ry = Functions.parseFloat(pry);
                rotation = Functions.parseFloat(protation);
                largeArc = Functions.parseFloat(plargeArc);
                sweep = Functions.parseFloat(psweep);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(rx) || Functions.isNaN(ry) || Functions.isNaN(rotation) || Functions.isNaN(largeArc) || Functions.isNaN(sweep) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = true;
                currentX = _PathCommandUtility._getPathCommandsCurrentX(pathCommands);
                currentY = _PathCommandUtility._getPathCommandsCurrentY(pathCommands);
            }
            else
            {
                rx = Functions.parseFloat(prx);
                ry = Functions.parseFloat(pry);
                rotation = Functions.parseFloat(protation);
                largeArc = Functions.parseFloat(plargeArc);
                sweep = Functions.parseFloat(psweep);
                x = Functions.parseFloat(px);
                y = Functions.parseFloat(py);
                if (Functions.isNaN(rx) || Functions.isNaN(ry) || Functions.isNaN(rotation) || Functions.isNaN(largeArc) || Functions.isNaN(sweep) || Functions.isNaN(x) || Functions.isNaN(y))
                    throw new RuntimeError(ErrorCode.InvalidArgument);
                isRelative = false;
                currentX = 0;
                currentY = 0;
            }
            return this._buildSvgArcToPathCommand(rx, ry, rotation, (int)largeArc, (int)sweep, x, y, isRelative, currentX, currentY);
        }
        
        
        
        /// <summary>
        /// Parses a path string into commands. It returns null for a null or empty string, when no
        /// command letter is found, or when a z segment carries numbers; a number that fails to
        /// parse throws instead. Letters are matched case-insensitively. Numbers left over after
        /// the last full group of a segment are dropped, so L10 20 30 yields one line to (10, 20).
        /// An l, h, v, c, s, q, t or a with too few numbers produces nothing.
        /// </summary>
        public List<IPathCommand> _buildPathCommands(string expression)
        {
            RegExpArray pathCommandExpressions;
            List<IPathCommand> pathCommands;
            List<string>.Enumerator pathCommandExpressionEnumerator;
            List<string> pathCommandExpression;
            string command;
            IClosePathCommand _pathCommand;
            IMoveToPathCommand pathCommand_MMLZCHVS;
            ILineToPathCommand pathCommandValue_LHV;
            ICurveToPathCommand pathCommand_CS;
            IQuadraticCurveToPathCommand pathCommandValue_QT;
            ISvgArcPathCommand pathCommandValue_A;
            if (expression == null)
            {
                return null;
            }
            if (expression == "")
            {
                return null;
            }
            // Splits the string into segments that each start at a command letter and run up to
            // the next one. Anything before the first letter belongs to no segment, so for "M0
            // 0L10 5" the segments are "M0 0" and "L10 5".
            pathCommandExpressions = StringExtension.match(expression, new RegExp("([mlhvcsqtaz][^mlhvcsqtaz]*)", "ig"));
            if (pathCommandExpressions == null)
            {
                return null;
            }
            pathCommands = new List<IPathCommand>();
            // The enumerator is disposed in the finally block, which also runs on the early null
            // returns and when a helper throws.
            pathCommandExpressionEnumerator = pathCommandExpressions.GetEnumerator();
            try
            {
                while (pathCommandExpressionEnumerator.MoveNext())
                {
                    // Tokenizes one segment into its letter and numbers. A number is an optional
                    // minus sign, then either a leading-dot fraction or an integer without leading
                    // zeros with an optional fraction, then an optional exponent; a leading plus
                    // sign is not matched. Because 0 cannot start a longer integer, "00" splits
                    // into two zeros, so a5 5 0 00 10 10 still yields seven numbers. "1.5.5"
                    // becomes 1.5 and .5, and commas and spaces simply fall between tokens.
                    pathCommandExpression = StringExtension.match(StringExtension.trim(pathCommandExpressionEnumerator.Current), new RegExp("([mlhvcsqtaz])|([\\-]?(?:(\\.\\d*)|(0|[1-9]\\d*)(\\.\\d*)?)([eE][+\\-]?\\d+)?)", "ig"));
                    if (pathCommandExpression == null || pathCommandExpression.Count <= 0)
                    {
                        return null;
                    }
                    // Close path takes no numbers. A z or Z followed by any number makes the whole
                    // result null rather than just skipping the segment.
                    if (StringExtension.toLowerCase(ArrayExtension.get(pathCommandExpression, 0)) == "z")
                    {
                        ArrayExtension.shift(pathCommandExpression);
                        if (pathCommandExpression.Count > 0)
                        {
                            return null;
                        }
                        _pathCommand = this._buildClosePathCommand();
                        ArrayExtension.push(pathCommands, _pathCommand);
                        continue;
                    }
                    // Move-to is handled before the switch because any pairs after the first are
                    // line-tos. The first pair is consumed here and the segment is relabelled as l
                    // or L, so the switch's line-to case takes the rest. With fewer than two
                    // numbers, nothing is consumed and no move-to is built.
                    if (StringExtension.toLowerCase(ArrayExtension.get(pathCommandExpression, 0)) == "m")
                    {
                        command = ArrayExtension.get(pathCommandExpression, 0);
                        ArrayExtension.shift(pathCommandExpression);
                        if (pathCommandExpression.Count >= 2)
                        {
                            pathCommand_MMLZCHVS = this.__mapExpressionToPathCommandInMoveToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), pathCommands);
                            ArrayExtension.push(pathCommands, pathCommand_MMLZCHVS);
                            ArrayExtension.splice(pathCommandExpression, 0, 2);
                            // A move-to with exactly one pair finishes the segment here, because
                            // nothing is left for the line-to case.
                            if (pathCommandExpression.Count <= 0)
                            {
                                continue;
                            }
                            // The relabel keeps the move-to's case. So m10 10 20 0 gives a
                            // relative move and then a relative line by (20, 0), while M10 10 20 0
                            // gives a line to the absolute point (20, 0).
                            if (command == "m")
                            {
                                ArrayExtension.unshift(pathCommandExpression, "l");
                            }
                            else
                            {
                                ArrayExtension.unshift(pathCommandExpression, "L");
                            }
                        }
                    }
                    // Dispatches on the lowercased first token, while each case keeps the original
                    // letter in command because the helpers read relative versus absolute from its
                    // case. Each case consumes numbers in fixed-size groups and pushes each
                    // command before mapping the next group, so later groups see the earlier ones
                    // as prior commands.
                    switch (StringExtension.toLowerCase(ArrayExtension.get(pathCommandExpression, 0)))
                    {
                        case "l":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Two numbers per line, repeated while a full pair remains.
                            while (pathCommandExpression.Count >= 2)
                            {
                                pathCommandValue_LHV = this.__mapExpressionToPathCommandInLineToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_LHV);
                                ArrayExtension.splice(pathCommandExpression, 0, 2);
                            }
                            break;
                        case "h":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // One number per horizontal line, and likewise one per vertical line
                            // below.
                            while (pathCommandExpression.Count >= 1)
                            {
                                pathCommandValue_LHV = this.__mapExpressionToPathCommandInHorizontalLineToSection(command, ArrayExtension.get(pathCommandExpression, 0), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_LHV);
                                ArrayExtension.splice(pathCommandExpression, 0, 1);
                            }
                            break;
                        case "v":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            while (pathCommandExpression.Count >= 1)
                            {
                                pathCommandValue_LHV = this.__mapExpressionToPathCommandInVerticalLineToSection(command, ArrayExtension.get(pathCommandExpression, 0), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_LHV);
                                ArrayExtension.splice(pathCommandExpression, 0, 1);
                            }
                            break;
                        case "c":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Six numbers per cubic curve: first control point, second control
                            // point, then end point.
                            while (pathCommandExpression.Count >= 6)
                            {
                                pathCommand_CS = this.__mapExpressionToPathCommandInCurveToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), ArrayExtension.get(pathCommandExpression, 2), ArrayExtension.get(pathCommandExpression, 3), ArrayExtension.get(pathCommandExpression, 4), ArrayExtension.get(pathCommandExpression, 5), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommand_CS);
                                ArrayExtension.splice(pathCommandExpression, 0, 6);
                            }
                            break;
                        case "s":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Four numbers per smooth cubic, because its first control point is
                            // implied.
                            while (pathCommandExpression.Count >= 4)
                            {
                                pathCommand_CS = this.__mapExpressionToPathCommandInSmoothCurveToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), ArrayExtension.get(pathCommandExpression, 2), ArrayExtension.get(pathCommandExpression, 3), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommand_CS);
                                ArrayExtension.splice(pathCommandExpression, 0, 4);
                            }
                            break;
                        case "q":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Four numbers per quadratic: control point, then end point.
                            while (pathCommandExpression.Count >= 4)
                            {
                                pathCommandValue_QT = this.__mapExpressionToPathCommandInQuadraticCurveToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), ArrayExtension.get(pathCommandExpression, 2), ArrayExtension.get(pathCommandExpression, 3), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_QT);
                                ArrayExtension.splice(pathCommandExpression, 0, 4);
                            }
                            break;
                        case "t":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Two numbers per smooth quadratic: the end point only.
                            while (pathCommandExpression.Count >= 2)
                            {
                                pathCommandValue_QT = this.__mapExpressionToPathCommandInSmoothQuadraticCurveToSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_QT);
                                ArrayExtension.splice(pathCommandExpression, 0, 2);
                            }
                            break;
                        case "a":
                            command = ArrayExtension.get(pathCommandExpression, 0);
                            ArrayExtension.shift(pathCommandExpression);
                            // Seven numbers per arc: rx, ry, rotation, the large-arc and sweep
                            // flags, then the end point.
                            while (pathCommandExpression.Count >= 7)
                            {
                                pathCommandValue_A = this.__mapExpressionToPathCommandInArcSection(command, ArrayExtension.get(pathCommandExpression, 0), ArrayExtension.get(pathCommandExpression, 1), ArrayExtension.get(pathCommandExpression, 2), ArrayExtension.get(pathCommandExpression, 3), ArrayExtension.get(pathCommandExpression, 4), ArrayExtension.get(pathCommandExpression, 5), ArrayExtension.get(pathCommandExpression, 6), pathCommands);
                                ArrayExtension.push(pathCommands, pathCommandValue_A);
                                ArrayExtension.splice(pathCommandExpression, 0, 7);
                            }
                            break;
                        // Reached when the first token is not a known letter, for example a lone
                        // number left first after an m segment that had only one number. Such a
                        // segment adds nothing.
                        default:
                            break;
                    }
                }
            }
            finally
            {
                pathCommandExpressionEnumerator.Dispose();
            }
            // The commands are in the order their segments appeared, and an m segment contributes
            // a move-to followed by any implied line-tos.
            return pathCommands;
        }

        
        
        /**
         * 创建 IMoveToPathCommand 对象
         * 该方法用于创建 IMoveToPathCommand 对象。
         * 
         * @param x x 坐标。
         * @param y y 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         */
        public IMoveToPathCommand _buildMoveToPathCommand(double x , double y , bool isRelative = false , double currentX = 0.0 , double currentY = 0.0)
        {
            // Relative values become absolute here. For example, current point (3, 4) and relative
            // (1, -2) give a move to (4, 2), so the stored command never holds relative values.
            if(isRelative)
            {
                x += currentX;
                y += currentY;        
            }
            return new _MoveToPathCommand(x, y);
        }

        /**
         * 创建 ILineToPathCommand 对象
         * 该方法用于创建 ILineToPathCommand 对象。
         * 
         * @param x x 坐标。
         * @param y y 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         */
        public ILineToPathCommand _buildLineToPathCommand(double x , double y , bool isRelative = false, double currentX = 0.0 , double currentY = 0.0)
        {
            // Same offsetting as the move-to builder, so the resulting line holds only absolute
            // coordinates.
            if(isRelative)
            {
                x += currentX;
                y += currentY;
            }
            return new _LineToPathCommand(x, y);
            
        }

        /**
         * 创建 ILineToPathCommand 对象
         * 该方法用于创建 ILineToPathCommand 对象。
         * 
         * @param x x 坐标。
         * @param currentY 当前 y 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentX 当前 x 坐标。
         */
        public ILineToPathCommand _buildHorizontalLineToPathCommand(double x , double currentY , bool isRelative = false , double currentX = 0.0)
        {
            // The y of a horizontal line is the current y in either mode. The initial 0.0 is
            // overwritten in both branches.
            double y = 0.0;
            if(isRelative)
            {
                x += currentX;
                y = currentY;
            }
            else
            {
                y = currentY;
            }
            return new _LineToPathCommand(x, y);
        }

        /**
         * 创建 ILineToPathCommand 对象
         * 该方法用于创建 ILineToPathCommand 对象。
         * 
         * @param y y 坐标。
         * @param currentX 当前 x 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentY 当前 Y 坐标。
         */
        public ILineToPathCommand _buildVerticalLineToPathCommand(double y , double currentX , bool isRelative = false , double currentY = 0.0)
        {
            // The x of a vertical line is the current x in either mode; only y is offset in
            // relative mode.
            double x = currentX ;
            if (isRelative)
            {
                y += currentY;
            }
            return new _LineToPathCommand(x, y);
        }

        /**
         * 创建 ICurveToPathCommand 对象
         * 该方法用于创建 ICurveToPathCommand 对象。
         * 
         * @param cx1 第一个控制点 x 坐标。
         * @param cy1 第一个控制点 y 坐标。
         * @param cx2 第二个控制点 x 坐标。
         * @param cy2 第二个控制点 y 坐标。
         * @param ex ex 坐标。
         * @param ey ey 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         */
        public ICurveToPathCommand _buildCurveToPathCommand(double cx1, double cy1, double cx2, double cy2, double ex, double ey, bool isRelative = false, double currentX = 0.0, double currentY = 0.0)
        {
            // Relative mode offsets all three points by the same current point.
            if (isRelative)
            {
                cx1 += currentX;
                cy1 += currentY;
                cx2 += currentX;
                cy2 += currentY;
                ex += currentX;
                ey += currentY;
            }
            return new _CurveToPathCommand(cx1, cy1, cx2, cy2, ex, ey);
          
        }

        /**
         * 创建 ICurveToPathCommand 对象
         * 该方法用于创建 ICurveToPathCommand 对象。
         * 
         * @param cx2 第二个控制点 x 坐标。
         * @param cy2 第二个控制点 y 坐标。
         * @param ex ex 坐标。
         * @param ey ey 坐标。
         * @param lastCommand 前一个路径命令。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         * @param isRelative 是否是相对移动。
         */
        public ICurveToPathCommand _buildSmoothCurveToPathCommand(double cx2, double cy2, double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false)
        {
            double cx1 = 0.0;
            double cy1 = 0.0;
            // The first control point reflects the previous cubic's second control point across
            // that curve's end point. With end (10, 10) and second control point (8, 6) it becomes
            // (12, 14). After any other command, or when lastCommand is null, it falls back to the
            // current point.
            if (lastCommand is ICurveToPathCommand)
            {
                var lastCommandValue = lastCommand as ICurveToPathCommand;
                cx1 = 2.0 * lastCommandValue.x - lastCommandValue.cpx2;
                cy1 = 2.0 * lastCommandValue.y - lastCommandValue.cpy2;
            }
            else
            {
                cx1 = currentX;
                cy1 = currentY;
            }
            // The reflected point is already absolute, so only the given second control point and
            // end point are offset.
            if (isRelative)
            {
                cx2 += currentX;
                cy2 += currentY;
                ex += currentX;
                ey += currentY;
            }

            return new _CurveToPathCommand(cx1, cy1, cx2, cy2, ex, ey);
        }

        /**
         * 创建 IQuadraticCurveToPathCommand 对象
         * 该方法用于创建 IQuadraticCurveToPathCommand 对象。
         * 
         * @param cx cx 坐标。
         * @param cy cy 坐标。
         * @param ex ex 坐标。
         * @param ey ey 坐标。
         * @param isRelative 是否是相对移动。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         */
        public IQuadraticCurveToPathCommand _buildQuadraticCurveToPathCommand(double cx , double cy , double ex , double ey , bool isRelative = false , double currentX = 0.0 , double currentY = 0.0)
        {
            // Relative mode offsets both the control point and the end point.
            if (isRelative)
            {
                cx += currentX;
                cy += currentY;
                ex += currentX;
                ey += currentY;
            }
            return new _QuadraticCurveToPathCommand(cx, cy, ex, ey);
        }

        /**
         * 创建 IQuadraticCurveToPathCommand 对象
         * 该方法用于创建 IQuadraticCurveToPathCommand 对象。
         * 
         * @param ex ex 坐标。
         * @param ey ey 坐标。
         * @param lastCommand 前一个路径命令。
         * @param currentX 当前 x 坐标。
         * @param currentY 当前 y 坐标。
         * @param isRelative 是否是相对移动。
         */
        public IQuadraticCurveToPathCommand _buildSmoothQuadraticCurveToPathCommand(double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false)
        {
            double cx = 0.0;
            double cy = 0.0;
            // The control point mirrors the previous quadratic's control point across its end
            // point: end (4, 4) and control (2, 0) give (6, 8). A quadratic made here is itself a
            // quadratic command, so a run of t segments keeps reflecting. After any other command,
            // or null, the current point is used.
            if (lastCommand is IQuadraticCurveToPathCommand)
            {
                var lastCommandValue = lastCommand as IQuadraticCurveToPathCommand ;
                cx = 2.0 * lastCommandValue.EndPointX - lastCommandValue.ControlPointX;
                cy = 2.0 * lastCommandValue.EndPointY - lastCommandValue.ControlPointY;
            }
            else
            {
                cx = currentX;
                cy = currentY;
            }
            // As with the smooth cubic, the derived control point is already absolute, so only the
            // end point is offset.
            if (isRelative)
            {
                ex += currentX;
                ey += currentY;
            }
            
            return new _QuadraticCurveToPathCommand(cx, cy, ex, ey);
        }

        /**
         * 创建 ISvgArcPathCommand 对象
         * 该方法用于创建 ISvgArcPathCommand 对象。
         * 
         * @param rx x 方向半径。
         * @param ry y 方向半径。
         * @param rotation x 轴旋转角度。
         * @param largeArc 角度小于 180 度为 0，反之为 1。
         * @param sweep 顺时针为 1，反之为 0。
         * @param ex ex 坐标。
         * @param ey ey 坐标。
         * @param isRelative 是否是相对移动。
         */
        public ISvgArcPathCommand _buildSvgArcToPathCommand(double rx , double ry , double rotation , int largeArc, int sweep, double ex , double ey , bool isRelative = false , double currentX = 0.0, double currentY = 0.0)
        {
            // Only the end point depends on the mode; radii, rotation and both flags are passed on
            // as given.
            if (isRelative)
            {
                ex += currentX;
                ey += currentY;
            }
            return new _SvgArcPathCommand(rx, ry, rotation, largeArc, sweep, ex, ey);
        }

        
        
        /// <summary>
        /// Passes every argument straight to the command without conversion, and unlike the other
        /// builders has no relative mode.
        /// </summary>
        public ICanvasArcPathCommand _buildCanvasArcToPathCommand(double rx , double ry , double rotation , double cx , double cy , double startAngle , double sweepAngle , int counterclockwise)
        {
            return new _CanvasArcPathCommand(rx, ry, rotation, cx, cy, startAngle, sweepAngle, counterclockwise);
        }

        /**
         * 创建 IClosePathCommand 对象
         * 该方法用于创建 IClosePathCommand 对象。
         */
        public IClosePathCommand _buildClosePathCommand()
        {            
            // Close path carries no coordinates, so each call simply creates a new, empty command.
            return new _ClosePathCommand();
        }
    }
    #endregion
}
