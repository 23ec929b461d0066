/*
 * Lays out and draws a rectangular annotation box attached to a rectangle that a "rectangle"
 * attachment agent supplies. Layout picks an anchor point on the target rectangle from position,
 * placement and alignment. It then derives a connection point, a base rotation from the target's
 * horizontal edge, and a mirrored x scale when the target's axes are flipped. The box's junction
 * point comes from the same placement and alignment and is cached in the shared
 * _AnchoredTransformInfo, and _matrix is rebuilt so that junction lands on the connection point.
 * box() and the vertex query return null until a matrix exists, and rendering is skipped until a
 * connection point is set.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangleBoxRectangleAnnotation : _RectangleAnnotation, IBoxBounded
    {
        /// <summary>
        /// Outer spacing, counted in box() and vertex extents and in the draw offset, but not in
        /// the drawn rectangle itself.
        /// </summary>
        protected IPaddingOption _margin;
        /// <summary>
        /// Inner spacing added to the content width and height to give the drawn rectangle's size.
        /// </summary>
        protected IPaddingOption _padding;
        /// <summary>
        /// When this equals the enum default, the anchor is the target's centre and the junction is
        /// the box's centre, whatever the placement.
        /// </summary>
        protected AnnotationPosition _position;
        /// <summary>
        /// Which side of the target the box attaches to; _layoutWithRectAttachInfo may overwrite it
        /// when it holds the enum default.
        /// </summary>
        protected Placement _placement;
        /// <summary>
        /// A null margin or padding is replaced with the result of _PaddingUtility._buildPadding(),
        /// so the accessors below normally read real values.
        /// </summary>
        public _RectangleBoxRectangleAnnotation(IPaddingOption margin, IPaddingOption padding, AnnotationPosition position = AnnotationPosition.Outside, Placement placement = Placement.Auto, AnnotationAlign vAlign = AnnotationAlign.Middle, AnnotationAlign hAlign = AnnotationAlign.Center)
            : base(null, null, null)
        {
            _margin = margin ?? _PaddingUtility._buildPadding();
            _padding = padding ?? _PaddingUtility._buildPadding();
            this.vAlign = vAlign;
            this.hAlign = hAlign;
            _position = position;
            _placement = placement;
        }

        private AnnotationAlign _vAlign;
        public AnnotationAlign vAlign
        {
            get
            {
                return _vAlign;
            }
            set
            {
                _vAlign = value;
            }
        }

        private AnnotationAlign _hAlign;
        public AnnotationAlign hAlign
        {
            get
            {
                return _hAlign;
            }
            set
            {
                _hAlign = value;
            }
        }

        /// <summary>
        /// Each margin and padding accessor returns 0 when its option object is null, so callers
        /// can add them without checks.
        /// </summary>
        protected double _marginTop()
        {
            if (_margin != null)
            {
                return _margin.top.value;
            }
            return 0.0;
        }
        protected double _marginLeft()
        {
            if (_margin != null)
            {
                return _margin.left.value;
            }
            return 0.0;
        }
        protected double _marginRight()
        {
            if (_margin != null)
            {
                return _margin.right.value;
            }
            return 0.0;
        }
        protected double _marginBottom()
        {
            if (_margin != null)
            {
                return _margin.bottom.value;
            }
            return 0.0;
        }
        protected double _paddingTop()
        {
            if (_padding != null)
            {
                return _padding.top.value;
            }
            return 0.0;
        }

        protected double _paddingRight()
        {
            if (_padding != null)
            {
                return _padding.right.value;
            }
            return 0.0;
        }
        protected double _paddingBottom()
        {
            if (_padding != null)
            {
                return _padding.bottom.value;
            }
            return 0.0;
        }
        protected virtual double _paddingLeft()
        {
            if (_padding != null)
            {
                return _padding.left.value;
            }
            return 0.0;
        }

        /// <summary>
        /// Drawn width is the content width from the transform info plus left and right padding;
        /// stroke and margin are added only for bounds.
        /// </summary>
        protected double _width(_AnchoredTransformInfo transformInfo)
        {
            return transformInfo.width + _paddingLeft() + _paddingRight();
        }

        protected double _height(_AnchoredTransformInfo transformInfo)
        {
            return transformInfo.height + _paddingTop() + _paddingBottom();
        }

        /// <summary>
        /// Answers "IVertexes" and "IBoxBounded" itself and passes every other name to the base
        /// class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IVertexes":
                {
                    return _pack_IVertexes();
                }
                case "IBoxBounded":
                {
                    return BoxBounded._pack(this);
                }
                default:
                {
                    return base.queryInterface(name);
                }
            }
        }

        /// <summary>
        /// Returns the four transformed outer corners in the order top-left, top-right,
        /// bottom-left, bottom-right, not in perimeter order. It re-runs layout first so the
        /// corners match the current transform info.
        /// </summary>
        private IVertexes _pack_IVertexes()
        {
            if (this._matrix == null)
            {
                return null;
            }
            var strokeWidth = _strokeWidth();
            var transfromInfo = this.__transformInfo();
            this._layoutWithTransfromInfo(transfromInfo);
            // Outer width is the padded content plus one full stroke width plus both margins.
            var width = _width(transfromInfo) + strokeWidth + this._marginLeft() + this._marginRight();
            var height = _height(transfromInfo) + strokeWidth + this._marginTop() + this._marginBottom();
            var curve = _MatrixUtility._transformCurve(this._matrix, new List<double> { 0, width, 0, width }, new List<double> { 0, 0, height, height });
            return Vertexes._pack(curve._xs, curve._ys);
        }

        /// <summary>
        /// Rebuilds the matrix from the current transform info before measuring, so the result
        /// reflects any rotation or scale changes made since the last layout.
        /// </summary>
        public IRectangle box()
        {
            if (this._matrix == null)
            {
                return null;
            }
            this._layoutWithTransfromInfo(this.__transformInfo());
            return this._box(this._matrix);
        }

        /// <summary>
        /// Computes the axis-aligned bounding rectangle of the outer box after the given matrix.
        /// For example, content width 50, padding 5 and 5, stroke 2 and margins 3 and 3 give an
        /// untransformed w of 68.
        /// </summary>
        private IRectangle _box(IMatrix matrix)
        {
            var strokeWidth = this._strokeWidth();
            var w = this._width(this.__transformInfo()) + strokeWidth + this._marginLeft() + this._marginRight();
            var h = this._height(this.__transformInfo()) + strokeWidth + this._marginTop() + this._marginBottom();
            // When either side is zero, both are zeroed, so the corners collapse to a single
            // transformed point and the result has zero size.
            if (w == 0.0 || h == 0.0)
            {
                w = h = 0.0;
            }
            var curve = _MatrixUtility._transformCurve(matrix, new List<double> { 0, w, 0, w }, new List<double> { 0, 0, h, h });
            // Taking min and max over all four corners keeps the rectangle correct when rotation
            // or a negative scale reorders the corners.
            var x = Math.min(ArrayExtension.toArray(curve._xs));
            var y = Math.min(ArrayExtension.toArray(curve._ys));
            var width = Math.max(ArrayExtension.toArray(curve._xs)) - x;
            var height = Math.max(ArrayExtension.toArray(curve._ys)) - y;
            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// A missing or NaN stroke width counts as 0 in every size and offset calculation.
        /// </summary>
        protected double _strokeWidth()
        {
            var strokeWidth = this._annotationStyle().strokeWidth;
            if (!strokeWidth.HasValue || Functions.isNaN(strokeWidth))
            {
                return 0.0;
            }
            return strokeWidth.Value;
        }
        /// <summary>
        /// Finds the point on the box, in the matrix's coordinates, that is placed on the
        /// connection point. It starts at the box centre. A Left or Right placement chooses the
        /// edge from position and the height from vAlign; a Top or Bottom placement chooses the
        /// edge from position and the width offset from hAlign. Any other placement keeps the
        /// centre.
        /// </summary>
        protected IPoint _junction(IMatrix matrix)
        {
            var box = this._box(matrix);
            var w = box.width;
            var h = box.height;
            var x = w / 2.0;
            var y = h / 2.0;
            if (this._position != default(AnnotationPosition))
            {
                switch (this._placement)
                {
                    case Placement.Left:
                    case Placement.Right:
                    {
                        switch (this.vAlign)
                        {
                            case AnnotationAlign.Top:
                            {
                                y = 0.0;
                                break;
                            }
                            case AnnotationAlign.Bottom:
                            {
                                y = h;
                                break;
                            }
                            default:
                            {
                                y = h / 2.0;
                                break;
                            }
                        }
                        if (this._placement == Placement.Left)
                        {
                            // For Left, an Inside box attaches by its left edge and an Outside box
                            // by its right edge, and Right mirrors this.
                            x = this._position == AnnotationPosition.Inside ? 0.0 : w;
                        }
                        else
                        {
                            x = this._position == AnnotationPosition.Inside ? w : 0.0;
                        }
                        break;
                    }
                    case Placement.Top:
                    case Placement.Bottom:
                    {
                        if (this._placement == Placement.Bottom)
                        {
                            // For example, a 100 by 40 box with left 10 and top 5, placed Top and
                            // Outside with hAlign Left, gets x 0 and y 40 and returns (10, 45).
                            y = this._position == AnnotationPosition.Inside ? h : 0.0;
                        }
                        else
                        {
                            y = this._position == AnnotationPosition.Inside ? 0.0 : h;
                        }
                        switch (this.hAlign)
                        {
                            case AnnotationAlign.Left:
                            {
                                x = 0.0;
                                break;
                            }
                            case AnnotationAlign.Right:
                            {
                                x = w;
                                break;
                            }
                            default:
                            {
                                x = w / 2.0;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            return new Point(x + box.left, y + box.top);
        }
        /// <summary>
        /// Drawing offset: half the stroke plus the margin, so the stroke's outer half stays inside
        /// the outer extents used by box().
        /// </summary>
        protected double top
        {
            get
            {
                return this._strokeWidth() / 2.0 + this._marginTop();
            }
        }

        protected double left
        {
            get
            {
                return this._strokeWidth() / 2.0 + this._marginLeft();
            }
        }
        /// <summary>
        /// Returns null for a null manager. It falls back to the base binding when no "rectangle"
        /// agent is available for this annotation.
        /// </summary>
        public override IAttachmentAgent _bind(IAttachmentAgentManager attachmentAgentManager)
        {
            if (attachmentAgentManager == null)
            {
                return null;
            }
            var attachmentAgent = attachmentAgentManager._queryAttachmentAgent("rectangle", this);
            if (attachmentAgent == null)
            {
                return base._bind(attachmentAgentManager);
            }
            _bindAttachmentAgent(attachmentAgent);
            return attachmentAgent;
        }
        /// <summary>
        /// Lays out only when the agent is a _RectAttachmentAgent that returns attachment info for
        /// this annotation; otherwise the previous layout stays.
        /// </summary>
        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            var rectAgent = agent as _RectAttachmentAgent;
            if (rectAgent == null)
            {
                return;
            }
            var info = rectAgent.rectAttachmentInfo(this);
            if (info == null)
            {
                return;
            }
            this._layoutWithRectAttachInfo(info);
        }
        /// <summary>
        /// Builds axis vectors from the target's corners: x runs from leftBottom to rightBottom and
        /// y from leftBottom to leftTop. It then picks the anchor point and passes the same vector
        /// pair to point layout for both the offset and axis directions.
        /// </summary>
        protected void _layoutWithRectAttachInfo(_RectangleAttachInfo info)
        {
            var x = new Vector(info.rightBottom.x - info.leftBottom.x, info.rightBottom.y - info.leftBottom.y);
            var y = new Vector(info.leftTop.x - info.leftBottom.x, info.leftTop.y - info.leftBottom.y);
            IPoint point = new Point(0, 0);
            // With the default position, the anchor is the midpoint of the leftTop to rightBottom
            // diagonal, i.e. the target's centre.
            if (this._position == default(AnnotationPosition))
            {
                point.x = (info.leftTop.x + info.rightBottom.x) / 2.0;
                point.y = (info.leftTop.y + info.rightBottom.y) / 2.0;
            }
            else
            {
                // A default placement is replaced for good: Inside becomes Bottom and any other
                // position becomes Top, and the position itself becomes Outside. Later layouts
                // therefore see the rewritten values.
                if (this._placement == default(Placement))
                {
                    this._placement = this._position == AnnotationPosition.Inside ? Placement.Bottom : Placement.Top;
                    this._position = AnnotationPosition.Outside;
                }
                switch (this._placement)
                {
                    case Placement.Left:
                    {
                        // Alignment values not matched in these inner switches leave the anchor at
                        // its initial (0, 0).
                        switch (this.vAlign)
                        {
                            case AnnotationAlign.Middle:
                            {
                                point.x = (info.leftTop.x + info.leftBottom.x) / 2.0;
                                point.y = (info.leftTop.y + info.leftBottom.y) / 2.0;
                                break;
                            }
                            case AnnotationAlign.Top:
                            {
                                // Corner points are cloned so later changes to the anchor cannot
                                // alter the attachment info's own points.
                                point = info.leftTop.clone();
                                break;
                            }
                            case AnnotationAlign.Bottom:
                            {
                                point = info.leftBottom.clone();
                                break;
                            }
                        }
                        break;
                    }
                    case Placement.Top:
                    {
                        switch (this.hAlign)
                        {
                            case AnnotationAlign.Center:
                            {
                                point.x = (info.leftTop.x + info.rightTop.x) / 2.0;
                                point.y = (info.leftTop.y + info.rightTop.y) / 2.0;
                                break;
                            }
                            case AnnotationAlign.Left:
                            {
                                point = info.leftTop.clone();
                                break;
                            }
                            case AnnotationAlign.Right:
                            {
                                point = info.rightTop.clone();
                                break;
                            }
                        }
                        break;
                    }
                    case Placement.Right:
                    {
                        switch (this.vAlign)
                        {
                            case AnnotationAlign.Middle:
                            {
                                point.x = (info.rightTop.x + info.rightBottom.x) / 2.0;
                                point.y = (info.rightTop.y + info.rightBottom.y) / 2.0;
                                break;
                            }
                            case AnnotationAlign.Top:
                            {
                                point = info.rightTop.clone();
                                break;
                            }
                            case AnnotationAlign.Bottom:
                            {
                                point = info.rightBottom.clone();
                                break;
                            }
                        }
                        break;
                    }
                    case Placement.Bottom:
                    {
                        switch (this.hAlign)
                        {
                            case AnnotationAlign.Center:
                            {
                                point.x = (info.leftBottom.x + info.rightBottom.x) / 2.0;
                                point.y = (info.leftBottom.y + info.rightBottom.y) / 2.0;
                                break;
                            }
                            case AnnotationAlign.Left:
                            {
                                point = info.leftBottom.clone();
                                break;
                            }
                            case AnnotationAlign.Right:
                            {
                                point = info.rightBottom.clone();
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            this._layoutWithPointAttachInfo(new PointAttachInfo(point, x, y, x, y));
        }
        protected override IMatrixTransformInfo _createTransformInfo()
        {
            return new _AnchoredTransformInfo();
        }

        private double _baseRotation;
        public _AnchoredTransformInfo __transformInfo()
        {
            return this._getMatrixTransformInfo() as _AnchoredTransformInfo;
        }
        /// <summary>
        /// Stores the connection point and the base rotation, which is the angle of the x axis from
        /// horizontal, then builds a fresh matrix from them. An explicit rotate replaces the base
        /// rotation plus relativeRotate.
        /// </summary>
        protected void _layoutWithPointAttachInfo(PointAttachInfo info)
        {
            if (info == null)
            {
                return;
            }
            var transformInfo = this.__transformInfo();
            transformInfo.connectionPoint = this._calcPos(info.point, info.xOffsetDir, info.yOffsetDir);
            var matrixReverse = false;
            var rotation = Vector.angle(info.xDir, Vector.horizon());
            // A negative cross product means the target's axes are mirrored. The rotation is
            // turned by pi and the x scale's sign is flipped to compensate.
            if (info.yDir.cross(info.xDir) < 0)
            {
                matrixReverse = true;
                rotation -= Math.PI;
            }
            if (matrixReverse)
            {
                ArrayExtension.set(transformInfo.scale, 0, ArrayExtension.get(transformInfo.scale, 0) * -1);
            }
            // The base rotation is kept apart from user rotation because _layoutWithTransfromInfo
            // applies only the difference as the local rotation.
            this._baseRotation = rotation;
            if (this.relativeRotate.HasValue)
            {
                rotation += this.relativeRotate.Value;
            }
            transformInfo.rotation = this.rotate ?? rotation;
            transformInfo.width = this.width;
            transformInfo.height = this.height;
            // A new matrix is needed because _layoutWithTransfromInfo resets and reuses _matrix.
            this._matrix = new Matrix(null);
            this._layoutWithTransfromInfo(transformInfo);
        }
        /// <summary>
        /// Composes _matrix from a local transform, the base rotation and a translation. The local
        /// transform rotates about the content centre by the user rotation and then scales. The
        /// junction is computed only while none is cached, and it is expressed after the base
        /// rotation. Translating by connection minus junction puts that junction on the connection
        /// point.
        /// </summary>
        protected void _layoutWithTransfromInfo(_AnchoredTransformInfo info)
        {
            var connection = info.connectionPoint;
            var junction = info.junctionPoint;
            // Without a connection point nothing has been laid out yet, and _matrix is left
            // untouched.
            if (connection == null)
            {
                return;
            }
            var info_rotation = info.rotation - this._baseRotation;
            var transform = new Matrix(null);
            transform.rotate(info_rotation, new Point(info.width / 2.0, info.height / 2.0));
            transform.scale(ArrayExtension.get(info.scale, 0), ArrayExtension.get(info.scale, 1));
            if (junction == null)
            {
                var junctionPoint = this._junction(transform);
                IMatrix rotationMatrix = new Matrix(null);
                rotationMatrix.rotate(this._baseRotation, null);
                info.junctionPoint = junction = _MatrixUtility._transformPoint(rotationMatrix, junctionPoint, null);
            }
            this._matrix.reset();
            this._matrix.translate(connection.x - junction.x, connection.y - junction.y);
            this._matrix.rotate(this._baseRotation, null);
            this._matrix.transform(transform);
        }

        /// <summary>
        /// Runs base preparation first, then rebuilds the matrix so rendering uses the latest
        /// transform info.
        /// </summary>
        protected override void _beforeRender(IRender render, IRenderContext context)
        {
            base._beforeRender(render, context);
            this._layoutWithTransfromInfo(this.__transformInfo());
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            // Skipped until a layout has set a connection point, which also guarantees that
            // _matrix exists.
            if (this.__transformInfo().connectionPoint == null)
            {
                return;
            }
            // Draws only the padded content rectangle, offset by half the stroke and the margin,
            // in local coordinates mapped through _matrix.
            render.drawRect(left, top, _width(this.__transformInfo()), _height(this.__transformInfo()), null, this._matrix);
        }
    }
}
