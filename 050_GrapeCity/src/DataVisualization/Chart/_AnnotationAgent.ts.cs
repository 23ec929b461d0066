/*
 * Computes where an annotation attaches to a rectangular point view in a Cartesian plot, and which
 * way it faces. _filter turns down plots whose axis mode is polygonal or radial.
 * pointAttachmentInfo asks the object for an IAnnotationPosition and passes its placement and
 * position to _attach, which picks an anchor point on the point's rectangle. Objects that expose
 * no annotation position get null.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>Represents the default rectangle-view attachment agent</summary>
    public class _CartesianRectangleViewPointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// Set once in the constructor; every attachment this agent computes is based on this view.
        /// </summary>
        private readonly ICartesianPointView _cartesianPointView;

        /// <summary>
        /// Gets the point view this agent handled
        /// </summary>
        /// <returns>The point view this agent is charge of.</returns>
        protected ICartesianPointView _pointView()
        {
            return _cartesianPointView;
        }

        // override
        /// <summary>Filter whether an object can be attached.</summary>
        /// <param name="obj">the query interface object.</param>
        /// <returns>Whether the object can be attached.</returns>
        public override bool _filter(IQueryInterface obj)
        {
            // The axis mode is reached by walking up from the point to its series, group, plot and
            // plot definition.
            var mode = _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            switch (mode)
            {
                case AxisMode.Polygonal:
                case AxisMode.Radial:
                    return false;
            }
            return true;
        }

        // override
        /// <summary>Calculate the point of attachment and the direction of the attachment.</summary>
        /// <param name="obj">the query interface object.</param>
        /// <returns>The attachment info, or null if the object has no annotation position.</returns>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {

            // The object is queried by name, so any IQueryInterface that answers
            // "IAnnotationPosition" can be attached, not just one type.
            var t = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if (t != null)
            {
                return _attach(_pointView(), t.placement, t.position);
            }
            return null;
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="pointView">The point view this agent handles.</param>
        public _CartesianRectangleViewPointAttachmentAgent(ICartesianPointView pointView)
        {
            _cartesianPointView = pointView;
        }


        private PointAttachInfo _attach(ICartesianPointView pointView, Placement placement, AnnotationPosition position)
        {
            // Directions suggested by the point itself take precedence, and the group's X/Y
            // directions serve as the fallback for any axis left null.
            var autoDir = AnnotationLib._PointAutoDirectionBuilder(pointView);
            var dir = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView());

            var rect = pointView._rectangle();

            // A hidden point shrinks to a zero-size rectangle at its center, so all four anchor
            // candidates coincide and the annotation stays at that spot.
            if (!pointView._isVisible())
            {
                rect = new Rect(rect.center.x, rect.center.y, 0, 0);
            }

            // The candidate anchors are the midpoints of the top, bottom, left and right edges;
            // for a rect at left 10, top 20, 40 wide and 30 high they are (30,20), (30,50),
            // (10,35) and (50,35).
            var points = new List<IPoint>
            {
                new Point(rect.left+rect.width/2.0,rect.top),
                new Point(rect.left+rect.width/2.0,rect.bottom),
                new Point(rect.left,rect.top+rect.height/2.0),
                new Point(rect.right,rect.top+rect.height/2.0)
            };

            Vector xDir = null;
            Vector yDir = null;
            IPoint point;

            // Center position ignores placement and anchors at the rectangle's center, taking the
            // directions from the auto or group values.
            if (position == AnnotationPosition.Center)
            {
                xDir = autoDir.xDir ?? dir.xDir;
                yDir = autoDir.yDir ?? dir.yDir;
                point = rect.center;
            }
            else
            {
                // Each fixed placement sets yDir as the side to move toward and xDir as the
                // direction along it.
                switch (placement)
                {
                    case Placement.Auto:
                        xDir = autoDir.xDir ?? dir.xDir;
                        yDir = autoDir.yDir ?? dir.yDir;
                        break;
                    case Placement.Left:
                        yDir = new Vector(-1.0, 0d);
                        xDir = Vector.vertical();
                        break;
                    case Placement.Top:
                        yDir = Vector.vertical();
                        xDir = Vector.horizon();
                        break;
                    case Placement.Right:
                        yDir = Vector.horizon();
                        xDir = new Vector(0d, 1.0);
                        break;
                    case Placement.Bottom:
                        yDir = new Vector(0d, 1.0);
                        xDir = new Vector(-1.0, 0d);
                        break;
                }
                // Vector.farthestPoint chooses among the four edge midpoints using yDir.
                point = Vector.farthestPoint(points, yDir).point();
            }
            // Besides the chosen anchor and directions, the group's own X/Y directions are
            // returned too.
            return new PointAttachInfo(point, xDir, yDir, dir.xDir, dir.yDir);
        }
    }
}
