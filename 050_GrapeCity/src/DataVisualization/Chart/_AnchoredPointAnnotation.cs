/*
 * Places a rectangle annotation beside an anchor point that a point attachment agent supplies, and
 * can draw a line from that anchor to the box outline. Binding asks the manager for a "point"
 * agent. Before layout, the box size is copied into the anchored transform info. Layout then sets
 * the connection point, the rotation and an optional mirror, and picks an edge midpoint (the
 * junction) that _matrix moves onto the connection point. Rendering, box() and _toShape() rebuild
 * _matrix from the stored transform info, so all three read the same shared state: the transform
 * info, _matrix, _start and _end.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using Math = GrapeCity.DataVisualization.TypeScript.Math;
    using ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;
    using GrapeCity.DataVisualization.TypeScript;

    public class _AnchoredPointAnnotation : _RectangleAnnotation, IBoxBounded, IQueryInterface
    {
        /// <summary>
        /// Backing field for showConnectingLine; the constructor sets it to false, so no line is
        /// drawn unless enabled.
        /// </summary>
        private bool srt;
        /// <summary>
        /// Anchor point from the last layout; the connecting line starts here, and _hasConntectLine
        /// compares it with the connection point.
        /// </summary>
        protected IPoint _start;
        /// <summary>
        /// Where the connecting line meets the box outline; only renderConnectLine sets it.
        /// </summary>
        protected IPoint _end;

        public bool showConnectingLine
        {
            get { return this.srt; }
            set { this.srt = value; }
        }

        public _AnchoredPointAnnotation(double? width = null, double? height = null, double? rotateAngle = null) : base(width, height, rotateAngle)
        {
            this.srt = false;
        }

        /// <summary>
        /// Returns the midpoints of the untransformed box edges in the order top, left, right,
        /// bottom. With left 0, top 0, width 10 and height 4 they are (5,0), (0,2), (10,2) and
        /// (5,4).
        /// </summary>
        protected List<IPoint> _junctions()
        {
            double dx, dy, cotx, coty;
            var info = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            dx = info.width;
            dy = info.height;
            cotx = info.left;
            coty = info.top;
            return new List<IPoint>
            {
                new Point(cotx + dx / 2, coty),
                new Point(cotx, coty + dy / 2),
                new Point(cotx + dx, coty + dy / 2),
                new Point(cotx + dx / 2, coty + dy)
            };
        }

        /// <summary>
        /// The junctions are transformed by the rotate/scale matrix, which has no translation yet,
        /// and Vector.farthestPoint chooses one using info.yDir; the chosen point is the one placed
        /// on the connection point.
        /// </summary>
        protected virtual IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, this._junctions()), info.yDir).point();
        }

        /// <summary>
        /// Returns null, without binding, when there is no manager or it has no "point" agent for
        /// this annotation.
        /// </summary>
        public override IAttachmentAgent _bind(IAttachmentAgentManager attachmentAgentManager)
        {
            if (attachmentAgentManager == null)
            {
                return null;
            }
            IAttachmentAgent agent = attachmentAgentManager._queryAttachmentAgent("point", this);
            if (agent == null)
            {
                return null;
            }
            this._bindAttachmentAgent(agent);
            return agent;
        }

        protected override void _beforeLayout(IRender render, IRenderContext context)
        {
            // Base setup runs first; the box size is then copied into the transform info, so the
            // later layout and _junctions use the current width and height.
            base._beforeLayout(render, context);
            this._initTransform(render);
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            // Any other kind of agent, or a missing attach info, leaves the previous layout as it
            // was.
            if (!(agent is _PointAttachmentAgent))
            {
                return;
            }
            PointAttachInfo info = (agent as _PointAttachmentAgent).pointAttachmentInfo(this);
            if (info == null)
            {
                return;
            }
            this._layoutWithPointAttachInfo(info);
        }

        /// <summary>
        /// Only the size is written here; left and top keep whatever the transform info already
        /// holds.
        /// </summary>
        protected virtual void _initTransform(IRender render)
        {
            var info = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            info.width = this.width;
            info.height = this.height;
        }

        /// <summary>
        /// A line is wanted only when showConnectingLine is on and the value DisPointToPointSquare
        /// gives for the connection point and _start is above 3.
        /// </summary>
        protected virtual bool _hasConntectLine()
        {
            if (this.srt)
            {
                return _ShapeUtil.DisPointToPointSquare((this._getMatrixTransformInfo() as _AnchoredTransformInfo).connectionPoint, this._start) > 3;
            }
            return false;
        }

        protected override IMatrixTransformInfo _createTransformInfo()
        {
            return new _AnchoredTransformInfo();
        }

        protected void _layoutWithPointAttachInfo(PointAttachInfo info)
        {
            if (info == null)
            {
                return;
            }
            var transfromInfo = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            // A null position stops layout here and keeps the earlier connection point and matrix.
            IPoint connectionPoint = this._calcPos(info.point, info.xOffsetDir, info.yOffsetDir);
            if (connectionPoint == null)
            {
                return;
            }
            transfromInfo.connectionPoint = connectionPoint;
            bool reflect = false;
            // The rotation starts as the angle between xDir and the horizontal, and relativeRotate
            // is added to it. A set rotate replaces both: angle 0.5 plus relativeRotate 0.2 gives
            // 0.7, but rotate 1 gives 1.
            double rotationT = Vector.angle(info.xDir, Vector.horizon());
            double? relativeRotationT = this.relativeRotate;
            if (relativeRotationT.HasValue)
            {
                rotationT = rotationT + relativeRotationT.Value;
            }
            double? rotateT = this.rotate;
            if (rotateT.HasValue)
            {
                rotationT = rotateT.Value;
            }
            // A negative cross product of yDir with xDir marks a mirrored axis pair; the code then
            // takes π off the rotation and negates the x scale below.
            if (info.yDir.cross(info.xDir) < 0)
            {
                reflect = true;
                rotationT -= Math.PI;
            }
            transfromInfo.rotation = rotationT;
            if (reflect)
            {
                // Makes the stored x scale negative. The mirror is kept in the transform info so
                // later re-layouts reuse it.
                ArrayExtension.set(transfromInfo.scale, 0, -System.Math.Abs(ArrayExtension.get(transfromInfo.scale, 0)));
            }
            this._start = info.point.clone();
            // Rotates about the box centre and then scales; the junction is found in this frame
            // before any translation is applied.
            var matrix = new Matrix(null);
            matrix.rotate(transfromInfo.rotation, new Point(transfromInfo.left + transfromInfo.width / 2, transfromInfo.top + transfromInfo.height / 2));
            matrix.scale(ArrayExtension.get(transfromInfo.scale, 0), ArrayExtension.get(transfromInfo.scale, 1));
            transfromInfo.junctionPoint = this._junction(info, matrix);
            // The translation is the connection point minus the junction, combined with the
            // rotate/scale matrix. For example, a junction at (5,0) and a connection point at
            // (100,50) give a shift of (95,50).
            this._matrix = new Matrix(null);
            this._matrix.translate(transfromInfo.connectionPoint.x - transfromInfo.junctionPoint.x, transfromInfo.connectionPoint.y - transfromInfo.junctionPoint.y);
            this._matrix.transform(matrix);
        }

        /// <summary>
        /// Rebuilds _matrix from the stored rotation, scale and junctionPoint without the attach
        /// info. It returns early when no connection point has been laid out.
        /// </summary>
        protected void _layoutWithTransfromInfo(IMatrixTransformInfo info)
        {
            var transfromInfo = info as _AnchoredTransformInfo;
            IPoint connectionPoint = transfromInfo.connectionPoint;
            if (connectionPoint == null)
            {
                return;
            }
            var matrix = new Matrix(null);
            matrix.rotate(transfromInfo.rotation, new Point(transfromInfo.left + transfromInfo.width / 2, transfromInfo.top + transfromInfo.height / 2));
            matrix.scale(ArrayExtension.get(info.scale, 0), ArrayExtension.get(info.scale, 1));
            IPoint oriConnectionPoint = transfromInfo.junctionPoint;
            this._matrix.reset();
            this._matrix.translate(connectionPoint.x - oriConnectionPoint.x, connectionPoint.y - oriConnectionPoint.y);
            this._matrix.transform(matrix);
        }

        protected override void _beforeRender(IRender render, IRenderContext context)
        {
            base._beforeRender(render, context);
            // The matrix is rebuilt before the line is drawn, because renderConnectLine transforms
            // the box corners with it.
            this._layoutWithTransfromInfo(this._getMatrixTransformInfo());
            this.renderConnectLine(render, context);
        }

        /// <summary>
        /// Finds where the segment from _start to the transformed box centre crosses the box
        /// outline. The corners go top-left, top-right, bottom-right, bottom-left, and edge i runs
        /// to (i+1) % 4, so the last edge closes back to the first corner. The first edge hit is
        /// used; if no edge is hit, nothing is drawn.
        /// </summary>
        private void renderConnectLine(IRender render, IRenderContext context)
        {
            var transformInfo = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            if (transformInfo.connectionPoint == null)
            {
                return;
            }
            if (!this._hasConntectLine())
            {
                return;
            }
            IPoint p2 = null;
            double width = transformInfo.width;
            double height = transformInfo.height;
            double left = transformInfo.left;
            double top = transformInfo.top;
            List<IPoint> pts = new List<IPoint>
            {
                new Point(left, top),
                new Point(left + width, top),
                new Point(left + width, top + height),
                new Point(left, top + height)
            };
            pts = _MatrixUtility._transformPoints(this._matrix, pts);
            IPoint center = _MatrixUtility._transformPoint(this._matrix, new Point(left + width / 2, top + height / 2));
            for (int i = 0; i < pts.Count; i++)
            {
                int j = (i + 1) % pts.Count;
                p2 = _ShapeUtil.getSegmentsIntersection(ArrayExtension.get(pts, i), ArrayExtension.get(pts, j), this._start, center);
                if (p2 != null)
                {
                    break;
                }
            }
            if (p2 == null)
            {
                return;
            }
            this._end = p2;
            // The line style is applied inside a begin/restore pair, so it does not stay on the
            // render afterwards.
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._getConnectLineStyle());
            render.drawLine(this._start.x, this._start.y, this._end.x, this._end.y);
            render.restoreTransform();
        }

        /// <summary>
        /// Draws nothing itself; the only drawing in this class is the connecting line from
        /// _beforeRender.
        /// </summary>
        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// Default stroke for the connecting line, black with the value 5 passed to
        /// _buildStrokeStyle; subclasses can override it.
        /// </summary>
        protected virtual IStyle _getConnectLineStyle()
        {
            return _StyleUtility._buildStrokeStyle(null, "#000000", 5, null, null);
        }

        /// <summary>
        /// Returns the axis-aligned bounds of the four transformed corners, or null before any
        /// layout has created _matrix. A 10 by 4 box rotated 90° about its centre gives a 4 by 10
        /// rect.
        /// </summary>
        public IRectangle box()
        {
            if (this._matrix == null)
            {
                return null;
            }
            var info = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            this._layoutWithTransfromInfo(info);
            double width = info.width;
            double height = info.height;
            double left = info.left;
            double top = info.top;
            // A zero width or height sets both to zero, so the corners all map to one point and
            // the rect has no size.
            if (width == 0 || height == 0)
            {
                width = height = 0;
            }
            IPolyline points = _MatrixUtility._transformCurve(this._matrix,
                new List<double> { left, left + width, left, left + width },
                new List<double> { top, top, top + height, top + height });
            double cotx = Math.min(ArrayExtension.toArray<double>(points._xs)), coty = Math.min(ArrayExtension.toArray<double>(points._ys));
            double dx = Math.max(ArrayExtension.toArray<double>(points._xs)) - cotx, dy = Math.max(ArrayExtension.toArray<double>(points._ys)) - coty;
            return new Rect(cotx, coty, dx, dy);
        }

        /// <summary>
        /// Gives the transformed box centre, the untransformed size and the stored rotation. As in
        /// box(), it returns null without _matrix and turns a zero side into a zero size.
        /// </summary>
        public _RectangleShape _toShape()
        {
            if (this._matrix == null)
            {
                return null;
            }
            var info = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            this._layoutWithTransfromInfo(info);
            double width = info.width;
            double height = info.height;
            double left = info.left;
            double top = info.top;
            if (width == 0 || height == 0)
            {
                width = height = 0;
            }
            IPoint point = _MatrixUtility._transformPoint(this._matrix, new Point(left + width / 2, top + height / 2));
            return new _RectangleShape(point.x, point.y, width, height, this._getMatrixTransformInfo().rotation);
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Only "IBoxBounded" is answered here, by packing this instance; every other name goes
            // to the base class.
            if (name == "IBoxBounded")
            {
                return BoxBounded._pack(this);
            }
            return base.queryInterface(name);
        }
    }
}
