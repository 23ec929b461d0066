/*
 * Defines the chart's path and point value types. _Path wraps a list of path commands and compares
 * paths by handing both command lists to a shared array comparer. _SvgPath keeps an expression
 * string and parses it into commands only when commands is first read, but it compares paths by
 * expression text alone. Point holds two doubles behind validating setters. _PointEqualityComparer
 * exposes static comparer instances for single points and point arrays.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _Path : IPath
    {
        protected List<IPathCommand> _pathCommands;

        public _Path(List<IPathCommand> commands=null)// `commands` is the optional parameter.
        {
            // A null argument is replaced by a fresh empty list, so commands never returns null
            // and subclasses can use Count == 0 to mean nothing has been built yet.
            this._pathCommands = commands ?? new List<IPathCommand>();
        }

        [Obsolete("The \"expression\" has been deprecated.")]
        public string expression
        {
            get
            {
                return _PathCommandUtility._getPathExpression(this, false);
            }

        }

        public virtual List<IPathCommand> commands
        {
            get
            {
                return this._pathCommands;
            }
            
        }

        public virtual bool equalsWith(IPath other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            // Only another _Path or a subclass of it can be equal; any other IPath implementation
            // returns false even if its commands match.
            if (other as _Path == null)
            {
                return false;
            }

            // The argument's commands is read through the virtual property, so an _SvgPath
            // argument gets its expression parsed before the lists are compared.
            return _PathCommandEqualityComparer._pathCommandArrayEqualityComparer._equalsWith(this.commands, ((_Path)other).commands);
        }
    }

    public class _SvgPath : _Path, ISvgPath
    {
        /// <summary>
        /// Passing null gives an empty command list, which the commands getter reads as not yet
        /// parsed.
        /// </summary>
        public _SvgPath(string expression=null) : base(null)
        {
            if (expression == null)
            {
                this._expression = "";
            }
            else
            {
                this._expression = expression;
            }
        }

        public override List<IPathCommand> commands
        {
            get
            {
                // Parsing runs only for a non-empty expression with no commands yet. If the
                // builder yields null or an empty list, Count stays 0 and the expression is parsed
                // again on every read.
                if (this._expression != "" && this._pathCommands.Count == 0)
                {
                    List<IPathCommand> commands = _PathCommandBuilder._defaultPathCommandBuilder._buildPathCommands(this._expression);
                    this._pathCommands = commands ?? (new List<IPathCommand>());
                }

                return this._pathCommands;
            }
        }

        public string _expression { get; }

        public override bool equalsWith(IPath other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            if (other as _SvgPath == null)
            {
                return false;
            }

            // Plain string comparison, so expressions that differ in any character are unequal
            // even if they would parse to the same commands.
            return this._expression == ((_SvgPath)other)._expression;
        }

    }

    public class Point : IPoint
    {
        private double _x;
        private double _y;

        public Point(double x, double y)
        {
            this._x = x;
            this._y = y;
            
        }

        public double x 
        {
            get 
            {
                return this._x;
            }

            set 
            {
                if (TypeScript.Functions.TypeOf(value) != "number")
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                // NaN has the type name number, so it passes the first check and is rejected here
                // with the same error code.
                if (Functions.isNaN(value))
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                // Setting an equal value returns early and leaves the field untouched.
                if (this._x == value)
                {
                    return;
                }

                this._x = value;
            }

        }

        public double y 
        {
            get
            {
                return this._y;
            }
            set
            {
                if (TypeScript.Functions.TypeOf(value) != "number")
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                if (this._y == value)
                {
                    return;
                }

                this._y = value;
            }

        }

        public IPoint clone()
        {
            // Copies the current coordinates into a new, independent Point.
            return new Point(this.x, this.y);
        }

        public bool equalsWith(IPoint other)
        {
            // Coordinates are compared by exact double equality, x first and then y.
            if (this.x != other.x)
            {
                return false;
            }

            return this.y == other.y;
        }

    }

    public class _PointEqualityComparer : _ObjectEqualityComparer<IPoint>
    {
        public _PointEqualityComparer()
        {
        }

        public static readonly _PointEqualityComparer _pointEqualityComparer = new _PointEqualityComparer();

        /// <summary>
        /// Built on the single point comparer instance declared above.
        /// </summary>
        public static readonly _ArrayEqualityComparer<IPoint> _pointArrayEqualityComparer = new _ArrayEqualityComparer<IPoint>(_pointEqualityComparer);
    }
    
}
