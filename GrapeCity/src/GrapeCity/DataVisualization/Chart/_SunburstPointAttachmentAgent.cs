/*
 * Computes the attachment anchor and direction vectors for a data label on one sunburst segment.
 * pointAttachmentInfo takes the position from the queried IAnnotationPosition, and _getPointInfo
 * places the anchor at the segment's mid-angle on its middle, inner or outer radius. The anchor is
 * computed directly from the view's center and the polar angle rather than through a shape helper.
 * No _filter override is declared here.
 */
using System;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _SunburstPointAttachmentAgent.
    /// Implements the <see cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    /// </summary>
    /// <seealso cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    public class _SunburstPointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The sunburst point view
        /// </summary>
        private readonly ISunburstPointView pointView;
        /// <summary>
        /// The view
        /// </summary>
        /// <returns>ISunburstPointView.</returns>
        protected ISunburstPointView _view()
        {
            return this.pointView;
        }

        /// <summary>
        /// Points the attachment information.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>PointAttachInfo.</returns>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // An object that yields no IAnnotationPosition gets null.
            IAnnotationPosition annotationPosition = (this._queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition);
            if (annotationPosition != null)
            {
                return this._getPointInfo(this._view(), annotationPosition.position);
            }
            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="_SunburstPointAttachmentAgent" /> class.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        public _SunburstPointAttachmentAgent(ISunburstPointView pointView)
        {
            this.pointView = pointView;
        }

        /// <summary>
        /// Gets the point attach information.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="position">The position.</param>
        /// <returns>PointAttachInfo.</returns>
        protected PointAttachInfo _getPointInfo(ISunburstPointView view, AnnotationPosition position)
        {
            switch (position)
            {
                case AnnotationPosition.Center:
                    double startAngle = view._getStartAngle() + view._getSweep() / 2;
                    // This is the middle of the ring: inner 50 and outer 110 give 50 + 60 / 2 =
                    // 80.
                    double radius = view._getInnerRadius() + ((view._getRadius() - view._getInnerRadius()) / 2);
                    // Converts polar to Cartesian about the center: center (200, 150), mid-angle 0
                    // and radius 80 give (280, 150).
                    Point point = new Point(view._getCenter().x + (Math.cos(startAngle) * radius), view._getCenter().y + (Math.sin(new double?(startAngle)) * radius));
                    Vector vector = new Vector(Math.cos(startAngle), Math.sin(new double?(startAngle)));
                    // vector is the outward radial direction and vector2 is the tangent a quarter
                    // turn ahead. At angle 0 they are (1, 0) and about (0, 1).
                    Vector vector2 = new Vector(Math.cos(startAngle + Math.PI / 2), Math.sin(new double?(startAngle + Math.PI / 2)));
                    // The tangent comes before the radial vector, and this pair is repeated in
                    // both pairs of direction slots.
                    return new PointAttachInfo(point, vector2, vector, vector2, vector);
                case AnnotationPosition.Inside:
                    double startAngleS = view._getStartAngle() + view._getSweep() / 2;
                    // Inside uses the inner radius, so the anchor sits on the segment's inner arc.
                    double radiusS = view._getInnerRadius();
                    Point pointS = new Point(view._getCenter().x + (Math.cos(startAngleS) * radiusS), view._getCenter().y + (Math.sin(new double?(startAngleS)) * radiusS));
                    Vector vectorS = new Vector(Math.cos(startAngleS), Math.sin(new double?(startAngleS)));
                    Vector vector2S = new Vector(Math.cos(startAngleS + Math.PI / 2), Math.sin(new double?(startAngleS + Math.PI / 2)));
                    return new PointAttachInfo(pointS, vector2S, vectorS, vector2S, vectorS);
                // Any other position uses the outer radius. The vectors are built the same way in
                // all three cases; only the radius changes.
                default:
                    double radiusC = view._getRadius();
                    double startAngleC = view._getStartAngle() + view._getSweep() / 2;
                    Point pointC = new Point(view._getCenter().x + (Math.cos(startAngleC) * radiusC), view._getCenter().y + (Math.sin(new double?(startAngleC)) * radiusC));
                    Vector vectorC = new Vector(Math.cos(startAngleC), Math.sin(new double?(startAngleC)));
                    Vector vector2C = new Vector(Math.cos(startAngleC + Math.PI / 2), Math.sin(new double?(startAngleC + Math.PI / 2)));
                    return new PointAttachInfo(pointC, vector2C, vectorC, vector2C, vectorC);
            }            
        }
    }
}
