/*
 * Chooses where a label's connector meets its shape. Each layouter starts from the shape's box.
 * For Outside labels it uses the box center. For any other position it transforms four edge
 * candidates by the matrix and picks the one farthest along the point's y direction, reversed
 * unless the position is Inside. The bubble variant also records which candidate won, so the
 * bubble draws its pointer on that side.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MultiFunctionalBubbleJunctionLayouter : IJunctionLayouter
    {
        private readonly IMultiFunctionalDataLabelOption _option;
        private readonly _BubbleLabel _shape;

        public _MultiFunctionalBubbleJunctionLayouter(IMultiFunctionalDataLabelOption option, _BubbleLabel shape)
        {
            _option = option;
            this._shape = shape;
        }

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = this._shape.Box();
            List<IPoint> targetPoints = default;
            var position = _option.position;
            switch (position)
            {
                // Outside labels connect at the center, and the bubble pointer is forced to
                // Bottom.
                case AnnotationPosition.Outside:
                    {
                        this._shape._setPointerType(BubblePointerType.Bottom);
                        return _MatrixUtility._transformPoint(matrix, box.center);
                    }

                default:
                    targetPoints = _MatrixUtility._transformPoints(matrix, this._getPointerPoints(box));
                    break;
            }

            if (position == AnnotationPosition.Inside)
            {
                return this._assignTargetPoint(targetPoints, info.yDir).point();
            }

            return this._assignTargetPoint(targetPoints, info.yDir.reverse()).point();
        }

        /// <summary>
        /// Index order is 0 bottom middle, 1 top middle, 2 left middle, 3 right middle. The bottom
        /// and right candidates are pushed out by the pointer height, and the winning index is what
        /// _setPointerTypeWithIndex receives.
        /// </summary>
        private List<IPoint> _getPointerPoints(IRectangle t)
        {
            double py = this._shape.pointerSize.height;
            return new List<IPoint>()
            {
                new Point(t.left+t.width/2,t.bottom+py),
                new Point(t.left+t.width/2,t.top),
                new Point(t.left,t.top+t.height/2),
                new Point(t.right+py,t.top+t.height/2),
            };
        }

        /// <summary>
        /// Returns the candidate with the largest dot product against the direction. For example,
        /// with direction (0,1) and points (5,12), (5,0), (0,6) and (10,6), the dots are 12, 0, 6
        /// and 6, so index 0 wins. The strict comparison keeps the earliest index on ties. Starting
        /// from double.MinValue lets the first candidate win even when every dot is negative.
        /// </summary>
        private Vector _assignTargetPoint(List<IPoint> targetPoints, Vector directionVector)
        {
            double dist = double.MinValue;
            Vector res = new Vector(0, 0);
            int nearestIndex = 0;
            for (int i = 0; i < targetPoints.Count; i++)
            {
                var p = targetPoints[i];
                var newDist = directionVector.dot(new Vector(p.x, p.y));
                if (newDist > dist)
                {
                    nearestIndex = i;
                    dist = newDist;
                    res.X = p.x;
                    res.Y = p.y;
                }
            }
            // This runs even for an empty list, in which case index 0 is set and (0,0) is
            // returned.
            this._shape._setPointerTypeWithIndex(nearestIndex);
            return res;
        }

    }


    public class _MultiFunctionalJunctionLayouter : IJunctionLayouter
    {
        private readonly IMultiFunctionalDataLabelOption _option;
        private readonly _LabelShape _shape;

        public _MultiFunctionalJunctionLayouter(IMultiFunctionalDataLabelOption option, _LabelShape shape)
        {
            _option = option;
            this._shape = shape;
        }

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var box = this._shape.Box();
            List<IPoint> targetPoints = default;
            var position = _option.position;
            switch (position)
            {
                case AnnotationPosition.Outside:
                    {
                        return _MatrixUtility._transformPoint(matrix, box.center);
                    }

                default:
                    targetPoints = _MatrixUtility._transformPoints(matrix, this._getPointerPoints(box));
                    break;
            }

            if (position == AnnotationPosition.Inside)
            {
                return Vector.farthestPoint(targetPoints, info.yDir).point();
            }

            return Vector.farthestPoint(targetPoints, info.yDir.reverse()).point();
        }

        /// <summary>
        /// Candidates are the midpoints of the top, left, right and bottom edges, with no pointer
        /// offset added.
        /// </summary>
        private List<IPoint> _getPointerPoints(IRectangle t)
        {
            return new List<IPoint>()
            {
                new Point(t.left+t.width/2,t.top),
                new Point(t.left,t.top+t.height/2),
                new Point(t.right,t.top+t.height/2),
                new Point(t.left+t.width/2,t.bottom),
            };
        }
    }
}
