/*
 * Places an image annotation at an x/y coordinate of a cartesian chart. The item builds a
 * _PositionImageAnnotation from the overlay option's position and placement, and sets its rotation
 * and image during customization. Before layout it resets its working size from the option, lets
 * _PointViewImageOverlayLayouter fill a missing dimension from the point shape through the inner
 * setters, and copies the result onto the annotation. Image source, size and angle are read
 * through _innerProperty, which is given the option's own value. The point subclass ties each
 * item's identity to both the point view and the owner overlay.
 */
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.ComponentModel.Geometries;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the annotation with image at a given point on X and Y values.
    /// </summary>
    public abstract class _CartesianCoordinatePointImageAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IImageOverlayItemModel
    {
        /// <summary>
        /// These hold the working size during layout: reset from the option in
        /// _beforeAnnotationLayout, possibly filled in by the layouter, then copied to the
        /// annotation.
        /// </summary>
        private double? _imageHeight;
        private double? _imageWidth;

        public _CartesianCoordinatePointImageAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
            : base(overlayView, overlayGroupView)
        {
        }

        public void _setInnerHeight(double? value)
        {
            _imageHeight = value;
        }

        public void _setInnerWidth(double? value)
        {
            _imageWidth = value;
        }

        public string source => _AnyTypeUtility._toStringOrNull(_innerProperty("source", 
            ((IImageOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).source, false));

        public double? height => _AnyTypeUtility._toNumberOrNull(_innerProperty("height", 
            ((IImageOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).height, false));

        public double? width => _AnyTypeUtility._toNumberOrNull(_innerProperty("width"
            , ((IImageOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).width, false));

        public double? angle => _AnyTypeUtility._toNumberOrNull(_innerProperty("angle", 
            ((IImageOverlayOption)_ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()).angle, false));

        public _PositionImageAnnotation _positionImageAnnotation() => _annotation as _PositionImageAnnotation;

        protected override IAnnotation _createAnnotation()
        {
            return new _PositionImageAnnotation()
            {
                position = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position,
                placement = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement
            };
        }

        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            (annotation as _PositionImageAnnotation).rotate = angle;
            // Resolves the source string to image info through the definition's image provider, so
            // the image follows whatever source the item currently reports.
            _positionImageAnnotation().image = _ownerView._getDefinition()._imageProvider.getImageInfo(source);
        }

        protected override void _beforeAnnotationLayout()
        {
            var option = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

            // The size is reset to the option values on every layout, so a size fitted to an
            // earlier point shape is not carried over; a null here leaves room for the layouter to
            // fit one.
            _imageWidth = option.width;
            _imageHeight = option.height;

            // This must run after the reset above and before the copy below, because the layouter
            // writes its result through _setInnerWidth and _setInnerHeight.
            _PointViewImageOverlayLayouter._layout(this);

            var anno = _positionImageAnnotation();

            anno.imageWidth = _imageWidth;
            anno.imageHeight = _imageHeight;
        }
    }

    /// <summary>
    /// Represents the annotation with image at a given point.
    /// </summary>
    public class _CartesianPointImageAnnotationOverlayItemView : _CartesianCoordinatePointImageAnnotationOverlayItemView
    {
        protected readonly ICartesianPointView _pointView;

        public _CartesianPointImageAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView,
            ICartesianPointView pointView) : base(overlayView, overlayGroupView)
        {
            _pointView = pointView;
        }

        protected override string _createIdentityContent()
        {
            // Hashing the point id together with the overlay id gives each item a distinct
            // identity when one overlay spans several points.
            return _Util.HashCode("overlay-item" + _pointView._id() + _ownerView._id());
        }
    }
}
