/*
 * Supplies rectangle attachment info for overlay items placed around a text point view. The inner
 * rectangle is the point view's rectangle, with any zero width or height widened to 0.0001. The
 * outer rectangle has the same angle and is grown to cover the vertices of each overlay item view
 * exposing IVertexes; its bounds are measured in the rectangle's own unrotated frame. A layouter
 * taken from the queried object combines the two rectangles into the returned corners. Attached
 * overlay views are recorded on the point view rather than in this agent's list.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

#nullable enable

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class _TextPointViewRectangleOverlayItemViewAttachmentAgent : _RectAttachmentAgent
    {
        private readonly List<IOverlayItemView> _overlayItemViews = [];

        private readonly _TextCartesianPointView _pointView;

        public override string _type()
        {
            return "rectangle";
        }

        private _RectangleShape _rotateRectByOverlayItemView()
        {
            var boundingRect = _rectFromBoundingRect();
            // With no overlay views, the outer rectangle equals the inner one.
            if (_overlayItemViews.Count == 0)
            {
                return boundingRect;
            }

            // Rotating by the negated angle undoes the rectangle's rotation, so its corners and
            // the vertices become axis-aligned bounds; for example, an angle of 30 turns every
            // point by -30.
            var angle = -boundingRect.angle;
            var matrix = new Matrix(null);
            matrix.rotate(angle, null);

            // Seeding with the four corners keeps the outer rectangle from ever being smaller than
            // the inner one.
            var xs = new List<double>() { boundingRect.leftTop.x, boundingRect.rightTop.x, boundingRect.leftBottom.x, boundingRect.rightBottom.x };
            var ys = new List<double>() { boundingRect.leftTop.y, boundingRect.rightTop.y, boundingRect.leftBottom.y, boundingRect.rightBottom.y };

            using (var enumerator = _overlayItemViews.GetEnumerator())
            {
                while (true)
                {
                    if (enumerator.MoveNext())
                    {
                        var overlayItemView = enumerator.Current;
                        var vertexesView = overlayItemView.queryInterface("IVertexes") as IVertexes;
                        // Views without vertexes add nothing to the bounds.
                        if (vertexesView == null)
                        {
                            continue;
                        }

                        xs.push(vertexesView._xs().toArray());
                        ys.push(vertexesView._ys().toArray());
                    }
                    else
                    {
                        break;
                    }
                }
            }

            var polyLine = _MatrixUtility._transformCurve(matrix, xs, ys);

            // The min and max of the transformed coordinates give the width and height in the
            // unrotated frame.
            xs = polyLine.InterpolatedXs;
            ys = polyLine.InterpolatedYs;
            var minX = Math.min(xs.toArray());
            var minY = Math.min(ys.toArray());
            var width = Math.max(xs.toArray()) - minX;
            var height = Math.max(ys.toArray()) - minY;
            var center = new Point(minX + width / 2, minY + height / 2) as IPoint;
            // Only the center is rotated back by the original angle, because width and height do
            // not change under rotation.
            matrix.reset();
            matrix.rotate(-angle, null);

            center = _MatrixUtility._transformPoint(matrix, center, null);

            return new _RectangleShape(center.x, center.y, width, height, boundingRect.angle);
        }

        private _RectangleShape _rectFromBoundingRect()
        {
            var boundingRect = _pointView._rectangle().clone();
            // Zero extents are widened so that a point without extent still produces a rectangle
            // with nonzero size.
            if (boundingRect.width == 0)
            {
                boundingRect.width = 0.0001;
            }
            if (boundingRect.height == 0)
            {
                boundingRect.height = 0.0001;
            }

            return _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(boundingRect);
        }

        public override _RectangleAttachInfo? rectAttachmentInfo(IQueryInterface? obj)
        {
            // Returns null when there is no object or when it does not expose the layouter
            // interface.
            if (obj == null)
            {
                return null;
            }
            var layouter = _queryInterface(obj, "IInnerAndOutterRotateRectLayouter") as IInnerAndOutterRotateRectLayouter;
            if (layouter == null)
            {
                return null;
            }

            // The inner rectangle comes from the point view alone, and the outer one adds the
            // overlay vertices.
            var rect = layouter.layoutWithInnerAndOutterRotateRect(_rectFromBoundingRect(), _rotateRectByOverlayItemView());
            return new _RectangleAttachInfo()
            {
                leftTop = rect.leftTop,
                leftBottom = rect.leftBottom,
                rightTop = rect.rightTop,
                rightBottom = rect.rightBottom
            };
        }

        public _TextPointViewRectangleOverlayItemViewAttachmentAgent(_TextCartesianPointView pointView, List<IOverlayItemView> overlayItemViews)
        {
            _pointView = pointView;
            // Adds the given views' elements into the agent's own list.
            _overlayItemViews.push(overlayItemViews.toArray());
        }



        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // Appends to the point view's list, not to _overlayItemViews, so the outer rectangle
            // of this agent does not change.
            _pointView._overlayItemViews().push(overlayItemView);
        }
    }


    /** @ignore */
    public class _RectangleAttachInfo: _RotateRectangle
    {
#pragma warning disable IDE1006 // 命名样式
        private Vector _autoXDir;
        private Vector _autoYDir;

        public Vector AutoXDir { get => _autoXDir; set => _autoXDir = value; }
        public Vector AutoYDir { get => _autoYDir; set => _autoYDir = value; }
#pragma warning restore IDE1006 // 命名样式
    }

    /** @ignore */
    public class _RotateRectangle
    {
        private IPoint _leftTop;
        private IPoint _rightTop;
        private IPoint _rightBottom;
        private IPoint _leftBottom;


        /// <summary>
        /// The corners remain null until a caller sets them, as rectAttachmentInfo does.
        /// </summary>
        public _RotateRectangle()
        {
            leftTop = null;
            rightTop = null;
            rightBottom = null;
            leftBottom = null;
        }

#pragma warning disable IDE1006 // 命名样式
        public IPoint leftTop { get => _leftTop; set => _leftTop = value; }
        public IPoint rightTop { get => _rightTop; set => _rightTop = value; }
        public IPoint rightBottom { get => _rightBottom; set => _rightBottom = value; }
        public IPoint leftBottom { get => _leftBottom; set => _leftBottom = value; }
#pragma warning restore IDE1006 // 命名样式
    }
}
