/*
 * Finds where a connector meets a label's box when placement is measured against a radial angle
 * instead of the screen axes. The signed placements become a direction built from the radial unit
 * vector, its normal, or their sum. A segment is cast from the box centre along that direction, or
 * along its reverse for labels not Inside. Its first crossing with a box edge is snapped to a
 * reference point and mapped through the matrix.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialHorizontalLabelJunctionLayouter : IJunctionLayouter
    {
        private readonly IRotatableLabelShapePrototype shape;

        public _BELROVANRadialHorizontalLabelJunctionLayouter(IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this.shape = shape;
        }

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var rotated = false;
            double radialAngle = 0.0, xPosition = 0.0, yPosition = 0.0;
            if (info is _BELROVANPointAttachmenInfo)
            {
                _BELROVANPointAttachmenInfo attachInfo = info as _BELROVANPointAttachmenInfo;
                rotated = attachInfo.swapped;
                radialAngle = attachInfo.radialAngle;
                xPosition = attachInfo.xposition;
                yPosition = attachInfo.yposition;
            }
            IRectangle rectangle = this.shape.Box();
            if (xPosition == 0.0 && yPosition == 0.0)
                return _MatrixUtility._transformPoint(matrix, rectangle.center);

            // When swapped, x measures across the radius and y measures along it.
            double crossPosition = rotated ? xPosition : yPosition;
            double alongPosition = rotated ? yPosition : xPosition;
            Vector direction;
            if (crossPosition == 0.0)
            {
                direction = new Vector(Math.cos(radialAngle), Math.sin(radialAngle));
                if (alongPosition < 0.0)
                    direction = direction.reverse();
            }
            else
            {
                // The normal is the radial direction turned a quarter turn. With both placements
                // set, the sum points diagonally: angle 0, along 1 and cross 1 give (1, 1).
                var normal = new Vector(Math.cos(radialAngle + Math.PI / 2), Math.sin(radialAngle + Math.PI / 2));
                if (crossPosition < 0.0)
                    normal = normal.reverse();
                if (alongPosition == 0.0)
                {
                    direction = normal;
                }
                else
                {
                    var radial = new Vector(Math.cos(radialAngle), Math.sin(radialAngle));
                    if (alongPosition < 0.0)
                        radial = radial.reverse();
                    direction = new Vector(radial.X + normal.X, radial.Y + normal.Y);
                }
            }

            // Labels not Inside use the opposite direction. With angle 0, along 1 and cross 0, the
            // direction (1, 0) reverses to (-1, 0), so the crossing lies on the left edge.
            Vector offset = this.shape._position() == BELROVANPosition.Inside ? direction : direction.reverse();
            List<IPoint> rectangleBoxPoints = this.getBoxPoints(rectangle);
            IPoint center = rectangle.center;
            double squaredDiagonal = rectangle.width * rectangle.width + rectangle.height * rectangle.height;
            // Stretching by the squared diagonal sets a far end for the segment cast from the
            // centre.
            offset = offset.scalar(squaredDiagonal);
            IPoint point1 = new Point(center.x + offset.X, center.y + offset.Y);
            IPoint point2 = null;
            var i = 0;
            while (i < 4)
            {
                // Only the first four points, the corners, form edges, and the modulo wraps the
                // last corner back to the first. The loop stops at the first edge the segment
                // crosses.
                var nextIndex = (i + 1) % 4;
                point2 = _ShapeUtil.getSegmentsIntersection(rectangleBoxPoints[i], rectangleBoxPoints[nextIndex], point1, center);
                if (point2 != null)
                    break;
                i++;
            }

            // The crossing and the box's corner and mid-edge points go to nearestPoint, which
            // chooses the returned point.
            IPoint nearestPoint =  _ShapeUtil.nearestPoint(point2, rectangleBoxPoints);
            return _MatrixUtility._transformPoint(matrix, nearestPoint);
        }

        /// <summary>
        /// The corners come first, in order around the box, for the edge loop; the later entries
        /// add mid-edge points for snapping.
        /// </summary>
        private List<IPoint> getBoxPoints(IRectangle rect)
        {
            var pointList = new List<IPoint>();
            pointList.Add(new Point(rect.left, rect.top));
            pointList.Add(new Point(rect.right, rect.top));
            pointList.Add(new Point(rect.right, rect.bottom));
            pointList.Add(new Point(rect.left, rect.bottom));
            pointList.Add(new Point(rect.left + rect.width / 2.0, rect.top));
            pointList.Add(new Point(rect.left, rect.top + rect.height / 2.0));
            pointList.Add(new Point(rect.right, rect.top + rect.height / 2.0));
            pointList.Add(new Point(rect.left, rect.bottom));
            pointList.Add(new Point(rect.left + rect.width / 2.0, rect.bottom));
            return pointList;
        }
    }
}
