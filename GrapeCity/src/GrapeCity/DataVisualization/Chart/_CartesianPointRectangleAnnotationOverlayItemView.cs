/*
 * Makes a rectangle annotation item attached to a single cartesian point view. Its identity comes
 * from that point and the owning overlay.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointRectangleAnnotationOverlayItemView : _CartesianCoordinatePointRectangleAnnotationOverlayItemView
    {
        public _CartesianPointRectangleAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView) : base(overlayView, overlayGroupView)
        {
            this._pointView = pointView;
        }
        protected readonly ICartesianPointView _pointView;

        /// <summary>
        /// Hashes the point id followed by the owner id, so this identity does not change as items
        /// are added to the overlay.
        /// </summary>
        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
        }
    }
}
