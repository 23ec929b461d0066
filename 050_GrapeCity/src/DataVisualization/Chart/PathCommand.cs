using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Interface for draw path related command, used in Path APIs of _IDrawContextEX3
	/// This command has no other meanings, just follow the same idea of html canvas API.
    /// </summary>
    public interface IPathCommand
    {
        /// <summary>
        /// Returns the type of the command.
        /// </summary>
        PathCommandType type { get; }
    }

    /// <summary>
    /// Interface for "move to" type of command.
    /// </summary>
    public interface IMoveToPathCommand : IPathCommand
    {
        /// <summary>
        /// Returns the x coordinate
        /// </summary>
        double x { get; }
        /// <summary>
        /// Returns the y coordinate
        /// </summary>
        double y { get; }
    }

    /// <summary>
    /// Interface for "line to" type of command.
    /// </summary>
    public interface ILineToPathCommand : IPathCommand
    {
        /// <summary>
        /// Returns the x coordinate
        /// </summary>
        double x { get; }
        /// <summary>
        /// Returns the y coordinate
        /// </summary>
        double y { get; }
    }

    /// <summary>
    /// Interface for QuadraticCurveTo type of command.
    /// </summary>
    public interface IQuadraticCurveToPathCommand : IPathCommand
    {
        /// <summary>
        /// Returns the x coordinate of the control point
        /// </summary>
        double cpx { get; }
        /// <summary>
        /// Returns the y coordinate of the control point
        /// </summary>
        double cpy { get; }
        /// <summary>
        /// Returns the x coordinate of the end point
        /// </summary>
        double x { get; }
        /// <summary>
        /// Returns the y coordinate of the end point
        /// </summary>
        double y { get; }
    }

    /// <summary>
    /// Implementation of IMoveToPathCommand interface
    /// </summary>
    public class _MoveToPathCommand : IMoveToPathCommand, IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
    {
        private readonly PathCommandType _type;
        private readonly double _x;
        private readonly double _y;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public _MoveToPathCommand(double x, double y)
        {
            // The type is fixed here and never changes afterwards, so equalsWith can rely on it
            // matching the class.
            _type = PathCommandType.MoveTo;
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Implementation of interface IPathCommand.type
        /// </summary>
        public PathCommandType type { get => _type; }

        /// <summary>
        /// Implementation of interface IMoveToPathCommand.x
        /// </summary>
        public double x { get => _x; }
        /// <summary>
        /// Implementation of interface IMoveToPathCommand.y
        /// </summary>
        public double y { get => _y; }

        /// <summary>
        /// Implementation of interface ICloneable<IPathCommand>.clone
        /// </summary>
        public IPathCommand clone()
        {
            // Every field is readonly, so the clone is an independent instance with equal values
            // that is never the same reference as this one.
            return new _MoveToPathCommand(x, y);
        }

        /// <summary>
        /// Implementation of interface IEquatable<IPathCommand>.equalsWith
        /// </summary>
        /// <param name="other">the instance to be compared with</param>
        /// <returns>equals with other instance or not</returns>
        public bool equalsWith(IPathCommand other)
        {
            // The interfaces declare no operator overloads, so this is a reference check; it also
            // makes a command equal to itself even when a coordinate is NaN and the value
            // comparison below would fail.
            if (this == other)
            {
                return true;
            }
            // A null argument always gives false; this check must stay before the type test, which
            // would otherwise read other.type.
            if (other == null)
            {
                return false;
            }
            // Only another _MoveToPathCommand can be equal; a different class implementing
            // IMoveToPathCommand with the same type and coordinates is never equal to this one.
            if (!(other is _MoveToPathCommand) || type != other.type)
            {
                return false;
            }
            // Coordinates are compared with exact double equality, so two points that differ only
            // by rounding are not equal, and a NaN coordinate makes a command unequal even to an
            // equal-valued copy of itself.
            return _x == (other as _MoveToPathCommand).x && _y == (other as _MoveToPathCommand).y;
        }
    }
    /// <summary>
    /// Implementation of ILineToPathCommand interface
    /// </summary>
    public class _LineToPathCommand : ILineToPathCommand, IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
    {
        private readonly PathCommandType _type;
        private readonly double _x;
        private readonly double _y;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public _LineToPathCommand(double x, double y)
        {
            // Fixed to LineTo for the life of the instance.
            _type = PathCommandType.LineTo;
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Implementation of interface IPathCommand.type
        /// </summary>
        public PathCommandType type { get => _type; }

        /// <summary>
        /// Implementation of interface ILineToPathCommand.x
        /// </summary>
        public double x { get => _x; }
        /// <summary>
        /// Implementation of interface ILineToPathCommand.y
        /// </summary>
        public double y { get => _y; }

        /// <summary>
        /// Implementation of interface ICloneable<IPathCommand>.clone
        /// </summary>
        public IPathCommand clone()
        {
            // Returns a new instance with the same coordinates; immutability means sharing the
            // original would also be possible.
            return new _LineToPathCommand(x, y);
        }

        /// <summary>
        /// Implementation of interface IEquatable<IPathCommand>.equalsWith
        /// </summary>
        /// <param name="other">the instance to be compared with</param>
        /// <returns>equals with other instance or not</returns>
        public bool equalsWith(IPathCommand other)
        {
            // Reference check on interface values; any instance equals itself even when it holds
            // NaN.
            if (this == other)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // Requires the concrete _LineToPathCommand class, so a move-to step at the same point
            // never equals a line-to step, even though both have only x and y.
            if (!(other is _LineToPathCommand) || type != other.type)
            {
                return false;
            }
            // Same exact double comparison as the move-to step: values such as 0.1 + 0.2 and 0.3
            // differ here, and NaN never matches.
            return _x == (other as _LineToPathCommand).x && _y == (other as _LineToPathCommand).y;
        }
    }

    /// <summary>
    /// Implementation of IQuadraticCurveToPathCommand interface
    /// </summary>
	public class _QuadraticCurveToPathCommand : IQuadraticCurveToPathCommand, IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
    {
        /// <summary>
        /// Fields are set only in the constructor, so a command built once keeps its values and can
        /// be shared between paths.
        /// </summary>
        private readonly PathCommandType _type;
        private readonly double _cpx;
        private readonly double _cpy;
        private readonly double _x;
        private readonly double _y;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cpx">X coordinate of the control point</param>
        /// <param name="cpy">Y coordinate of the control point</param>
        /// <param name="x">X coordinate of the end point</param>
        /// <param name="y">Y coordinate of the end point</param>
        public _QuadraticCurveToPathCommand(double cpx, double cpy, double x, double y)
        {
            // Fixed to QuadraticCurveTo for the life of the instance.
            _type = PathCommandType.QuadraticCurveTo;
            _cpx = cpx;
            _cpy = cpy;
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Implementation of interface IPathCommand.type
        /// </summary>
        public PathCommandType type { get => _type; }

        /// <summary>
        /// Implementation of interface IQuadraticCurveToPathCommand.cpx
        /// </summary>
        public double cpx { get => _cpx; }
        /// <summary>
        /// Implementation of interface IQuadraticCurveToPathCommand.cpy
        /// </summary>
        public double cpy { get => _cpy; }
        /// <summary>
        /// Implementation of interface IQuadraticCurveToPathCommand.x
        /// </summary>
        public double x { get => _x; }
        /// <summary>
        /// Implementation of interface IQuadraticCurveToPathCommand.y
        /// </summary>
        public double y { get => _y; }

        /// <summary>
        /// Implementation of interface ICloneable<IPathCommand>.clone
        /// </summary>
        public IPathCommand clone()
        {
            // The control point is passed first, matching the constructor's argument order;
            // swapping these would move the curve's end point.
            return new _QuadraticCurveToPathCommand(cpx, cpy, x, y);
        }

        /// <summary>
        /// Implementation of interface IEquatable<IPathCommand>.equalsWith
        /// </summary>
        /// <param name="other">the instance to be compared with</param>
        /// <returns>equals with other instance or not</returns>
        public bool equalsWith(IPathCommand other)
        {
            // Reference check; a curve equals itself even when it holds NaN.
            if (this == other)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // Only the concrete curve class can match, so a line-to with the same end point is
            // never equal.
            if (!(other is _QuadraticCurveToPathCommand) || type != other.type)
            {
                return false;
            }
            // All four values must match exactly; a curve with the same end point but a different
            // control point is not equal.
            return cpx == (other as _QuadraticCurveToPathCommand).cpx &&
                cpy == (other as _QuadraticCurveToPathCommand).cpy &&
                x == (other as _QuadraticCurveToPathCommand).x &&
                y == (other as _QuadraticCurveToPathCommand).y;
        }
    }

	/// <summary>
	/// IPathCommand equality comparer. 
	/// </summary>
	public class _PathCommandEqualityComparer : _ObjectEqualityComparer<IPathCommand>
    {
        /// <summary>
        /// Singleton instance of _PathCommandEqualityComparer.
        /// </summary>
        public static readonly _PathCommandEqualityComparer _pathCommandEqualityComparer = new _PathCommandEqualityComparer();
        /// <summary>
        /// Singleton instance of _PathCommandArrayEqualityComparer.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IPathCommand> _pathCommandArrayEqualityComparer = new _ArrayEqualityComparer<IPathCommand>(_pathCommandEqualityComparer);
    }
}
