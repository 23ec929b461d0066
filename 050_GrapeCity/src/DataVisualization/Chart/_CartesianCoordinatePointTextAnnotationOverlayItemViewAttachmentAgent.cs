/*
 * Works out where a text annotation attaches, as a rectangle. The inner box is the host's
 * positioned text shape. The outer box grows that shape, in the text's own rotated frame, so it
 * also covers the vertices of the host's grouped views. When a layouter object asks for attachment
 * info, both boxes are handed to it and the corners of the rectangle it returns are passed back.
 * When a grouped text view is attached, it is forwarded to the host.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent : _RectAttachmentAgent {

        private readonly ITextXyCoordinateValueCartesianAnnotationOverlayItemView _host;

        private readonly List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> _groupedViews;

        public override string _type() {
            return "rectangle";
        }

        /// <summary>
        /// Recomputed on every call from the host's current inner shape and its current grouped
        /// views.
        /// </summary>
        private _RectangleShape _getOutterBox() {
            return _calcOutterBox(this._getInnerBox(), _host._getGroupedViews().slice());
        }

        private _RectangleShape _getInnerBox() {
            return _host._positionTextAnnotation()._toShape();
        }

        /// <summary>
        /// Returns null unless obj is non-null, exposes IInnerAndOutterRotateRectLayouter, and the
        /// host yields an inner box; the layouter then picks the final rectangle from the inner and
        /// outer boxes.
        /// </summary>
        public override _RectangleAttachInfo rectAttachmentInfo(
            IQueryInterface obj
        ) {
            if (obj != null) {
                var layouter = _queryInterface(obj, "IInnerAndOutterRotateRectLayouter") as IInnerAndOutterRotateRectLayouter;
                if (layouter != null) {
                    _RectangleShape inner = this._getInnerBox();
                    if (inner != null) {
                        _RectangleShape rect = layouter.layoutWithInnerAndOutterRotateRect(inner, this._getOutterBox());
                        return new _RectangleAttachInfo {
                            leftTop = rect.leftTop,
                            leftBottom = rect.leftBottom,
                            rightTop = rect.rightTop,
                            rightBottom = rect.rightBottom,
                        };
                    }
                }
            }
            return null;
        }

        public _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent(ITextXyCoordinateValueCartesianAnnotationOverlayItemView host) {
            _host = host;
            // Copies the grouped views once here; the outer box reads the host's current grouped
            // views each time it is computed.
            _groupedViews = host._getGroupedViews().slice();
        }

        /// <summary>
        /// Any other kind of overlay item view is ignored here.
        /// </summary>
        public override void _onAttached(IOverlayItemView overlayItemView) {
            if (overlayItemView is _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView) {
                _host._attach(overlayItemView as _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView);
            }
        }

        /// <summary>
        /// With no grouped views the inner box is returned unchanged. Otherwise every point is
        /// rotated by the negative of the inner angle so the inner box lies axis-aligned. Their
        /// bounding box is taken and its center is rotated back, giving a box at the inner angle
        /// that covers all points. Example at angle 0: an inner box spanning x 0..10 and y 0..4,
        /// plus a vertex at (15, 2), gives width 15, height 4 and center (7.5, 2).
        /// </summary>
        public static _RectangleShape _calcOutterBox(_RectangleShape inner, List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> group) {

            List<double> xs, ys;

            if (group.Count != 0) {
                double degree = -inner.angle;
                IMatrix matrix = new Matrix();
                matrix.rotate(degree);

                xs = new List<double> {inner.leftTop.x, inner.rightTop.x, inner.leftBottom.x, inner.rightBottom.x};
                ys = new List<double> {inner.leftTop.y, inner.rightTop.y, inner.leftBottom.y, inner.rightBottom.y};

                foreach (var item in group) {
                    // Views that do not expose IVertexes add no points.
                    var vertexes = item.queryInterface("IVertexes") as IVertexes;
                    if (vertexes == null) {
                        continue;
                    }
                    xs.push(vertexes._xs().toArray());
                    ys.push(vertexes._ys().toArray());
                }

                var ___log = _MatrixUtility._transformCurve(matrix, xs, ys);

                xs = ___log._xs;
                ys = ___log._ys;

                var minX = Math.min(xs.toArray());
                var minY = Math.min(ys.toArray());
                var width = Math.max(xs.toArray()) - minX;
                var height = Math.max(ys.toArray()) - minY;

                IPoint center = new Point(minX + width / 2, minY + height / 2);
                matrix.reset();
                matrix.rotate(-degree);
                center = _MatrixUtility._transformPoint(matrix, center);

                return new _RectangleShape(center.x, center.y, width, height, inner.angle);
            }
            return inner;
        }
    }

}
