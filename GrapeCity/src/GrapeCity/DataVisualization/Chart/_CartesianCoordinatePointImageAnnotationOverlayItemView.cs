/*
 * Builds an image annotation for an overlay item and sizes it. The source, width, height and angle
 * properties each read the owner overlay's image option through _innerProperty and convert the
 * result. _createAnnotation takes position and placement from the same option.
 * _customizeAnnotation then sets the rotation and resolves the image. Before each layout, the
 * inner size is reset from the option, _PointViewImageOverlayLayouter may replace a missing
 * dimension through the setters, and the result is copied onto the annotation, so the setters only
 * matter between that reset and that copy.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianCoordinatePointImageAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IImageOverlayItemModel
    {
        /// <summary>
        /// Size passed to the annotation on each layout pass; null leaves that dimension unset.
        /// </summary>
        double? _imageInnerWidth = null, _imageInnerHeight = null;

        public _CartesianCoordinatePointImageAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView) { }
        /// <summary>
        /// Called by _PointViewImageOverlayLayouter to fit the image to the parent point's shape.
        /// </summary>
        public void _setInnerHeight(double? value)
        {
            _imageInnerHeight = value;
        }

        public void _setInnerWidth(double? value)
        {
            _imageInnerWidth = value;
        }

        public string source
        {
            get
            {
                var optionalImageOverlay = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

                // The option's value is passed to _innerProperty under the "source" key, and the
                // result is turned into a string or null.
                return _AnyTypeUtility._toStringOrNull(_innerProperty("source", optionalImageOverlay.source));
            }
        }

        public double? height
        {
            get
            {
                var optionalImageOverlay = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

                // The layouter reads a null height here as "not specified" and may then size the
                // image from the point's shape.
                return _AnyTypeUtility._toNumberOrNull(_innerProperty("height", optionalImageOverlay.height));
            }
        }

        public double? width
        {
            get
            {
                var optionalImageOverlay = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

                // As with height, a null width lets the layouter fit the width to the point.
                return _AnyTypeUtility._toNumberOrNull(_innerProperty("width", optionalImageOverlay.width));
            }
        }

        public double? angle
        {
            get
            {
                var optionalImageOverlay = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

                // Becomes the annotation's rotation in _customizeAnnotation.
                return _AnyTypeUtility._toNumberOrNull(_innerProperty("angle", optionalImageOverlay.angle));
            }
        }

        public _PositionImageAnnotation _positionImageAnnotation()
        {
            // The as-cast yields null if the annotation is not a _PositionImageAnnotation.
            return _annotation as _PositionImageAnnotation;
        }

        protected override IAnnotation _createAnnotation()
        {
            return new _PositionImageAnnotation { position = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position, placement = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement };
        }

        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            (annotation as _PositionImageAnnotation).rotate = angle;

            // The image info comes from the definition's image provider, keyed by the source
            // property.
            _positionImageAnnotation().image = _ownerView._getDefinition()._imageProvider.getImageInfo(source);
        }

        protected override void _beforeAnnotationLayout()
        {
            var optionalImage = _ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

            // The raw option values, not the width and height properties, seed the inner size, so
            // sizes fitted in an earlier pass do not carry over.
            _imageInnerWidth = optionalImage.width;
            _imageInnerHeight = optionalImage.height;

            // The layouter may overwrite one dimension through _setInnerWidth or _setInnerHeight.
            _PointViewImageOverlayLayouter._layout(this);

            var positionImageAnnotation = _positionImageAnnotation();

            // The copy must come after the layouter so that any fitted size reaches the
            // annotation.
            positionImageAnnotation.imageWidth = _imageInnerWidth;
            positionImageAnnotation.imageHeight = _imageInnerHeight;
        }
    }
}
