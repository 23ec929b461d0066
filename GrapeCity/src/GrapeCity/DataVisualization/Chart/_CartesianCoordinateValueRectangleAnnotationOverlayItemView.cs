/*
 * Makes a rectangle annotation item whose identity depends on its owning overlay view, not on a
 * chart point.
 */
using System;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCoordinateValueRectangleAnnotationOverlayItemView : _CartesianCoordinatePointRectangleAnnotationOverlayItemView
    {
        public _CartesianCoordinateValueRectangleAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }

        /// <summary>
        /// For example, owner id "a" with two item views hashes "overlay-itema2". The result
        /// depends on the item count when this is called.
        /// </summary>
        protected override string _createIdentityContent()
        {
            return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count);
        }
    }
}
