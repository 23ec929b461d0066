/*
 * Provides a coordinate-based path annotation item whose identity is not tied to any point view.
 */
using GrapeCity.DataVisualization.ComponentModel;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the line annotation overlay item at any given point.
    /// </summary>
    public class _CartesianCoordinateValuePathAnnotationOverlayItemView : _CartesianCoordinatePointPathAnnotationOverlayItemView
    {
        public _CartesianCoordinateValuePathAnnotationOverlayItemView(
            ICartesianAnnotationOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView)
            : base(overlayView, overlayGroupView)
        {

        }

        protected override string _createIdentityContent()
        {
            // The overlay's current item count is the distinguishing part, for example the overlay
            // id followed by 2 when two items exist, so the result depends on when this is called.
            return _Util.HashCode("overlay-item" + _ownerView._id() + _ownerView._getAnnotationOverlayItemViews().Count);
        }
    }
}
