/*
 * Exposes an annotation's x and y coordinates. Each access reads them from the owner view's
 * annotation overlay option, cast to the xy-coordinate option interface. Nothing is cached, so a
 * changed option shows up on the next read.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.ComponentModel;

namespace GrapeCity.DataVisualization.Chart
{
    internal interface _IXyValueCartesianAnnotationOverlayItemView : ICartesianAnnotationOverlayItemView, IOverlayItemModel
    {
        /// <summary>
        /// X coordinate of the annotation.
        /// </summary>
        double? x { get; }

        /// <summary>
        /// Y coordinate of the annotation.
        /// </summary>
        double? y { get; }
    }

    public abstract class _XyCoordinateValueCartesianAnnotationOverlayItemView : _CartesianAnnotationOverlayItemView, _IXyValueCartesianAnnotationOverlayItemView
    {
        public _XyCoordinateValueCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
            : base(overlayView, overlayGroupView)
        {
        }

        /// <summary>
        /// The direct cast, unlike "as", throws InvalidCastException when the option does not
        /// implement IXyCoordinateOverlayOption, instead of yielding null.
        /// </summary>
        public double? x => ((IXyCoordinateOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).x;
        public double? y => ((IXyCoordinateOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).y;
    }
}
