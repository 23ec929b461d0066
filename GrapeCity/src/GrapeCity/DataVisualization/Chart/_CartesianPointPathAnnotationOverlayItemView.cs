/*
 * Makes a path annotation item attached to one cartesian point view. Its identity is keyed to that
 * point view.
 */
using System;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointPathAnnotationOverlayItemView : _CartesianCoordinatePointPathAnnotationOverlayItemView
    {
        public _CartesianPointPathAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView) : base(overlayView, overlayGroupView)
        {
            _pointView = pointView;
        }
        protected readonly ICartesianPointView _pointView;

        /// <summary>
        /// Point id then owner id, so the same point under the same overlay always gives the same
        /// hash, whatever the item count.
        /// </summary>
        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
        }
    }
}
