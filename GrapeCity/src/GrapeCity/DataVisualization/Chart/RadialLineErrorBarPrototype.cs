/*
 * Builds and draws one radial error bar in local coordinates: a line from the origin to a point
 * Length away along angle, pointing the opposite way for the minus side, plus a short crossing cap
 * at that far end. _renderRefresh must run before Draw, since it rebuilds both paths from the
 * current angle and length and copies the render's stroke width. Box and _junction use the same
 * origin-based geometry.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class RadialLineErrorBarPrototype : _PathPrototype
    {
        /// <summary>
        /// True points the bar along angle; false points it the opposite way, by negating the
        /// cosine and sine terms.
        /// </summary>
        private readonly bool _isPlus;
        /// <summary>
        /// When false the cap path is still built and returned by _paths, but Draw does not draw
        /// it.
        /// </summary>
        private readonly bool _hasCap;
        private double _angle;
        private double _length;
        /// <summary>
        /// Both paths stay null until _renderRefresh first runs, and _paths leaves out a null path.
        /// </summary>
        private IPath _linePath;
        private IPath _capPath;
        /// <summary>
        /// Full cap width; the cap reaches half of it, 3 units, to each side of the line end.
        /// </summary>
        private double _capWidth()
        {
            return 6;
        }
        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                // Negative or NaN input is ignored and the previous length is kept.
                if (value >= 0 && !Functions.isNaN(value))
                {
                    _length = value;
                }
            }
        }
        public double angle
        {
            get
            {
                return _angle;
            }
            set
            {
                // NaN is dropped and the previous angle kept, so the cosine and sine in _endPoint
                // and _createCapPath get a number.
                if (!Functions.isNaN(value))
                {
                    _angle = value;
                }
            }
        }
        public override IRectangle Box()
        {
            // Bounds only the line from the origin to its end, not the cap; e.g. angle 0, Length
            // 10, minus side gives end (-10, 0) and a rect at left -10, top 0, width 10, height 0.
            IPoint junction = _endPoint();
            double left = Math.Min(junction.x, 0);
            double top = Math.Min(junction.y, 0);
            return new Rect(left, top, Math.Max(junction.x, 0) - left, Math.Max(junction.y, 0) - top);
        }
        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            // The bar is anchored at its local origin, so the attach point is (0,0) mapped through
            // the matrix.
            return _MatrixUtility._transformPoint(matrix, new Point(0, 0));
        }

        public RadialLineErrorBarPrototype(bool isPlus, bool hasCap)
        {
            _isPlus = isPlus;
            _hasCap = hasCap;
        }

        protected override List<IPath> _paths()
        {
            List<IPath> paths = new List<IPath>();
            if (this._linePath != null)
            {
                ArrayExtension.push<IPath>(paths, this._linePath);
            }

            if (this._capPath != null)
            {
                ArrayExtension.push<IPath>(paths, this._capPath);
            }

            return paths;
        }

        public override void _refresh(IRender render)
        {
        }

        public override void _renderRefresh(IRender render)
        {
            // Rebuilding here picks up angle and Length changes made since the last render.
            this._linePath = this._createLinePath();
            this._capPath = this._createCapPath();
            var strokeWidth = render.strokeWidth;
            this.strokeWidth = (double)strokeWidth;
        }
        private IPath _createLinePath()
        {
            IPoint junction = _endPoint();
            return _buildLine(new Point(0, 0), junction);
        }

        private IPath _createCapPath()
        {
            double length = this.Length;
            Vector vector = new Vector(Math.cos(this.angle), Math.sin(this.angle));
            // Reversing the unit vector matches the negated end point in _endPoint, so the cap
            // sits at the same end as the line.
            if (!this._isPlus)
            {
                vector = vector.reverse();
            }
            Point startPoint = new Point(vector.X * length, vector.Y * length);
            Vector perpVector = Vector.getPerp(vector);
            // The two cap ends lie half the cap width from the line end, one along the vector from
            // Vector.getPerp and one along its reverse.
            IPoint endStart = Vector.endPoint(startPoint, perpVector, this._capWidth() / 2);
            IPoint endEnd = Vector.endPoint(startPoint, perpVector.reverse(), this._capWidth() / 2);
            return _buildLine(endStart, endEnd);
        }

        private IPath _buildLine(IPoint start, IPoint end)
        {
            List<IPathCommand> commands = new List<IPathCommand>();
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            // Each path is one move-to followed by one line-to, an open two-point segment.
            ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(start.x, start.y, false, 0, 0));
            ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(end.x, end.y, false, 0, 0));
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }
        private IPoint _endPoint()
        {
            if (this._isPlus)
            {
                return new Point(Math.cos(this.angle) * this.Length, Math.sin(this.angle) * this.Length);
            }
            return new Point(-Math.cos(this.angle) * this.Length, -Math.sin(this.angle) * this.Length);
        }
        public override void Draw(IRender render)
        {
            if (this._linePath != null)
            {
                render.drawPath(this._linePath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
            if (this._hasCap)
            {
                render.drawPath(this._capPath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
        }
        public override bool _contain(IPoint p)
        {
            // Hit testing goes through the stroke, which suits a shape made only of open segments.
            return _containStroke(p);
        }
    }
}
