/*
 * Image overlay item positioned by a coordinate value, whose identity is hashed from
 * "overlay-item", the owner view's id and the owner's current item-view count.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinateValueImageAnnotationOverlayItemView : _CartesianCoordinatePointImageAnnotationOverlayItemView
    {
        public _CartesianCoordinateValueImageAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }
        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count.ToString());
        }
    }
}
