/*
 * Draws a line annotation as a filled needle shape, with a tip near the line's end and a rounded
 * base of adjustable width around its start. _renderAnnotation reads the start and end points from
 * the line transform info. _createPath turns them into a closed path of move, line and quadratic
 * curve commands, and the renderer fills that path. box recomputes the same outline points to
 * report a bounding rectangle, so it must keep the same endOffset default and geometry as
 * _createPath.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineGaugeAnnotation : _LineAnnotation
    {
        /// <summary>
        /// Null until a valid positive width is set, and the getter then returns 10.
        /// </summary>
        private double? _width;
        /// <summary>
        /// Null means the tip offset falls back to 10 in both _createPath and box, and zero is
        /// treated the same way.
        /// </summary>
        private double? _endOffset;
        public double width
        {
            get
            {
                if (!this._width.HasValue)
                {
                    return (10.0);
                }
                return this._width.Value;
            }

            set
            {
                // Only number values above zero are stored. NaN, zero and negative values are
                // ignored, so the previous width, or the default 10, stays in effect.
                switch (Functions.typeof_(value))
                {
                    case "number":

                        if (Functions.isNaN(value))
                        {
                            break;
                        }

                        if (!(value > 0))
                        {
                            break;
                        }

                        this._width = (value);
                        break;

                    case "undefined":
                        break;
                }
            }
        }

        public double? endOffset
        {
            get
            {
                return this._endOffset;
            }

            set
            {
                this._endOffset = (value);
            }
        }

        /// <summary>
        /// Width and endOffset are taken from the constructor when given.
        /// </summary>
        public _LineGaugeAnnotation(double? width = null, double? endOffset = null) : base()
        {
            // Assigns through the width property, so the setter drops an invalid width instead of
            // storing it.
            if (Functions.isDefined(width))
            {
                this.width = (width.Value);
            }

            if (Functions.isDefined(endOffset))
            {
                this.endOffset = (endOffset.Value);
            }

        }

        /// <summary>
        /// Returns null when the two points coincide, since the direction vector would then be
        /// zero.
        /// </summary>
        private IPath _createPath(IPoint startPoint, IPoint endPoint, double? endOffset)
        {
            // Null and zero offsets both become 10, so endOffset 0 places the tip 10 back from
            // endPoint along the reversed direction. Negative values pass through unchanged.
            switch (Functions.typeof_(endOffset))
            {
                case "undefined":
                    endOffset = (10.0);
                    break;

                case "number":
                    if (endOffset.GetValueOrDefault() == 0.0 & endOffset.HasValue)
                    {
                        endOffset = (10.0);
                    }
                    break;
            }
            var parallelVec = new Vector(endPoint.x - startPoint.x, endPoint.y - startPoint.y);
            if (startPoint.equalsWith(endPoint))
            {
                return null;
            }
            // Perpendicular to the line direction, formed by turning (x, y) into (y, -x). Its
            // reverse points to the other side of the line.
            var orthonormalVec = new Vector(parallelVec.y, -(parallelVec.x));
            // The width property is used as the distance on each side of startPoint, so the base
            // spans twice the width.
            var halfWidth = this.width;
            // A is the tip, B and D are the base corners beside startPoint, A1 is the point behind
            // startPoint, and C is the curve control point set back from B.
            var A = Vector.endPoint(endPoint, parallelVec.reverse(), endOffset.Value);
            var B = Vector.endPoint(startPoint, orthonormalVec, halfWidth);
            var C = Vector.endPoint(B, parallelVec.reverse(), halfWidth);
            var A1 = Vector.endPoint(startPoint, parallelVec.reverse(), halfWidth);
            var D = Vector.endPoint(startPoint, orthonormalVec.reverse(), halfWidth);
            List<IPathCommand> cmds = new List<IPathCommand>();
            IPathCommandBuilder cmdBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            cmds.push(cmdBuilder._buildMoveToPathCommand(A.x, A.y, false, 0, 0));
            cmds.push(cmdBuilder._buildLineToPathCommand(B.x, B.y, false, 0, 0));
            // The first curve rounds from B to A1 with control point C. The smooth curve then runs
            // on to D, built from cmd1 and the current position read from cmds, so cmd1 must
            // already be in the list when that position is taken.
            var cmd1 = cmdBuilder._buildQuadraticCurveToPathCommand(C.x, C.y, A1.x, A1.y, false, 0, 0);
            cmds.push(cmd1);
            cmds.push(cmdBuilder._buildSmoothQuadraticCurveToPathCommand(D.x, D.y, cmd1, _PathCommandUtility._getPathCommandsCurrentX(cmds), _PathCommandUtility._getPathCommandsCurrentY(cmds), false));
            // Closing the path joins D back to the tip A.
            cmds.push(cmdBuilder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(cmds);
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            // If the transform info, start or end is missing, rendering returns without drawing.
            var transformInfo = (ILineTransformInfo)(this._getLineTransformInfo());
            IPoint startPoint = null;
            if (transformInfo != null)
            {
                startPoint = transformInfo._getStart();
            }

            IPoint endPoint = null;
            if (transformInfo != null)
            {
                endPoint = transformInfo._getEnd();
            }

            if (startPoint == null || endPoint == null)
            {
                return;
            }

            var path = this._createPath(startPoint, endPoint, endOffset);
            if (path == null)
            {
                return;
            }

            // The shape is filled with the nonzero rule and drawn with butt caps and miter joins.
            render.drawPath(path, Options.PathFillType.Nonzero, Options.LineCap.Butt, Options.LineJoin.Miter, null, null);
        }

        public override IRectangle box()
        {
            // Returns null in the same cases where _createPath gives no shape: no transform info,
            // no start or end, or coincident points.
            var transformInfo = this._getLineTransformInfo();
            if (transformInfo == null)
            {
                return null;
            }

            if (transformInfo._getStart() == null)
            {
                return null;
            }

            if (transformInfo._getEnd() == null)
            {
                return null;
            }

            IPoint startPoint;
            IPoint endPoint;
            Vector parallelVec;
            double pointsStartPadding;
            Vector orthonormalVec;
            double halfWidth;
            {
                startPoint = transformInfo._getStart()!;
                endPoint = transformInfo._getEnd()!;
                parallelVec = new Vector(endPoint.x - startPoint.x, endPoint.y - startPoint.y);
                // Uses the same fallback as _createPath, where a null or zero endOffset becomes
                // 10, so the box matches the drawn tip.
                pointsStartPadding = (bool)(this.endOffset is not null ? this.endOffset!.Value != 0 : false) ? this.endOffset!.Value : 10;
                orthonormalVec = new Vector(parallelVec.y, -(parallelVec.x));
                halfWidth = this.width;
            }

            if (startPoint.equalsWith(endPoint))
            {
                return null;
            }

            // Uses the tip, both base corners and A1, but not the curve control point C.
            List<IPoint> points1 = new List<IPoint>()
            {
                Vector.endPoint(endPoint, parallelVec.reverse(), pointsStartPadding),
                Vector.endPoint(startPoint, orthonormalVec, halfWidth),
                Vector.endPoint(startPoint, parallelVec.reverse(), halfWidth),
                Vector.endPoint(startPoint, orthonormalVec.reverse(), halfWidth),
            };
            var points = points1;
            var ws = points.map(a => a.x);
            var hs = points.map(a => a.y);
            // Gives min x and min y, then width and height as max minus min. For x values 0, 10,
            // -5 and 0 this yields x -5 and width 15.
            List<double> vals1 = new List<double>()
            {
                TypeScript.Math.min(ws.toArray()),
                TypeScript.Math.min(hs.toArray()),
                TypeScript.Math.max(ws.toArray()) - TypeScript.Math.min(ws.toArray()),
                TypeScript.Math.max(hs.toArray()) - TypeScript.Math.min(hs.toArray()),
            };
            var vals = vals1;
            return new Rect(vals[0], vals[1], vals[2], vals[3]);
        }
    }

}
