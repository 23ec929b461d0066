/*
 * Supplies rectangle attachment info for overlay items placed around a text point view. The inner
 * shape is the point view's rectangle, and the outer shape enlarges it within its own rotated
 * frame to also cover the vertices of each overlay item that exposes IVertexes. A layouter found
 * on the target object turns this inner and outer pair into one rectangle, whose corners are
 * returned. Attached overlay views are appended to the point view's own list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _TextPointViewRectangleOverlayItemViewAttachmentAgent : _RectAttachmentAgent
	{
		private readonly List<IOverlayItemView> overlayItemViews;
		private readonly _TextCartesianPointView pointView;
		public override string? _type()
		{
			return "rectangle";
		}
		private _RectangleShape buildOuterShape()
		{
			_RectangleShape rect = this.buildInnerShape();
			// With no overlay items the outer shape equals the inner one.
			if (overlayItemViews.Count == 0) {
				return rect;
			}
			// Rotating by the negative angle moves all points into the rectangle's own frame, so
			// plain min and max give a box aligned with it.
			double angle = -rect.angle;
			IMatrix matrix = new Matrix();
			matrix.rotate(angle);
			List<double> xs = new List<double>() {
				rect.leftTop.x,
				rect.rightTop.x,
				rect.leftBottom.x,
				rect.rightBottom.x
			};
			List<double> ys = new List<double>() {
				rect.leftTop.y,
				rect.rightTop.y,
				rect.leftBottom.y,
				rect.rightBottom.y
			};
			foreach (IOverlayItemView item in overlayItemViews) {
				IVertexes? vertexes = item.queryInterface("IVertexes") as IVertexes;
				if (vertexes != null) {
					ArrayExtension.push(xs, ArrayExtension.toArray(vertexes._xs()));
					ArrayExtension.push(ys, ArrayExtension.toArray(vertexes._ys()));
				}
			}
			IPolyline @is = _MatrixUtility._transformCurve(matrix, xs, ys);
			xs = @is._xs;
			ys = @is._ys;
			double left = Math.min(ArrayExtension.toArray(xs));
			double top = Math.min(ArrayExtension.toArray(ys));
			double width = Math.max(ArrayExtension.toArray(xs)) - left;
			double height = Math.max(ArrayExtension.toArray(ys)) - top;
			// The center is found in the unrotated frame and then rotated back, while width and
			// height keep their values because rotation preserves lengths.
			IPoint center = new Point(left + width / 2, top + height / 2);
			matrix.reset();
			matrix.rotate(-angle);
			center = _MatrixUtility._transformPoint(matrix, center);
			return new _RectangleShape(center.x, center.y, width, height, rect.angle);
		}
		private _RectangleShape buildInnerShape()
		{
			// Clones the rectangle so the point view's own rectangle is not changed; a zero side
			// becomes 0.0001 so the shape never collapses to a line or point.
			IRectangle rect = pointView._rectangle().clone();
			if (rect.width == 0) {
				rect.width = 0.0001;
			}
			if (rect.height == 0) {
				rect.height = 0.0001;
			}
			return _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(rect);
		}
		public override _RectangleAttachInfo? rectAttachmentInfo(IQueryInterface obj)
		{
			// Returns null when the object is null or offers no IInnerAndOutterRotateRectLayouter.
			if (obj == null) {
				return null;
			}
			IInnerAndOutterRotateRectLayouter? layouter = _queryInterface(obj, "IInnerAndOutterRotateRectLayouter") as IInnerAndOutterRotateRectLayouter;
			if (layouter == null) {
				return null;
			}
			_RectangleShape shape = layouter.layoutWithInnerAndOutterRotateRect(this.buildInnerShape(), this.buildOuterShape());
			return new _RectangleAttachInfo {
				leftTop = shape.leftTop,
				leftBottom = shape.leftBottom,
				rightTop = shape.rightTop,
				rightBottom = shape.rightBottom,
			};
		}
		public _TextPointViewRectangleOverlayItemViewAttachmentAgent(_TextCartesianPointView pointView, List<IOverlayItemView> overlayItemViews)
		{
			// Fills a new list so the agent keeps its own list rather than holding the caller's.
			this.overlayItemViews = new List<IOverlayItemView>();
			this.pointView = pointView;
			ArrayExtension.push(this.overlayItemViews, ArrayExtension.toArray(overlayItemViews));
		}
		public override void _onAttached(IOverlayItemView overlayItemView)
		{
			ArrayExtension.push(this.pointView._overlayItemViews(), new IOverlayItemView[] { overlayItemView });
		}
	}
}
