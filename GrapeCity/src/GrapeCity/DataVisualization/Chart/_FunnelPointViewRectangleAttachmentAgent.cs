/*
 * Builds the rectangle attachment info for a funnel point from its bound rectangle. The rectangle
 * is rotated to the group's x/y directions, then tagged with auto directions taken from the point.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
  public class _FunnelPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent {

    public _FunnelPointViewRectangleAttachmentAgent(_FunnelCartesianPointView pointView) : base(pointView) { }

    /// <summary>
    /// The obj argument is ignored; the info is always built from this agent's own point view.
    /// </summary>
    public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj) {
      return rectAttachmentInfo(_pointView());
    }

    _RectangleAttachInfo rectAttachmentInfo(ICartesianPointView a) {
      var dirs = AnnotationLib._getXYDirection(a._getCartesianSeriesView()._getCartesianGroupView());
      var xDir = dirs.xDir;
      var yDir = dirs.yDir;
      var rect = a._boundRectangle();
      // No bound rectangle means no attachment info.
      if (rect == null) {
        return null;
      }
      // Non-positive sizes are raised to 0.00001 on the rectangle object itself, so a zero-height
      // point still gives a tiny rectangle.
      if (rect.width <= 0) {
        rect.width = 0.00001;
      }
      if (rect.height <= 0) {
        rect.height = 0.00001;
      }
      var result = AnnotationLib._getRotateRectangleFromRectAndDir(xDir, yDir, rect);
      var dt = AnnotationLib._PointAutoDirectionBuilder(a);
      result.AutoXDir = dt.xDir;
      result.AutoYDir = dt.yDir;
      return result;
    }
  }
}
