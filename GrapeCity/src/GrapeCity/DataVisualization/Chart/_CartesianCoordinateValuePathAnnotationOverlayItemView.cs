/*
 * A path annotation overlay item whose identity hash joins the owner overlay's id with the number
 * of item views it holds when the identity is built.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinateValuePathAnnotationOverlayItemView : _CartesianCoordinatePointPathAnnotationOverlayItemView
    {
        public _CartesianCoordinateValuePathAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView) { }

        protected override string _createIdentityContent()
        {
            // Because the count is read at call time, items created one after another get
            // different hashes.
            return _Util.HashCode("overlay-item" + _ownerView._id() + _ownerView._getAnnotationOverlayItemViews().Count.ToString());
        }
    }
}
