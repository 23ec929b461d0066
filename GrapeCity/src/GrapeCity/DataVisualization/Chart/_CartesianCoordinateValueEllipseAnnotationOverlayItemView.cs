/*
 * Ellipse annotation item bound to a coordinate value, whose identity hashes "overlay-item", the
 * owner overlay's id and the owner's current item-view count.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianCoordinateValueEllipseAnnotationOverlayItemView : 
    _CartesianCoordinatePointEllipseAnnotationOverlayItemView
  {
    public _CartesianCoordinateValueEllipseAnnotationOverlayItemView(
      ICartesianAnnotationOverlayView overlayView,
      ICartesianOverlayGroupView overlayGroupView)
      : base(overlayView, overlayGroupView)
    {
    }

    /// <summary>
    /// Two items of one overlay get different identities only if the item-view count differs at the
    /// moment each is computed.
    /// </summary>
    protected override string _createIdentityContent()
    {
      return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count.ToString());
    }
  }
}
