/*
 * Turns an SVG-style path string into a list of path command objects with absolute coordinates,
 * and offers numeric builders that create the same objects directly. _buildPathCommands splits the
 * text into segments that each start with a command letter, then splits each segment into letter
 * and number tokens. Each group of numbers goes to a private string overload that parses the
 * numbers and rejects NaN, then to a public numeric overload that adds the current point for
 * lowercase (relative) letters. The current point comes from the commands built so far, via
 * _PathCommandUtility, so each command must be pushed onto the list before the next one is built.
 * Smooth curves take their first control point from the command just before them.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Holds no instance state, so one instance can serve any number of callers. Results depend
	/// only on the arguments and on the commands list passed in.
	/// </summary>
	public class _PathCommandBuilder : IPathCommandBuilder
	{
		/// <summary>
		/// Shared instance for callers that need an IPathCommandBuilder. It is safe to share
		/// because the class has no fields.
		/// </summary>
		public static readonly IPathCommandBuilder _defaultPathCommandBuilder = new _PathCommandBuilder();

		/// <summary>
		/// Parses both coordinates and throws RuntimeError(InvalidArgument) if either is NaN. The
		/// relative check is case-sensitive: only "m" reads the current point. Any other letter
		/// keeps currentX and currentY at 0, so the numeric overload returns the values unchanged.
		/// </summary>
		private IMoveToPathCommand _buildMoveToPathCommand(string command, string xText, string yText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double x = Functions.parseFloat(xText);
			double y = Functions.parseFloat(yText);
			if (Functions.isNaN(x))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(y))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}

			// Example: if the commands so far leave the current point at (10,20), "m" with 5,-3
			// yields a move to (15,17), and "M" with the same numbers yields (5,-3).
			if (command == "m")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}
			return _buildMoveToPathCommand(x, y, isRelative, currentX, currentY);
		}

		/// <summary>
		/// Same parse, NaN check and relative rule as the move-to overload above, but builds a
		/// line-to. Only "l" is treated as relative.
		/// </summary>
		private ILineToPathCommand _buildLineToPathCommand(string command, string xText, string yText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double x = Functions.parseFloat(xText);
			double y = Functions.parseFloat(yText);
			if (Functions.isNaN(x))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(y))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}

			if (command == "l")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}
			return _buildLineToPathCommand(x, y, isRelative, currentX, currentY);
		}

		/// <summary>
		/// currentY is read for both letter cases because a horizontal line keeps the current y.
		/// Only x becomes relative, and only for "h". Example: from (4,7), "h" 3 gives a line to
		/// (7,7) and "H" 3 gives (3,7). Unlike most overloads here, the error carries the bad text.
		/// </summary>
		private ILineToPathCommand _buildHorizontalLineToPathCommand(string command, string xText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double x = Functions.parseFloat(xText);
			if (Functions.isNaN(x))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument, xText);
			}

			currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			if (command == "h")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
			}
			return _buildHorizontalLineToPathCommand(x, currentY, isRelative, currentX);
		}

		/// <summary>
		/// Mirror of the horizontal case. x always comes from the current point, and y is offset
		/// only for "v". Example: from (4,7), "v" -2 gives a line to (4,5).
		/// </summary>
		private ILineToPathCommand _buildVerticalLineToPathCommand(string command, string yText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double y = Functions.parseFloat(yText);
			if (Functions.isNaN(y))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument, yText);
			}

			currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
			if (command == "v")
			{
				isRelative = true;
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}
			return _buildVerticalLineToPathCommand(y, currentX, isRelative, currentY);
		}

		/// <summary>
		/// All six values must parse. For "c", both control points and the end point are shifted by
		/// the same current point, so the whole curve moves as one unit.
		/// </summary>
		private ICurveToPathCommand _buildCurveToPathCommand(string command, string cx1Text, string cy1Text, string cx2Text, string cy2Text, string exText, string eyText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double cx1 = Functions.parseFloat(cx1Text);
			double cy1 = Functions.parseFloat(cy1Text);
			double cx2 = Functions.parseFloat(cx2Text);
			double cy2 = Functions.parseFloat(cy2Text);
			double ex = Functions.parseFloat(exText);
			double ey = Functions.parseFloat(eyText);
			if (Functions.isNaN(cx1))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(cy1))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(cx2))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(cy2))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ex))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ey))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (command == "c")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}
			return _buildCurveToPathCommand(cx1, cy1, cx2, cy2, ex, ey, isRelative, currentX, currentY);
		}

		/// <summary>
		/// Needs only the second control point and the end point. The first control point is
		/// derived in the numeric overload from the previous command.
		/// </summary>
		private ICurveToPathCommand _buildSmoothCurveToPathCommand(string command, string cx2Text, string cy2Text, string exText, string eyText, List<IPathCommand> commands)
		{
			double cx2 = Functions.parseFloat(cx2Text);
			double cy2 = Functions.parseFloat(cy2Text);
			double ex = Functions.parseFloat(exText);
			double ey = Functions.parseFloat(eyText);
			if (Functions.isNaN(cx2))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(cy2))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ex))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ey))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}

			// The previous command decides where the first control point goes. Both current
			// coordinates are read whatever the letter's case, because they are the fallback
			// control point when the previous command is not a cubic curve.
			IPathCommand lastCommand = commands.@get(commands.Count - 1);
			double currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
			double currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			bool isRelative = command == "s" ? true: false;

			return _buildSmoothCurveToPathCommand(cx2, cy2, ex, ey, lastCommand, currentX, currentY, isRelative);
		}

		private IQuadraticCurveToPathCommand _buildQuadraticCurveToPathCommand(string command, string cxText, string cyText, string exText, string eyText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double cx = Functions.parseFloat(cxText);
			double cy = Functions.parseFloat(cyText);
			double ex = Functions.parseFloat(exText);
			double ey = Functions.parseFloat(eyText);
			if (Functions.isNaN(cx))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(cy))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ex))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ey))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (command == "q")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}

			return _buildQuadraticCurveToPathCommand(cx, cy, ex, ey, isRelative, currentX, currentY);
		}

		/// <summary>
		/// Takes only an end point. The control point is derived from the previous command, as with
		/// "s".
		/// </summary>
		private IQuadraticCurveToPathCommand _buildSmoothQuadraticCurveToPathCommand(string command, string exText, string eyText, List<IPathCommand> commands)
		{
			double ex = Functions.parseFloat(exText);
			double ey = Functions.parseFloat(eyText);
			if (Functions.isNaN(ex))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ey))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}

			IPathCommand lastCommand = commands.@get(commands.Count - 1);
			double currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
			double currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			bool isRelative = command == "t";
			return _buildSmoothQuadraticCurveToPathCommand(ex, ey, lastCommand, currentX, currentY, isRelative);
		}

		/// <summary>
		/// Parses seven values: radii, rotation, the two flags and the end point. Any NaN throws.
		/// </summary>
		private ISvgArcPathCommand _buildSvgArcToPathCommand(string command, string rxText, string ryText, string rotationText, string largeArcText, string sweepText, string exText, string eyText, List<IPathCommand> commands)
		{
			bool isRelative = false;
			double currentX = 0, currentY = 0;
			double rx = Functions.parseFloat(rxText);
			double ry = Functions.parseFloat(ryText);
			double rotation = Functions.parseFloat(rotationText);
			double largeArc = Functions.parseFloat(largeArcText);
			double sweep = Functions.parseFloat(sweepText);
			double ex = Functions.parseFloat(exText);
			double ey = Functions.parseFloat(eyText);
			if (Functions.isNaN(rx))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ry))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(rotation))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(largeArc))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(sweep))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ex))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}
			if (Functions.isNaN(ey))
			{
				throw new RuntimeError(ErrorCode.InvalidArgument);
			}

			if (command == "a")
			{
				isRelative = true;
				currentX = _PathCommandUtility._getPathCommandsCurrentX(commands);
				currentY = _PathCommandUtility._getPathCommandsCurrentY(commands);
			}
			// The flags are parsed as floats and truncated by the cast, so "1.9" becomes 1.
			return _buildSvgArcToPathCommand(rx, ry, rotation, (int)largeArc, (int)sweep, ex, ey, isRelative, currentX, currentY);
		}

		/// <summary>
		/// Returns null for null or empty input, for text with no command letter, for a segment
		/// with no tokens, and for a "z" segment that has anything after it. Numbers left over that
		/// do not fill a whole argument group are dropped without error.
		/// </summary>
		public List<IPathCommand> _buildPathCommands(string expression)
		{
			if (expression == null)
			{
				return null;
			}
			if (expression == "")
			{
				return null;
			}

			// Case-insensitive global match. Each segment runs from one command letter up to the
			// next one. Example: "M0 0L10 0z" becomes ["M0 0", "L10 0", "z"].
			RegExpArray segments = expression.match(new RegExp(@"([mlhvcsqtaz][^mlhvcsqtaz]*)", "ig"));
			if (segments == null)
			{
				return null;
			}

			List<IPathCommand> commands = new List<IPathCommand>();
			foreach (string segment in segments)
			{
				// Matches either a command letter or a number with an optional leading minus,
				// optional fraction and optional exponent. Commas and spaces are never matched, so
				// they act only as separators. Example: "L10,-5.5e1" becomes ["L", "10",
				// "-5.5e1"].
				RegExpArray tokens = segment.trim().match(new RegExp(@"([mlhvcsqtaz])|([\-]?(?:(\.\d*)|(0|[1-9]\d*)(\.\d*)?)([eE][+\-]?\d+)?)", "ig"));
				if (tokens == null || tokens.Count <= 0)
				{
					return null;
				}

				// A close segment must hold the letter alone; "z 5" makes the whole parse return
				// null.
				if (tokens.@get(0).toLowerCase() == "z")
				{
					tokens.shift();
					if (tokens.Count > 0)
					{
						return null;
					}
					IClosePathCommand closePath = _buildClosePathCommand();
					commands.push(closePath);
					continue;
				}

				// After the first coordinate pair, any further pairs are treated as implicit
				// line-tos. A line letter of the same case is pushed back to the front of the
				// tokens so the switch below handles them. Example: "m1 2 3 4" yields a relative
				// move, then a relative line.
				if (tokens.@get(0).toLowerCase() == "m")
				{
					string moveCommand = tokens.@get(0);
					tokens.shift();
					if (tokens.Count >= 2)
					{
						IMoveToPathCommand moveTo = _buildMoveToPathCommand(moveCommand, tokens.@get(0), tokens.@get(1), commands);
						commands.push(moveTo);
						// Removes the pair just used, so the next pair or the line letter moves to
						// index 0.
						tokens.splice(0, 2);
						if (tokens.Count <= 0)
						{
							continue;
						}
						tokens.unshift(moveCommand == "m" ? "l" : "L");
					}
				}

				// tokens[0] is the letter with its case kept, because the builders test the exact
				// letter to decide whether it is relative. Each case consumes argument groups of
				// its size in a loop, so one letter can carry many groups.
				switch (tokens.@get(0).toLowerCase())
				{
					case "l":
					{
						string lineCommand = tokens.@get(0);
						tokens.shift();
						// Example: "L1 2 3 4 5" yields lines to (1,2) and (3,4), and the trailing
						// 5 is dropped.
						while (tokens.Count >= 2)
						{
							ILineToPathCommand lineTo = _buildLineToPathCommand(lineCommand, tokens.@get(0), tokens.@get(1), commands);
							commands.push(lineTo);
							tokens.splice(0, 2);
						}
					}
						break;
					case "h":
					{
						string horizontalCommand = tokens.@get(0);
						tokens.shift();
						while (tokens.Count >= 1)
						{
							ILineToPathCommand horizontalLineTo = _buildHorizontalLineToPathCommand(horizontalCommand, tokens.@get(0), commands);
							commands.push(horizontalLineTo);
							tokens.splice(0, 1);
						}
					}
						break;
					case "v":
					{
						string verticalCommand = tokens.@get(0);
						tokens.shift();
						while (tokens.Count >= 1)
						{
							ILineToPathCommand verticalLineTo = _buildVerticalLineToPathCommand(verticalCommand, tokens.@get(0), commands);
							commands.push(verticalLineTo);
							tokens.splice(0, 1);
						}
					}
						break;
					case "c":
					{
						string curveCommand = tokens.@get(0);
						tokens.shift();
						// Six numbers make one cubic group. A partial group, such as five numbers,
						// produces nothing.
						while (tokens.Count >= 6)
						{
							ICurveToPathCommand curveTo = _buildCurveToPathCommand(curveCommand, tokens.@get(0), tokens.@get(1), tokens.@get(2), tokens.@get(3), tokens.@get(4), tokens.@get(5), commands);
							commands.push(curveTo);
							tokens.splice(0, 6);
						}
					}
						break;
					case "s":
					{
						string smoothCurveCommand = tokens.@get(0);
						tokens.shift();
						// Each smooth curve reads the command just pushed, so repeated groups
						// chain their reflected control points.
						while (tokens.Count >= 4)
						{
							ICurveToPathCommand smoothCurveTo = _buildSmoothCurveToPathCommand(smoothCurveCommand, tokens.@get(0), tokens.@get(1), tokens.@get(2), tokens.@get(3), commands);
							commands.push(smoothCurveTo);
							tokens.splice(0, 4);
						}
					}
						break;
					case "q":
					{
						string quadraticCommand = tokens.@get(0);
						tokens.shift();
						while (tokens.Count >= 4)
						{
							IQuadraticCurveToPathCommand quadraticCurveTo = _buildQuadraticCurveToPathCommand(quadraticCommand, tokens.@get(0), tokens.@get(1), tokens.@get(2), tokens.@get(3), commands);
							commands.push(quadraticCurveTo);
							tokens.splice(0, 4);
						}
					}
						break;
					case "t":
					{
						string smoothQuadraticCommand = tokens.@get(0);
						tokens.shift();
						while (tokens.Count >= 2)
						{
							IQuadraticCurveToPathCommand smoothQuadraticCurveTo = _buildSmoothQuadraticCurveToPathCommand(smoothQuadraticCommand, tokens.@get(0), tokens.@get(1), commands);
							commands.push(smoothQuadraticCurveTo);
							tokens.splice(0, 2);
						}
					}
						break;
					case "a":
					{
						string arcCommand = tokens.@get(0);
						tokens.shift();
						// Seven numbers per arc: rx, ry, rotation, large-arc flag, sweep flag, end
						// x, end y.
						while (tokens.Count >= 7)
						{
							ISvgArcPathCommand arcTo = _buildSvgArcToPathCommand(arcCommand, tokens.@get(0), tokens.@get(1), tokens.@get(2), tokens.@get(3), tokens.@get(4), tokens.@get(5), tokens.@get(6), commands);
							commands.push(arcTo);
							tokens.splice(0, 7);
						}
					}
						break;
					// Reached, for example, by "M5": the lone number left after the move letter is
					// not a command, so the segment adds nothing.
					default:
						break;
				}
			}

			return commands;
		}

		/// <summary>
		/// Public numeric form. With the default arguments the point is absolute; when relative,
		/// the current point is added to both coordinates.
		/// </summary>
		public IMoveToPathCommand _buildMoveToPathCommand(double x, double y, bool isRelative = false, double currentX = 0, double currentY = 0)
		{
			switch (isRelative)
			{
				case true:
					x += currentX;
					y += currentY;
					break;
				default:
					break;
			}
			return new _MoveToPathCommand(x, y);
		}

		public ILineToPathCommand _buildLineToPathCommand(double x, double y, bool isRelative = false, double currentX = 0, double currentY = 0)
		{
			switch (isRelative)
			{
				case true:
					x += currentX;
					y += currentY;
					break;
				default:
					break;
			}
			return new _LineToPathCommand(x, y);
		}

		/// <summary>
		/// Produces an ordinary line-to whose y is fixed at currentY. No separate horizontal
		/// command type exists.
		/// </summary>
		public ILineToPathCommand _buildHorizontalLineToPathCommand(double x, double currentY, bool isRelative = false, double currentX = 0)
		{
			double y = currentY;
			switch (isRelative)
			{

				case true:
					x += currentX;
					break;
				default:
					break;
			}
			return new _LineToPathCommand(x, y);
		}

		/// <summary>
		/// Produces an ordinary line-to whose x is fixed at currentX.
		/// </summary>
		public ILineToPathCommand _buildVerticalLineToPathCommand(double y, double currentX, bool isRelative = false, double currentY = 0)
		{
			double x = currentX;
			switch (isRelative)
			{
				case true:
					y += currentY;
					break;
				default:
					break;
			}
			return new _LineToPathCommand(x, y);
		}

		/// <summary>
		/// When relative, the current point is added to every control point and to the end point.
		/// </summary>
		public ICurveToPathCommand _buildCurveToPathCommand(double cx1, double cy1, double cx2, double cy2, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0)
		{
			switch (isRelative)
			{
				case true:
					cx1 += currentX;
					cy1 += currentY;
					cx2 += currentX;
					cy2 += currentY;
					ex += currentX;
					ey += currentY;
					break;
				default:
					break;
			}
			return new _CurveToPathCommand(cx1, cy1, cx2, cy2, ex, ey);
		}

		/// <summary>
		/// If the previous command is a cubic curve, its second control point is reflected through
		/// its end point. Example: end (10,10) with cp2 (8,6) gives (12,14). Otherwise the current
		/// point is used. The reflected point is already absolute, so only cx2, cy2 and the end
		/// point are offset when relative.
		/// </summary>
		public ICurveToPathCommand _buildSmoothCurveToPathCommand(double cx2, double cy2, double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false)
		{

			double tx, ty;
			switch (lastCommand is ICurveToPathCommand)
			{
				case true:
					ICurveToPathCommand cs = lastCommand as ICurveToPathCommand;
					tx = 2 * cs.x - cs.cpx2;
					ty = 2 * cs.y - cs.cpy2;
					break;
				default:
					tx = currentX;
					ty = currentY;
					break;
			}
			switch (isRelative)
			{
				case true:
					cx2 += currentX;
					cy2 += currentY;
					ex += currentX;
					ey += currentY;
					break;
			}
			return new _CurveToPathCommand(tx, ty, cx2, cy2, ex, ey);
		}

		public IQuadraticCurveToPathCommand _buildQuadraticCurveToPathCommand(double cx, double cy, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0)
		{
			switch (isRelative)
			{
				case true:
					cx += currentX;
					cy += currentY;
					ex += currentX;
					ey += currentY;
					break;
				default:
					break;
			}
			return new _QuadraticCurveToPathCommand(cx, cy, ex, ey);
		}

		/// <summary>
		/// Same reflection for quadratic curves, using the previous quadratic control point.
		/// Example: end (4,4) with control (2,0) gives (6,8). Any other previous command gives the
		/// current point.
		/// </summary>
		public IQuadraticCurveToPathCommand _buildSmoothQuadraticCurveToPathCommand(double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false)
		{
			double tx, ty;
			switch (lastCommand is IQuadraticCurveToPathCommand)
			{
				case true:
					IQuadraticCurveToPathCommand qs = lastCommand as IQuadraticCurveToPathCommand;
					tx = 2 * qs.x - qs.cpx;
					ty = 2 * qs.y - qs.cpy;
					break;
				default:
					tx = currentX;
					ty = currentY;
					break;
			}
			switch (isRelative)
			{
				case true:
					ex += currentX;
					ey += currentY;
					break;
			}

			return new _QuadraticCurveToPathCommand(tx, ty, ex, ey);
		}

		/// <summary>
		/// When relative, only the end point moves. Radii, rotation and flags are not positions, so
		/// they are kept as given.
		/// </summary>
		public ISvgArcPathCommand _buildSvgArcToPathCommand(double rx, double ry, double rotation, int largeArc, int sweep, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0)
		{
			switch (isRelative)
			{
				case true:
					ex += currentX;
					ey += currentY;
					break;
				default:
					break;
			}
			return new _SvgArcPathCommand(rx, ry, rotation, largeArc, sweep, ex, ey);
		}

		/// <summary>
		/// Describes an arc by its center, start angle and sweep angle. It has no relative mode and
		/// is never produced by _buildPathCommands.
		/// </summary>
		public ICanvasArcPathCommand _buildCanvasArcToPathCommand(double rx, double ry, double rotation, double cx, double cy, double startAngle, double sweepAngle, int counterclockwise)
		{
			return new _CanvasArcPathCommand(rx, ry, rotation, cx, cy, startAngle, sweepAngle, counterclockwise);
		}

		/// <summary>
		/// A close command carries no coordinates.
		/// </summary>
		public IClosePathCommand _buildClosePathCommand()
		{
			return new _ClosePathCommand();
		}
	}
}
