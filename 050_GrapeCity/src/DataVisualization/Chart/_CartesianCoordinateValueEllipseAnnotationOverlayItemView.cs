/*
 * Ellipse overlay item positioned by a coordinate value, whose identity comes from the owner
 * view's id and the number of item views it currently holds.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinateValueEllipseAnnotationOverlayItemView : _CartesianCoordinatePointEllipseAnnotationOverlayItemView
    {
        public _CartesianCoordinateValueEllipseAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        protected override string _createIdentityContent()
        {
            // The hash input depends on the current item count, so the same call can give a
            // different identity after items are added.
            return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count.ToString());
        }
    }
}
