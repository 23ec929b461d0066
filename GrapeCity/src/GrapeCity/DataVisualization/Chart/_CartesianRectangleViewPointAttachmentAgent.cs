/*
 * Computes where an annotation, such as a data label, attaches to a rectangular cartesian point
 * and which directions it is laid out along. The plot engine calls _filter to decide whether this
 * agent applies, then pointAttachmentInfo, which reads placement and position from the queried
 * object and passes them to _calcPointAttachment together with the point view given at
 * construction. The result carries an anchor point, the chosen x and y directions, and the group's
 * own directions.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <para>
    ///     The cartesian rectangle view point attachment agent.
    /// </para>
    /// </summary>
    public class _CartesianRectangleViewPointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// Point view set by the constructor; every calculation in this agent reads from it.
        /// </summary>
        private readonly ICartesianPointView _baseView;
        protected ICartesianPointView _pointView()
        {
            return this._baseView;
        }

        public override bool _filter(IQueryInterface obj)
        {
            // Walks up from the point through series, group and plot to the plot definition to
            // read the axis mode.
            var mode = this._pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (mode == AxisMode.Polygonal) return false;
            if (mode == AxisMode.Radial) return false;

            return true;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // Objects that do not expose IAnnotationPosition get no attachment info, so null is
            // returned.
            if (_queryInterface(obj, "IAnnotationPosition") is IAnnotationPosition position)
            {
                return this._calcPointAttachment(this._pointView(), position.placement, position.position);
            }

            return null;
        }

        /// <summary>
        /// <para>
        ///     The constructor.
        /// </para>
        /// </summary>
        /// <param name="pointView">
        ///     The bar point view.
        /// </param>
        public _CartesianRectangleViewPointAttachmentAgent(ICartesianPointView pointView)
        {
            this._baseView = pointView;
        }

        private PointAttachInfo _calcPointAttachment(ICartesianPointView pointView, Placement placement, AnnotationPosition position)
        {
            var chartingObject = pointView;
            var rect = chartingObject._rectangle();
            // A hidden point is collapsed to a zero-size rectangle at its center, so all four edge
            // midpoints coincide with the center.
            if (!chartingObject._isVisible())
            {
                rect = new Rect(rect.center.x, rect.center.y, 0, 0);
            }

            var autoXYDir = AnnotationLib._PointAutoDirectionBuilder(chartingObject);
            // The group's directions are the fallback whenever the automatic builder leaves a
            // direction null, and they are always returned as the last two values.
            var h = AnnotationLib._getXYDirection(chartingObject._getCartesianSeriesView()._getCartesianGroupView());
            Vector xDir = null;
            Vector yDir = null;

            // Top Bottom Left Right
            var placePoints = new List<IPoint>() {
                new Point(rect.left + rect.width / 2, rect.top),
                new Point(rect.left + rect.width / 2, rect.bottom),
                new Point(rect.left, rect.top + rect.height / 2),
                new Point(rect.right, rect.top + rect.height / 2),
            };
            var defaultPos = rect.center;

            // Inside ignores placement and anchors at the rectangle center.
            if (position == AnnotationPosition.Inside)
            {
                xDir = autoXYDir.xDir != null ? autoXYDir.xDir : h.xDir;
                yDir = autoXYDir.yDir != null ? autoXYDir.yDir : h.yDir;

                return new PointAttachInfo(defaultPos, xDir, yDir, h.xDir, h.yDir);
            }

            if (placement == Placement.Auto)
            {
                xDir = autoXYDir.xDir != null ? autoXYDir.xDir : h.xDir;
                yDir = autoXYDir.yDir != null ? autoXYDir.yDir : h.yDir;
            }

            // Each explicit placement sets yDir as the outward direction; Left, with yDir (-1, 0),
            // leads to the left-edge midpoint being chosen below.
            if (placement == Placement.Left)
            {
                yDir = new Vector(-1, 0);
                xDir = Vector.vertical();
            }

            if (placement == Placement.Top)
            {
                yDir = Vector.vertical();
                xDir = Vector.horizon();
            }

            if (placement == Placement.Right)
            {
                yDir = Vector.horizon();
                xDir = new Vector(0, 1);
            }

            if (placement == Placement.Bottom)
            {
                yDir = new Vector(0, 1);
                xDir = new Vector(-1, 0);
            }

            // Picks whichever of the top, bottom, left and right edge midpoints lies farthest
            // along yDir.
            defaultPos = Vector.farthestPoint(placePoints, yDir).point();

            return new PointAttachInfo(defaultPos, xDir, yDir, h.xDir, h.yDir);
        }
    }
}
