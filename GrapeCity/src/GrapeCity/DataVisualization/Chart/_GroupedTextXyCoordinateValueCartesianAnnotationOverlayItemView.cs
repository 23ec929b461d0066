/*
 * Makes a grouped text annotation item tied to a host item view. Its identity is built from the
 * owning overlay rather than from a point.
 */
using System;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView : _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView
    {
        public _GroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ITextXyCoordinateValueCartesianAnnotationOverlayItemView hostItemView) : base(overlayView, overlayGroupView, hostItemView)
        {
        }

        /// <summary>
        /// Hashes the owner id plus the owner's current item-view count. An item created when three
        /// views exist hashes the id followed by "3".
        /// </summary>
        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count);
        }
    }
}
