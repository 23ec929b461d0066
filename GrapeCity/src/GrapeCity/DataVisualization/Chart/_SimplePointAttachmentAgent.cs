/*
 * Attachment agents work out where an annotation or overlay attaches to a chart point, either as
 * an anchor point with direction vectors or as a rotated rectangle. For a Cartesian symbol point
 * view, the auto-point agent accepts only annotation positions whose placement is Auto, and the
 * symbol rectangle agent accepts every other case, so the two divide requests by placement. Both
 * agents derive their directions from the series' group view through AnnotationLib, and both add
 * each attached overlay to the point view's overlay list. A simple agent wraps a fixed point, and
 * a proxy manager adds a proxy to every agent of an existing manager before delegating queries to
 * it.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CartesianSymbolPointViewAutoPointAttachmentAgent
    /// </summary>
    public class _CartesianSymbolPointViewAutoPointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The point view whose bounds and orientation give the anchor, and whose overlay list
        /// receives attached overlays.
        /// </summary>
        private readonly ISymbolCartesianPointView _symbolPointView;

        protected ISymbolCartesianPointView _pointView()
        {
            return _symbolPointView;
        }

        /// <summary>
        /// A null position, for example an object without an IAnnotationPosition interface, is
        /// treated as not automatic.
        /// </summary>
        private bool _isAutoPointAttachment(IAnnotationPosition obj)
        {
            if (obj != null)
            {
                return obj.placement == Placement.Auto;
            }

            return false;
        }

        public override bool _filter(IQueryInterface obj)
        {
            // The result of _queryInterface is cast with "as", so a result of another type becomes
            // null and the object is rejected.
            var annotationPosition = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
            return _isAutoPointAttachment(annotationPosition);
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            var annotationPosition = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
            // The placement check is repeated here, so a direct call still returns null for
            // non-Auto placements.
            if (_isAutoPointAttachment(annotationPosition))
            {
                return this._getPointAttachInfo(
                    this._pointView(), annotationPosition.position
                );
            }

            return null;
        }

        /// <param name="pointView">point view</param>
        public _CartesianSymbolPointViewAutoPointAttachmentAgent(
            ISymbolCartesianPointView pointView
        )
        {
            this._symbolPointView = pointView;
        }

        /// <param name="overlayItemView">overlay item</param>
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // The overlay is kept on the point view itself, so the view holds every overlay
            // attached through this agent.
            this._pointView()._overlayItemViews().push(overlayItemView);
        }

        /// <param name="pointView">point view</param>
        /// <param name="position">position</param>
        protected PointAttachInfo _getPointAttachInfo(ICartesianPointView pointView, AnnotationPosition position)
        {
            // Horizontal and vertical are placeholders with no point yet; the directions are
            // overwritten below once the axis mode allows an answer.
            PointAttachInfo attachInfo =
                new PointAttachInfo(
                    null,
                    Vector.horizon(),
                    Vector.vertical(),
                    Vector.horizon(),
                    Vector.vertical()
                );

            var axisMode = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();

            // Polygonal and radial axis modes give no attach info at all, so callers must handle a
            // null result.
            if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
            {
                return null;
            }

            // The offset directions keep the group's unflipped axes, while xDir and yDir may be
            // reversed below to suit this point.
            var direction = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
            attachInfo.xOffsetDir = direction.xDir;
            attachInfo.xDir = direction.xDir;
            attachInfo.yOffsetDir = direction.yDir;
            attachInfo.yDir = direction.yDir;

            // For a point that is not positive, yDir is reversed so that "outward" points away
            // from the baseline on the other side.
            if (!pointView._isPositive())
            {
                attachInfo.yDir = direction.yDir.reverse();
            }

            // When yDir crossed with xDir is negative, xDir is reversed to restore the sign. A y
            // flip alone changes the sign of the cross product, so reversing yDir for a negative
            // point normally reverses xDir as well.
            if (attachInfo.yDir.cross(attachInfo.xDir) < 0)
            {
                attachInfo.xDir = attachInfo.xDir.reverse();
            }

            var boundRectangle = pointView._boundRectangle();
            // Without bounds there is nothing to anchor to, so no info is returned even though the
            // directions were computed.
            if (boundRectangle == null)
            {
                return null;
            }

            attachInfo.point = boundRectangle.center.clone();

            // A hidden point, or Center placement, anchors at the middle of the bounds.
            if (!pointView._isVisible() || position == AnnotationPosition.Center)
            {
                return attachInfo;
            }

            // A yDir with any vertical component moves the anchor to a top or bottom edge;
            // otherwise it moves to a left or right edge. For example, with bounds top 10 and
            // bottom 50 and yDir (0,1), Inside gives y=10 and any other position gives y=50.
            if (attachInfo.yDir.Y != 0)
            {
                if (attachInfo.yDir.Y > 0)
                {
                    attachInfo.point.y = position == AnnotationPosition.Inside ? boundRectangle.top : boundRectangle.bottom;
                }
                else
                {
                    attachInfo.point.y = position == AnnotationPosition.Inside ? boundRectangle.bottom : boundRectangle.top;
                }
            }
            else if (attachInfo.yDir.X > 0)
            {
                attachInfo.point.x = position == AnnotationPosition.Inside ? boundRectangle.left : boundRectangle.right;
            }
            else
            {
                attachInfo.point.x = position == AnnotationPosition.Inside ? boundRectangle.right : boundRectangle.left;
            }

            return attachInfo;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// PointAttachInfo
    /// </summary>
    public class PointAttachInfo
    {
        /// <summary>
        /// PointAttachInfo构造方法
        /// </summary>
        /// <param name="point">point</param>
        /// <param name="xDir">xDir</param>
        /// <param name="yDir">yDir</param>
        /// <param name="xOffsetDir">xOffsetDir</param>
        /// <param name="yOffsetDir">yOffsetDir</param>
        public PointAttachInfo(
            IPoint point,
            Vector xDir,
            Vector yDir,
            Vector xOffsetDir,
            Vector yOffsetDir
        )
        {
            this.point = point;
            this.xDir = xDir;
            this.yDir = yDir;
            this.xOffsetDir = xOffsetDir;
            this.yOffsetDir = yOffsetDir;
        }

        private IPoint _point;
        /// <summary>
        /// point
        /// </summary>
        public IPoint point
        {
            get => _point;
            set => _point = value;
        }

        private Vector _xDir;
        /// <summary>
        /// xDir
        /// </summary>
        public Vector xDir
        {
            get => _xDir;
            set => _xDir = value;
        }

        private Vector _yDir;
        /// <summary>
        /// yDir
        /// </summary>
        public Vector yDir
        {
            get => _yDir;
            set => _yDir = value;
        }

        private Vector _xOffsetDir;
        /// <summary>
        /// xOffsetDir
        /// </summary>
        public Vector xOffsetDir
        {
            get => _xOffsetDir;
            set => _xOffsetDir = value;
        }

        private Vector _yOffsetDir;
        /// <summary>
        /// yOffsetDir
        /// </summary>
        public Vector yOffsetDir
        {
            get => _yOffsetDir;
            set => _yOffsetDir = value;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _SimplePointAttachmentAgent
    /// </summary>
    public class _SimplePointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The anchor point, copied with clone in the constructor, or null when no point was given.
        /// </summary>
        private readonly IPoint _point;

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // Every call returns a new info object with fixed horizontal and vertical directions,
            // whatever the queried object is.
            if (this._point != null)
            {
                return new PointAttachInfo(
                    this._point,
                    Vector.horizon(),
                    Vector.vertical(),
                    Vector.horizon(),
                    Vector.vertical()
                );
            }

            return null;
        }

        /// <param name="point">point</param>
        public _SimplePointAttachmentAgent(IPoint point)
        {
            // The point is cloned when it is given, and a null point leaves the agent returning
            // null for every query.
            if (point != null)
            {
                this._point = point.clone();
            }
            else
            {
                this._point = null;
            }
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// ProxyAttachmentAgentManager
    /// </summary>
    public class ProxyAttachmentAgentManager : IAttachmentAgentManager
    {
        /// <summary>
        /// The wrapped manager, which answers every query for this proxy.
        /// </summary>
        private readonly AttachmentAgentManager _attachmentAgentManager;

        /// <summary>
        /// ProxyAttachmentAgentManager构造方法
        /// </summary>
        /// <param name="attachmentAgentManager">attachmentAgentManager</param>
        /// <param name="proxy">queryInterface</param>
        public ProxyAttachmentAgentManager(AttachmentAgentManager attachmentAgentManager, IQueryInterface proxy)
        {
            this._attachmentAgentManager = attachmentAgentManager;
            // The proxy is added once, at construction, to each non-null agent of the wrapped
            // manager. A null proxy leaves the agents unchanged.
            if (proxy != null)
            {
                foreach (var attachmentAgent in this._attachmentAgentManager._attachmentAgents())
                {
                    if (attachmentAgent != null)
                    {
                        attachmentAgent._addProxy(proxy);
                    }
                }
            }
        }

        /// <param name="type">type</param>
        /// <param name="obj">obj</param>
        public IAttachmentAgent _queryAttachmentAgent(string type, IQueryInterface obj)
        {
            // With no wrapped manager there is no agent to return, so the query yields null.
            if (this._attachmentAgentManager != null)
            {
                return this._attachmentAgentManager._queryAttachmentAgent(type, obj);
            }

            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CartesianPointViewRectangleAttachmentAgent
    /// </summary>
    public class _CartesianPointViewRectangleAttachmentAgent : _RectAttachmentAgent
    {
        /// <summary>
        /// The point view passed in by the constructor and read through _pointView by subclasses.
        /// </summary>
        private readonly ICartesianPointView _cartesianPointView;

        protected ICartesianPointView _pointView()
        {
            return this._cartesianPointView;
        }

        /// <summary>
        /// This base version always returns null; the symbol subclass overrides it to compute a
        /// rectangle.
        /// </summary>
        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            return null;
        }

        /// <param name="pointView">point view</param>
        public _CartesianPointViewRectangleAttachmentAgent(
            ICartesianPointView pointView
        )
        {
            this._cartesianPointView = pointView;
        }

        /// <param name="overlayItemView">overlay item</param>
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // As in the point agent, the attached overlay is appended to the point view's overlay
            // list.
            this._pointView()._overlayItemViews().push(overlayItemView);
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CartesianSymbolPointViewRectangleAttachmentAgent
    /// </summary>
    public class _CartesianSymbolPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent
    {
        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            // Each call recomputes from the point view's current bounds and group directions.
            return this._rectAttachmentInfo(_pointView());
        }

        private _RectangleAttachInfo _rectAttachmentInfo(ICartesianPointView pointView)
        {
            var direction = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
            Vector xHorizon = direction.xDir;
            Vector yVertical = direction.yDir;
            IRectangle boundRectangle = pointView._boundRectangle();

            if (boundRectangle == null)
            {
                return null;
            }

            // A zero or negative width or height is raised to 0.00001 before the rotated rectangle
            // is built. Note that this writes to the rectangle object returned by _boundRectangle.
            if (boundRectangle.width <= 0)
            {
                boundRectangle.width = 0.00001;
            }

            if (boundRectangle.height <= 0)
            {
                boundRectangle.height = 0.00001;
            }

            // The rotated rectangle comes from the group's x and y directions, and the automatic
            // directions are then taken from the point view itself.
            var attachInfo = AnnotationLib._getRotateRectangleFromRectAndDir(xHorizon, yVertical, boundRectangle);
            var inverseDirection = AnnotationLib._PointAutoDirectionBuilder(pointView);
            attachInfo.AutoXDir = inverseDirection.xDir;
            attachInfo.AutoYDir = inverseDirection.yDir;
            return attachInfo;
        }

        /// <summary>
        /// Same rule as the auto-point agent: a null position counts as not automatic.
        /// </summary>
        private bool _isAutoPointAttachment(IAnnotationPosition obj)
        {
            if (obj != null)
            {
                return obj.placement == Placement.Auto;
            }

            return false;
        }

        public override bool _filter(IQueryInterface obj)
        {
            var annotationPosition = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
            // This is the complement of the auto-point agent's filter, so objects with no
            // annotation position are accepted here.
            return !_isAutoPointAttachment(annotationPosition);
        }

        /// <param name="pointView">point view</param>
        public _CartesianSymbolPointViewRectangleAttachmentAgent(
            ISymbolCartesianPointView pointView
        ) : base(pointView)
        { }
    }
}
