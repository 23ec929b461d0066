/*
 * Draws one half of a rectangular error bar: a line of length barLen leaving the data point along
 * one axis, with a cap segment 6 units wide across its far end. The constructor flags fix the axis
 * (isYRelated), the direction (isPlus) and whether the cap is drawn. _renderRefresh must run
 * before Draw, because it builds both stored paths from the current barLen and copies the render's
 * stroke width. _paths and Draw only read those stored paths, and _junction reports the line end
 * opposite the cap.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class RectangularErrorBarPrototype : _PathPrototype
    {
        private readonly bool _isYRelated;
        private readonly bool _isPlus;
        private readonly bool _hasCap;
        private double _barLen = 0;
        private IPath _path;
        private IPath _crossPath;

        public double barLen
        {
            get
            {
                return _barLen;
            }

            set
            {
                if (TypeScript.Functions.isNaN(value))
                {
                    return;
                }

                // The negated comparison also rejects NaN, and a rejected value leaves the
                // previous length in place, so setting -3 after 10 keeps 10.
                if (!(value >= 0))
                {
                    return;
                }

                _barLen = value;
            }
        }

        public RectangularErrorBarPrototype(bool isYRelated, bool isPlus, bool hasCap)
        {
            _isYRelated = isYRelated;
            _isPlus = isPlus;
            _hasCap = hasCap;
        }

        /// <summary>
        /// Constant cap width in local units, also used as the box size across the bar.
        /// </summary>
        private double __barCapWidth()
        {
            return 6;
        }

        /// <summary>
        /// The box spans barLen along the bar axis and the cap width across it: barLen 20 on the y
        /// axis gives a 6 by 20 rectangle.
        /// </summary>
        public override IRectangle Box()
        {
            if (!_isYRelated)
            {
                return new Rect(0, 0, barLen, this.__barCapWidth());
            }

            return new Rect(0, 0, this.__barCapWidth(), barLen);
        }

        /// <summary>
        /// Maps the line end that has no cap through matrix: (0, barLen) for plus-y, (barLen, 0)
        /// for minus-x and (0, 0) for the other two cases.
        /// </summary>
        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            if (this._isPlus)
            {
                if (_isYRelated)
                {
                    return _MatrixUtility._transformPoint(matrix, new Point(0, barLen), null);
                }

                return _MatrixUtility._transformPoint(matrix, new Point(0, 0), null);
            }

            if (_isYRelated)
            {
                return _MatrixUtility._transformPoint(matrix, new Point(0, 0), null);
            }

            return _MatrixUtility._transformPoint(matrix, new Point(barLen, 0), null);
        }

        /// <summary>
        /// Returns only paths that _renderRefresh has already built, so the list is empty before
        /// the first refresh.
        /// </summary>
        protected override List<IPath> _paths()
        {
            var result = new List<IPath>();

            if (this._path != null)
            {
                result.push(this._path);
            }

            if (this._crossPath != null)
            {
                result.push(this._crossPath);
            }

            return result;
        }

        public override void _renderRefresh(IRender render)
        {
            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

            var pathCommands = new List<IPathCommand>();
            var crossPathCommands = new List<IPathCommand>();

            var x = default(double);
            var y = default(double);

            // Each branch draws the line from the junction end to the cap end and leaves x and y
            // at the cap end, which the cap segment below is centred on.
            if (this._isPlus)
            {
                if (this._isYRelated)
                {
                    x = 0;
                    y = 0;

                    pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(0, barLen, false, 0, 0));
                    pathCommands.push(pathCommandBuilder._buildLineToPathCommand(0, 0, false, 0, 0));
                }
                else
                {
                    x = barLen;
                    y = 0;

                    pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(0, 0, false, 0, 0));
                    pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x, y, false, 0, 0));
                }
            }
            else
            {
                if (this._isYRelated)
                {
                    x = 0;
                    y = barLen;

                    pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(0, 0, false, 0, 0));
                    pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x, y, false, 0, 0));
                }
                else
                {
                    x = 0;
                    y = 0;

                    pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(barLen, 0, false, 0, 0));
                    pathCommands.push(pathCommandBuilder._buildLineToPathCommand(0, 0, false, 0, 0));
                }
            }

            this._path = _PathBuilder._defaultPathBuilder._buildPath(pathCommands);

            var edgeLength = this.__barCapWidth();

            // The cap runs across the bar and is centred on the end point, so a y bar ending at
            // (0, 0) gets a cap from x = -3 to x = 3.
            if (this._isYRelated)
            {
                x = x - (edgeLength / 2);

                crossPathCommands.push(pathCommandBuilder._buildMoveToPathCommand(x, y, false, 0, 0));
                crossPathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + edgeLength, y, false, 0, 0));
            }
            else
            {
                y = y - (edgeLength / 2);

                crossPathCommands.push(pathCommandBuilder._buildMoveToPathCommand(x, y, false, 0, 0));
                crossPathCommands.push(pathCommandBuilder._buildLineToPathCommand(x, y + edgeLength, false, 0, 0));
            }

            this._crossPath = _PathBuilder._defaultPathBuilder._buildPath(crossPathCommands);

            // render.strokeWidth must hold a value here, or reading .Value throws.
            strokeWidth = render.strokeWidth.Value;
        }

        /// <summary>
        /// Left empty because all path geometry is rebuilt in _renderRefresh.
        /// </summary>
        public override void _refresh(IRender render)
        {
        }

        public override void Draw(IRender render)
        {
            if (this._path != null)
            {
                render.drawPath(this._path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }

            // The cap path is always built but is drawn only when the cap flag is set.
            if (this._hasCap)
            {
                render.drawPath(this._crossPath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
        }

        /// <summary>
        /// Hit testing goes to the inherited stroke test.
        /// </summary>
        public override bool _contain(IPoint p)
        {
            return this._containStroke(p);
        }
    }
}
