/*
 * Computes where a point-anchored text annotation attaches, as a rotated rectangle.
 * rectAttachmentInfo asks the queried object for an inner/outer rotated-rectangle layouter. It
 * passes that layouter the annotation's own shape and a box grown to cover the host's grouped
 * views, then copies out the four resulting corners. _calcOutterBox does the growing by bounding
 * every vertex in the annotation's rotated frame, and _onAttached hands grouped text point views
 * back to the host.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent : _RectAttachmentAgent
    {
        private readonly ITextXyCoordinateValueCartesianAnnotationOverlayItemView _host;
        private readonly List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> _groupedViews;

        public override string _type()
        {
            return (string)"rectangle";
        }
        /// <summary>
        /// Expands the annotation's own rectangle so it also encloses every grouped view that
        /// exposes vertexes.
        /// </summary>
        private _RectangleShape _positionTextAnnotationShape()
        {
            return (_RectangleShape)_calcOutterBox(this._outterBoxOfAnnotation(), _host._getGroupedViews());
        }
        private _RectangleShape _outterBoxOfAnnotation()
        {
            return (_RectangleShape)_host._positionTextAnnotation()._toShape();
        }

        /// <summary>
        /// Returns null when obj is null, when obj does not expose
        /// IInnerAndOutterRotateRectLayouter, or when the annotation has no shape; otherwise the
        /// layouter receives the annotation shape first and the expanded box second.
        /// </summary>
        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            if (obj == null)
            {
                return null;
            }
            IInnerAndOutterRotateRectLayouter innerAndOutterRotateRectLayouter = (object)_queryInterface(obj, (string)"IInnerAndOutterRotateRectLayouter") as IInnerAndOutterRotateRectLayouter;
            if (((object)innerAndOutterRotateRectLayouter != null))
            {
                var outterBox = this._outterBoxOfAnnotation();
                if (outterBox != null)
                {
                    var tp = innerAndOutterRotateRectLayouter.layoutWithInnerAndOutterRotateRect(outterBox, this._positionTextAnnotationShape());
                    return (_RectangleAttachInfo)new _RectangleAttachInfo()
                    {
                        leftTop = (IPoint)tp.leftTop,
                        leftBottom = (IPoint)tp.leftBottom,
                        rightTop = (IPoint)tp.rightTop,
                        rightBottom = (IPoint)tp.rightBottom
                    };
                }
            }
            return null;
        }
        public _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent(ITextXyCoordinateValueCartesianAnnotationOverlayItemView host)
        {
            this._host = host;
            // Copies the grouped views once here; the box computed later reads the host's live
            // list.
            this._groupedViews = host._getGroupedViews().slice<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView>();
        }

        /// <summary>
        /// Only _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView instances are
        /// forwarded to the host's _attach; any other view is ignored.
        /// </summary>
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            if (((object)overlayItemView is _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView))
            {
                this._host._attach((object)overlayItemView as _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView);
            }
        }
        /// <summary>
        /// Returns inner itself when group is empty. Otherwise it rotates every point by minus the
        /// inner angle so the inner rectangle becomes axis-aligned, takes their bounding box, and
        /// rotates that box's center back; the result keeps inner's angle.
        /// </summary>
        public static _RectangleShape _calcOutterBox(_RectangleShape inner, List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> group)
        {
            if (((group.Count == 0)))
            {
                return (_RectangleShape)inner;
            }
            var angleInRad = (double)-inner.angle;
            var m1 = (IMatrix)(new Matrix(null));
            m1.rotate((double)angleInRad, null);
            var xs = new List<double>() { inner.leftTop.x, inner.rightTop.x, inner.leftBottom.x, inner.rightBottom.x };
            var ys = new List<double>() { inner.leftTop.y, inner.rightTop.y, inner.leftBottom.y, inner.rightBottom.y };
            // Grouped views that do not answer IVertexes add nothing, so if none do, the box is
            // just inner's own corners.
            foreach (var g in group)
            {
                var s = (object)g.queryInterface((string)"IVertexes") as IVertexes;
                if (s != null)
                {
                    xs.push<double>(s._xs().toArray<double>());
                    ys.push<double>(s._ys().toArray<double>());
                }
            }
            var xys = (IPolyline)_MatrixUtility._transformCurve(m1, xs, ys);
            xs = (List<double>)xys.InterpolatedXs;
            ys = (List<double>)xys.InterpolatedYs;
            // Worked example with angle 0: inner corners spanning (0,0) to (10,4) plus a vertex at
            // (15,2) give minX 0, w 15, minY 0, h 4 and center (7.5, 2).
            var minX = (double)Math.min(xs.toArray<double>());
            var minY = (double)Math.min(ys.toArray<double>());
            var w = (double)Math.max(xs.toArray<double>()) - minX;
            var h = (double)Math.max(ys.toArray<double>()) - minY;
            var bp = (IPoint)(new Point((double)minX + (double)w / 2, (double)minY + (double)h / 2));
            m1.reset();
            m1.rotate((double)-angleInRad, null);
            // Only the center is mapped back; width and height stay measured along the rotated
            // axes.
            bp = (IPoint)_MatrixUtility._transformPoint(m1, bp, null);
            return (_RectangleShape)new _RectangleShape((double)bp.x, (double)bp.y, (double)w, (double)h, (double)inner.angle);
        }
    }
}
