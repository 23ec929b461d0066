/*
 * Base class for annotation items inside a cartesian overlay. The constructor stores the overlay
 * group view, asks the subclass to build its annotation, passes the result to _updateAnnotation,
 * then copies the overlay option's parsed offset onto the annotation. Subclasses supply
 * _createAnnotation and may override _xs and _ys to expose their data coordinates.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianAnnotationOverlayItemView : _AnnotationOverlayItemView, ICartesianAnnotationOverlayItemView
    {
        /// <summary>
        /// Set once in the constructor; _getCartesianGroupView reads the cartesian group from it.
        /// </summary>
        protected readonly ICartesianOverlayGroupView _overlayGroupView;

        public _CartesianAnnotationOverlayItemView(
            ICartesianAnnotationOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView) : base(overlayView)
        {
            _overlayGroupView = overlayGroupView;
            // _createAnnotation is abstract and runs inside this base constructor, so an override
            // runs before any derived constructor body and cannot rely on fields that body sets.
            this._updateAnnotation(this._createAnnotation());
            var offset = AnnotationLib._parseCoordinateValue(_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().offset);
            // The offset is applied only when both an annotation was created and the option's
            // offset parsed to a value; otherwise the annotation keeps its own offsets.
            if (this._annotation != null && offset != null)
            {
                this._annotation.xOffset = offset.x;
                this._annotation.yOffset = offset.y;
            }
        }
        protected abstract IAnnotation _createAnnotation();
        public virtual ICartesianAnnotationOverlayView _cartesianAnnotationOverlayView()
        {
            return this._getAnnotationOverlayView() as ICartesianAnnotationOverlayView;
        }
        /// <summary>
        /// The default returns null, meaning no x values; subclasses that place the item at data
        /// coordinates override this.
        /// </summary>
        public virtual List<double> _xs()
        {
            return null;
        }
        public virtual List<double> _ys()
        {
            return null;
        }
        public ICartesianGroupView _getCartesianGroupView()
        {
            return this._overlayGroupView._getCartesianGroupView();
        }
    }
}
