/*
 * Places a rectangle annotation against a donut slice or a rectangle it is attached to, using a
 * position (Center, Inside or otherwise outside) and a side placement. BindToManager first tries
 * to bind a "donut" attachment agent and then a "rectangle" one. _layoutAnnotation turns that
 * agent's attach info into a PointAttachInfo and hands it to the inherited point layout. _junction
 * later picks the connection point on the laid-out rectangle from the same position field.
 * _createTemplateFrom copies an existing annotation's settings into a new unbound instance.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PositionRectangleAnnotation : _AnchoredPointRectangleAnnotation, IAnnotationPosition, IQueryInterface
    {
        private AnnotationPosition _positionField;

        private Placement _placementField;

        /// <summary>
        /// Builds a fresh annotation that shares the source's attachment agent and layout settings.
        /// Size is grown by the stroke width, and rotations are converted back to degrees.
        /// </summary>
        public static _PositionRectangleAnnotation _createTemplateFrom(_PositionRectangleAnnotation source)
        {
            _PositionRectangleAnnotation template = new _PositionRectangleAnnotation()
            {
                position = source.position,
                placement = source.placement
            };
            template._bindAttachmentAgent(source._attachmentAgent());
            // The stroke width is added so the template covers the drawn outline, not just the
            // fill; for example, width 40 with stroke 2 gives 42.
            template.width = source.width + source._strokeWidth();
            template.height = source.height + source._strokeWidth();
            double? nullable = source.rotate;
            // rotate is kept in radians on the source, so it is multiplied by 180/π to give
            // degrees; π/2 becomes 90. A null rotate stays null.
            template.rotate = nullable.HasValue ? new double?(nullable.GetValueOrDefault() * 180 / Math.PI) : null;
            nullable = source.relativeRotate;
            template.relativeRotate = nullable.HasValue ? new double?(nullable.GetValueOrDefault() * 180 / Math.PI) : null;
            template.xOffset = source.xOffset;
            template.yOffset = source.yOffset;
            return template;
        }

        public Placement placement
        {
            get
            {
                return _placementField;
            }
            set
            {
                if (_placementField != value)
                {
                    _placementField = value;
                }
            }
        }

        public AnnotationPosition position
        {
            get
            {
                return _positionField;
            }
            set
            {
                if (_positionField != value)
                {
                    _positionField = value;
                }
            }
        }

        /// <summary>
        /// The base receives nulls, so the annotation starts with no owning definition. Position
        /// defaults to Outside and placement to Auto.
        /// </summary>
        public _PositionRectangleAnnotation()
            : base(null, null, null)
        {
            _positionField = AnnotationPosition.Outside;
            _placementField = Placement.Auto;
        }

        /// <summary>
        /// Exposes IAnnotationPosition by name so callers can find the position and placement
        /// settings. Any other name falls through to the base lookup.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IAnnotationPosition")
            {
                return this;
            }
            else
            {
                return base.queryInterface(name);
            }
        }

        /// <summary>
        /// Picks where a connector meets the rectangle. Center uses the transformed middle of the
        /// rectangle, Inside uses the transformed junction point farthest along yDir, and every
        /// other position uses the one farthest against yDir, which is the side facing the anchor.
        /// </summary>
        protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            // The cast assumes the current transform info is anchored. A different type would give
            // null and fail on the next line.
            _AnchoredTransformInfo rectTranformInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;
            var width = rectTranformInfo.width;
            var height = rectTranformInfo.height;
            var position = _positionField;
            switch (position)
            {
                case AnnotationPosition.Center:
                    return _MatrixUtility._transformPoint(matrix, new Point(width / 2, height / 2), null);
                case AnnotationPosition.Inside:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, _junctions()), info.yDir).point();
                default:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, _junctions()), info.yDir.reverse()).point();
            }
        }

        /// <summary>
        /// Donut agents are queried before rectangle agents, so an owner that offers both binds as
        /// a donut. With no manager, or no match, binding falls back to the base behaviour.
        /// </summary>
        public override IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager)
        {
            IAttachmentAgent attachmentAgent = default(IAttachmentAgent);
            if (attachmentAgentManager != null)
            {
                attachmentAgent = attachmentAgentManager._queryAttachmentAgent("donut", this);
                if (attachmentAgent == null)
                {
                    attachmentAgent = attachmentAgentManager._queryAttachmentAgent("rectangle", this);
                }
                if (attachmentAgent != null)
                {
                    _bindAttachmentAgent(attachmentAgent);
                    return attachmentAgent;
                }
            }
            return base.BindToManager(attachmentAgentManager);
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            DonutAttachInfo donutAttachInfo = default(DonutAttachInfo);
            _RectangleAttachInfo rectAttachInfo = default(_RectangleAttachInfo);

            // When the agent matches but returns null info, nothing is laid out and the base
            // layout is not used either.
            if (agent is _DonutAttachmentAgent)
            {
                donutAttachInfo = (agent as _DonutAttachmentAgent).donutAttachmentInfo(this);
                if (donutAttachInfo != null)
                {
                    _layoutWithDonutAttachInfo(donutAttachInfo);
                }
            }
            else if (agent is _RectAttachmentAgent)
            {
                rectAttachInfo = (agent as _RectAttachmentAgent).rectAttachmentInfo(this);
                if (rectAttachInfo != null)
                {
                    _layoutWithRectAttachInfo(rectAttachInfo);
                }
            }
            else
            {
                base._layoutAnnotation(render, agent, context);
            }
        }

        /// <summary>
        /// Anchors the rectangle at the middle angle of the slice. By default it sits on the outer
        /// radius; Center moves it to the middle of the ring, so radius 100 with inner radius 60
        /// gives r = 80.
        /// </summary>
        protected void _layoutWithDonutAttachInfo(DonutAttachInfo info)
        {
            AnnotationPosition position = _positionField;
            double angle = info.startAngle + (info.sweep / 2);
            double r = info.radius;
            if (position == AnnotationPosition.Center)
            {
                r -= ((r - info.innerRadius) / 2);
            }
            IPoint center = new Point(info.center.x + r * Math.cos(angle), info.center.y + r * Math.sin(angle));
            Vector radial = new Vector(Math.cos(angle), Math.sin(angle));
            Vector tangent = new Vector(Math.cos(angle + (Math.PI / 2)), Math.sin(angle + (Math.PI / 2)));
            // xDir starts radial and yDir tangential. swapAxes and the reversal flags then adjust
            // these, but the raw tangent and radial vectors are still passed alongside.
            Vector xDir = radial;
            Vector yDir = tangent;
            if (info.swapAxes)
            {
                Vector swap = xDir;
                xDir = yDir;
                yDir = swap;
            }
            if (info.xReversed)
            {
                xDir = xDir.reverse();
            }
            if (info.yReversed)
            {
                yDir = yDir.reverse();
            }
            _layoutWithPointAttachInfo(new PointAttachInfo(center, tangent, radial, xDir, yDir));
        }

        /// <summary>
        /// Builds the rectangle's own axes from its bottom-left corner, toward bottom-right for x
        /// and toward top-left for y.
        /// </summary>
        protected void _layoutWithRectAttachInfo(_RectangleAttachInfo info)
        {
            AnnotationPosition position = _positionField;
            Placement placement = _placementField;
            Vector xAxis = new Vector(info.rightBottom.x - info.leftBottom.x, info.rightBottom.y - info.leftBottom.y);
            Vector yAxis = new Vector(info.leftTop.x - info.leftBottom.x, info.leftTop.y - info.leftBottom.y);
            Vector xDir = null;
            Vector yDir = null;
            List<IPoint> rectangleAttachmentPoints = AnnotationLib.getRectangleAttachmentPoints(info);
            IPoint center = new Point(0, 0);
            // Center ignores placement and uses the midpoint of the diagonal, preferring the
            // agent's automatic directions when present.
            if (position == AnnotationPosition.Center)
            {
                xDir = info.AutoXDir != null ? info.AutoXDir : xAxis;
                yDir = info.AutoYDir != null ? info.AutoYDir : yAxis;
                center.x = (info.leftTop.x + info.rightBottom.x) / 2;
                center.y = (info.leftTop.y + info.rightBottom.y) / 2;
            }
            else
            {
                // Each fixed side sets yDir to point outward from that side. Auto uses the agent's
                // directions or the rectangle axes.
                switch (placement)
                {
                    case Placement.Top:
                        yDir = Vector.vertical();
                        xDir = Vector.horizon();
                        break;

                    case Placement.Bottom:
                        yDir = new Vector(0, 1);
                        xDir = new Vector(-1, 0);
                        break;

                    case Placement.Left:
                        yDir = new Vector(-1, 0);
                        xDir = Vector.vertical();
                        break;

                    case Placement.Right:
                        yDir = Vector.horizon();
                        xDir = new Vector(0, 1);
                        break;

                    case Placement.Auto:
                        xDir = info.AutoXDir != null ? info.AutoXDir : xAxis;
                        yDir = info.AutoYDir != null ? info.AutoYDir : yAxis;
                        break;
                }
                // The anchor becomes the attachment point that lies farthest along yDir, which is
                // the edge on the chosen side.
                center = Vector.farthestPoint(rectangleAttachmentPoints, yDir).point();
            }
            _layoutWithPointAttachInfo(new PointAttachInfo(center, xDir, yDir, xAxis, yAxis));
        }
    }
}
