/*
 * Defines immutable path commands for straight lines, moves and quadratic curves, and each one
 * fixes its command type and coordinates in the constructor. Each class offers clone, which builds
 * a new object of the same class from the current coordinates. Each also offers equalsWith, which
 * compares by value rather than by reference. Shared comparer instances for single commands and
 * for command arrays sit at the end, and the array comparer is built on the single-command one.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineToPathCommand : ILineToPathCommand
    {
        /// <summary>
        /// Set to LineTo by the constructor, so no constructor argument can change it.
        /// </summary>
        private readonly PathCommandType _type;
        private readonly double _x;
        private readonly double _y;

        public _LineToPathCommand(double x, double y)
        { 
            this._type = PathCommandType.LineTo;
            this._x = x;
            this._y = y;
        }

        public PathCommandType Type
        {
            get
            {
                return _type;
            }
        }

        public double TargetX
        {
            get
            {
                return _x;
            }
        }

        public double TargetY
        {
            get
            {
                return _y;
            }
        }

        /// <summary>
        /// Returns a separate object with equal coordinates. equalsWith between the copy and its
        /// source is therefore true, unless a coordinate is NaN.
        /// </summary>
        public IPathCommand clone()
        {
            return new _LineToPathCommand(this.TargetX, this.TargetY);
        }

        /// <summary>
        /// Null gives false and the same reference gives true. Anything that is not a
        /// _LineToPathCommand gives false, though a subclass passes the is test. Otherwise X and
        /// then Y are compared with plain double operators, so 0.0 equals -0.0, and a NaN
        /// coordinate makes two distinct objects unequal.
        /// </summary>
        public bool equalsWith(IPathCommand other)
        {
            if( other == null)
            {
                return false;
            }
            else if( this as object == other)
            {
                return true;
            }
            else if( !( other is _LineToPathCommand) )
            {
                return false;
            }
            else
            {
                if( this.TargetX != (other as _LineToPathCommand).TargetX)
                {
                    return false;
                }
                else
                {
                    return this.TargetY == (other as _LineToPathCommand).TargetY;
                }
            }
        }
    }

    public class _MoveToPathCommand : IMoveToPathCommand
    {
        /// <summary>
        /// Set to MoveTo by the constructor, so no constructor argument can change it.
        /// </summary>
        private readonly PathCommandType _type;
        private readonly double _x;
        private readonly double _y;

        public _MoveToPathCommand(double x, double y)
        {
            this._type = PathCommandType.MoveTo;
            this._x = x;
            this._y = y;
        }

        public PathCommandType Type
        {
            get
            {
                return _type;
            }
        }

        public double TargetX
        {
            get
            {
                return _x;
            }
        }

        public double TargetY
        {
            get
            {
                return _y;
            }
        }

        public IPathCommand clone()
        {
            return new _MoveToPathCommand(this.TargetX, this.TargetY);
        }

        /// <summary>
        /// Follows the same rules as the line-to version, but only a _MoveToPathCommand qualifies,
        /// so a move and a line to the same point are never equal.
        /// </summary>
        public bool equalsWith(IPathCommand other)
        {
            if (other == null)
            {
                return false;
            }
            else if (this as object == other)
            {
                return true;
            }
            else if (!(other is _MoveToPathCommand))
            {
                return false;
            }
            else
            {
                if (this.TargetX != (other as _MoveToPathCommand).TargetX)
                {
                    return false;
                }
                else
                {
                    return this.TargetY == (other as _MoveToPathCommand).TargetY;
                }
            }
        }
    }

    public class _QuadraticCurveToPathCommand : IQuadraticCurveToPathCommand
    {
        private readonly PathCommandType _type;
        private readonly double _cpx;
        private readonly double _cpy;
        private readonly double _x;
        private readonly double _y;
     
        /// <summary>
        /// cpx and cpy give the control point, and x and y give the end point. All four are
        /// doubles, so swapped arguments compile without error.
        /// </summary>
        public _QuadraticCurveToPathCommand(double cpx, double cpy, double x, double y)
        {
            this._type = PathCommandType.QuadraticCurveTo;
            this._cpx = cpx;
            this._cpy = cpy;
            this._x = x;
            this._y = y;
        }

        public PathCommandType Type
        {
            get
            {
                return _type;
            }
        }

        public double ControlPointX
        {
            get
            {
                return _cpx;
            }
        }

        public double ControlPointY
        {
            get
            {
                return _cpy;
            }
        }

        public double EndPointX
        {
            get
            {
                return _x;
            }
        }

        public double  EndPointY
        {
            get
            {
                return _y;
            }
        }

        public IPathCommand clone()
        {
            // Passes the control point first and the end point second, which matches the
            // constructor's parameter order.
            return new _QuadraticCurveToPathCommand(ControlPointX, ControlPointY, this.EndPointX, this.EndPointY);
        }

        /// <summary>
        /// All four coordinates must match exactly. The checks run end X, control X, control Y,
        /// then end Y, and stop at the first difference; this order does not change the result.
        /// </summary>
        public bool equalsWith(IPathCommand other)
        {
            if (other == null)
            {
                return false;
            }
            else if (this as object == other)
            {
                return true;
            }
            else if (!(other is _QuadraticCurveToPathCommand))
            {
                return false;
            }
            else
            {
                if (this.EndPointX != (other as _QuadraticCurveToPathCommand).EndPointX)
                {
                    return false;
                }
                else if (ControlPointX != (other as _QuadraticCurveToPathCommand).ControlPointX)
                {
                    return false;
                }
                else 
                {
                    if( ControlPointY != (other as _QuadraticCurveToPathCommand).ControlPointY)
                        return false;
                    else
                    return this.EndPointY == (other as _QuadraticCurveToPathCommand).EndPointY;
                }
            }
        }
    }

    public class _PathCommandEqualityComparer : _ObjectEqualityComparer<IPathCommand>
    {
        /// <summary>
        /// One static instance that callers can share, created when the class is first initialized.
        /// </summary>
        public static readonly _PathCommandEqualityComparer _pathCommandEqualityComparer = new _PathCommandEqualityComparer();
        /// <summary>
        /// Built on the single-command instance above. Static field initializers run in textual
        /// order, so this field must stay below the field it uses, or it would be given null.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IPathCommand> _pathCommandArrayEqualityComparer = new _ArrayEqualityComparer<IPathCommand>(_pathCommandEqualityComparer);
    }
}
