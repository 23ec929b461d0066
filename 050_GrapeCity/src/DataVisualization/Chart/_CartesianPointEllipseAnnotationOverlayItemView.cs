/*
 * Ellipse overlay item tied to one point view, with an identity that stays fixed for each point
 * and owner pair.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointEllipseAnnotationOverlayItemView : _CartesianCoordinatePointEllipseAnnotationOverlayItemView
    {
        protected readonly ICartesianPointView _pointView;
        public _CartesianPointEllipseAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView) : base(overlayView, overlayGroupView)
        {
            this._pointView = pointView;
        }
        protected override string _createIdentityContent()
        {
            // Unlike the count-based items, this hash depends only on the two ids, so adding items
            // does not change it.
            return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
        }
    }
}
