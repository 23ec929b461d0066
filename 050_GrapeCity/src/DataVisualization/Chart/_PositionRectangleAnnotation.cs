/*
 * Positions a rectangle annotation against a chart element (its centre, inside edge or outside
 * edge) by turning donut-slice or rectangle attachment data into a single point attachment and
 * handing that to the inherited point layout. _bind picks the attachment agent, and
 * _layoutAnnotation branches on that agent's type to the donut or rectangle converter. Both
 * converters build a PointAttachInfo from an anchor point and axis directions, then call
 * _layoutWithPointAttachInfo. _createTemplateFrom copies one instance's settings into a new one.
 * The file also holds a bare image-overlay definition.
 */
using System;
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PositionRectangleAnnotation : _AnchoredPointRectangleAnnotation, IAnnotationPosition, IQueryInterface
    {
        /// <summary>
        /// Builds a new instance from the source's position, placement, attachment agent, size,
        /// rotation and offsets; placement and position go through object initialisers, so their
        /// setters run.
        /// </summary>
        public static _PositionRectangleAnnotation _createTemplateFrom(_PositionRectangleAnnotation source)
        {
            var dest = new _PositionRectangleAnnotation {
                position = source.position,
                placement = source.placement,
            };

            dest._bindAttachmentAgent(source._attachmentAgent());

            // The stroke width is added to both sizes, so a 100 by 40 source with stroke 2 yields
            // 102 by 42.
            dest.width = source.width + source._strokeWidth();
            dest.height = source.height + source._strokeWidth();

            // Rotations are multiplied by 180 / PI, turning radians into degrees, so PI / 2
            // becomes 90; a missing rotation stays null.
            dest.rotate = source.rotate.HasValue ? source.rotate.Value * 180 / PI : (double?)null;
            dest.relativeRotate = source.relativeRotate.HasValue ? source.relativeRotate.Value * 180 / PI : (double?)null;

            dest.xOffset = source.xOffset;
            dest.yOffset = source.yOffset;

            return dest;
        }

        private AnnotationPosition _position;

        public Placement placement
        {
            get => this._placement;
            set {
                // The setter only stores a changed value and triggers nothing else; position
                // behaves the same way.
                if (this._placement == value)
                    return;

                this._placement = value;
            }
        }

        public AnnotationPosition position
        {
            get => this._position;
            set {
                if (this._position == value)
                    return;

                this._position = value;
            }
        }

        private Placement _placement;

        /// <summary>
        /// The base gets three nulls, and the defaults are Outside position and Auto placement.
        /// </summary>
        public _PositionRectangleAnnotation() : base(null, null, null)
        {
            this._position = AnnotationPosition.Outside;
            this._placement = Placement.Auto;
        }

        /// <summary>
        /// Answers "IAnnotationPosition" with this instance and passes every other name to the base
        /// class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IAnnotationPosition")
                return this;

            return base.queryInterface(name);
        }

        /// <summary>
        /// Anchor gives the transformed centre of the local box, (width / 2, height / 2). Inside
        /// picks the transformed junction farthest along info.yDir. Every other position picks the
        /// one farthest along the reversed yDir.
        /// </summary>
        protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            var trans = this._getMatrixTransformInfo() as _AnchoredTransformInfo;

            var width = trans.width;
            var height = trans.height;
            var position = this._position;

            switch (position)
            {
                case AnnotationPosition.Anchor:
                    return _MatrixUtility._transformPoint(matrix, new Point(width / 2, height / 2), null);
                case AnnotationPosition.Inside:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, this._junctions()), info.yDir).point();
                default:
                    return Vector.farthestPoint(_MatrixUtility._transformPoints(matrix, this._junctions()), info.yDir.reverse()).point();
            }
        }

        /// <summary>
        /// Prefers a "donut" agent, then a "rectangle" agent. With no manager, or when neither
        /// query returns an agent, the base binding is used.
        /// </summary>
        public override IAttachmentAgent _bind(IAttachmentAgentManager attachmentAgentManager)
        {
            if (attachmentAgentManager == null)
                return base._bind(attachmentAgentManager);

            IAttachmentAgent agent = attachmentAgentManager._queryAttachmentAgent("donut", this);

            if (agent == null)
                agent = attachmentAgentManager._queryAttachmentAgent("rectangle", this);

            if (agent == null)
                return base._bind(attachmentAgentManager);

            _bindAttachmentAgent(agent);

            return agent;
        }

        /// <summary>
        /// When the donut or rectangle agent has no info for this annotation, the method returns
        /// without any layout. Agents of neither type fall back to the base layout.
        /// </summary>
        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            DonutAttachInfo donutAttachInfo = null;
            _RectangleAttachInfo rectAttachInfo = null;

            if (agent as _DonutAttachmentAgent != null)
            {
                donutAttachInfo = (agent as _DonutAttachmentAgent).donutAttachmentInfo(this);
                if (donutAttachInfo == null)
                    return;
                else
                    this._layoutWithDonutAttachInfo(donutAttachInfo);
            }
            else if (agent as _RectAttachmentAgent != null)
            {
                rectAttachInfo = (agent as _RectAttachmentAgent).rectAttachmentInfo(this);
                if (rectAttachInfo == null)
                    return;
                else
                    this._layoutWithRectAttachInfo(rectAttachInfo);
            }
            else
                base._layoutAnnotation(render, agent, context);
        }

        protected void _layoutWithDonutAttachInfo(DonutAttachInfo info)
        {
            // Aims at the slice's middle angle, so startAngle 0 and sweep PI / 2 give PI / 4.
            double ang = info.startAngle + info.sweep / 2;
            double r = info.radius;

            // Anchor moves halfway into the ring. With radius 100 and inner radius 60, r becomes
            // 100 - 20 = 80.
            if (this._position == AnnotationPosition.Anchor)
                r -= (r - info.innerRadius) / 2;

            IPoint p = new Point(info.center.x + r * cos(ang), info.center.y + r * sin(ang));

            // yDir points radially outward and xDir is tangent, a quarter turn ahead.
            Vector yDir = new Vector(cos(ang), sin(ang));
            Vector xDir = new Vector(cos(ang + PI / 2), sin(ang + PI / 2));
            Vector resXAxis = yDir;
            Vector resYAxis = xDir;

            // Swapping and reversing change only the resulting axes; p, xDir and yDir reach
            // PointAttachInfo unchanged.
            if (info.swapAxes)
            {
                var tempVec = resXAxis;
                resXAxis = resYAxis;
                resYAxis = tempVec;
            }
            if (info.xReversed)
                resXAxis = resXAxis.reverse();
            if (info.yReversed)
                resYAxis = resYAxis.reverse();

            var fakeInfo = new PointAttachInfo(p, xDir, yDir, resXAxis, resYAxis);
            this._layoutWithPointAttachInfo(fakeInfo);
        }

        protected void _layoutWithRectAttachInfo(_RectangleAttachInfo info)
        {
            Placement placement = this.placement;

            // The axes span the attachment rectangle, from leftBottom to rightBottom and from
            // leftBottom to leftTop.
            Vector xAxis = new Vector(info.rightBottom.x - info.leftBottom.x, info.rightBottom.y - info.leftBottom.y);
            Vector yAxis = new Vector(info.leftTop.x - info.leftBottom.x, info.leftTop.y - info.leftBottom.y);

            // anchor点
            IPoint anchor = new Point(0, 0);
            Vector resXDir = null;
            Vector resYDir = null;
            // These candidate junctions are searched for the anchor in every non-Anchor case.
            var junctions = AnnotationLib.getRectangleAttachmentPoints(info);

            // Anchor puts the point at the midpoint of the leftTop to rightBottom diagonal. It
            // uses the agent's auto directions when they exist and the rectangle axes otherwise.
            if (this._position == AnnotationPosition.Anchor)
            {
                resXDir = info.AutoXDir != null ? info.AutoXDir : xAxis;
                resYDir = info.AutoYDir != null ? info.AutoYDir : yAxis;

                anchor.x = (info.leftTop.x + info.rightBottom.x) / 2;
                anchor.y = (info.leftTop.y + info.rightBottom.y) / 2;
            }
            else
            {
                // Each fixed placement sets resYDir to the side the annotation should move
                // towards, and resXDir along that side.
                switch (placement)
                {
                    case Placement.Auto:
                        resXDir = info.AutoXDir != null ? info.AutoXDir : xAxis;
                        resYDir = info.AutoYDir != null ? info.AutoYDir : yAxis;
                        break;
                    case Placement.Left:
                        resYDir = new Vector(-1, 0);
                        resXDir = Vector.vertical();
                        break;
                    case Placement.Top:
                        resYDir = Vector.vertical();
                        resXDir = Vector.horizon();
                        break;
                    case Placement.Right:
                        resYDir = Vector.horizon();
                        resXDir = new Vector(0, 1);
                        break;
                    case Placement.Bottom:
                        resYDir = new Vector(0, 1);
                        resXDir = new Vector(-1, 0);
                        break;
                    default:
                        break;
                }

                // The anchor becomes the junction farthest along resYDir, which is the edge point
                // on the chosen side.
                anchor = Vector.farthestPoint(junctions, resYDir).point();
            }

            // The rectangle's own axes go in as the result axes, and resXDir and resYDir go in as
            // the directions.
            var fakeInfo = new PointAttachInfo(anchor, resXDir, resYDir, xAxis, yAxis);
            this._layoutWithPointAttachInfo(fakeInfo);
        }
    }

    /// <summary>
    /// Passes the plot definition and image overlay option to the base definition and adds no
    /// members.
    /// </summary>
    public class _ImageAnnotationDefinition : _BaseAnnotationOverlayDefinition<IImageOverlayOption>
    {
        public _ImageAnnotationDefinition(IPlotDefinition plotDefinition, IImageOverlayOption option) : base(plotDefinition, option)
        {
        }
    }
}
