/*
 * Ellipse annotation item attached to one point view, whose identity hashes "overlay-item", that
 * point view's id and the owner overlay's id.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianPointEllipseAnnotationOverlayItemView : 
    _CartesianCoordinatePointEllipseAnnotationOverlayItemView
  {
    protected readonly ICartesianPointView _pointView;

    public _CartesianPointEllipseAnnotationOverlayItemView(
      ICartesianAnnotationOverlayView overlayView,
      ICartesianOverlayGroupView overlayGroupView,
      ICartesianPointView pointView)
      : base(overlayView, overlayGroupView)
    {
      this._pointView = pointView;
    }

    protected override string _createIdentityContent()
    {
      // Unlike the coordinate-value items, identity does not depend on the item-view count, only
      // on the point and owner.
      return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
    }
  }
}
