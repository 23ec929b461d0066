/*
 * An image annotation overlay item bound to one cartesian point view, whose identity is hashed
 * from that point's id together with the owner overlay's id.
 */
using GrapeCity.DataVisualization.Options;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointImageAnnotationOverlayItemView : _CartesianCoordinatePointImageAnnotationOverlayItemView
    {
        /// <summary>
        /// The point view is kept so that the identity separates overlay items for different points
        /// of the same overlay.
        /// </summary>
        protected readonly ICartesianPointView _pointView;

        public _CartesianPointImageAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView) : base(overlayView, overlayGroupView)
        {
            _pointView = pointView;
        }

        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + _pointView._id() + _ownerView._id());
        }
    }
}
