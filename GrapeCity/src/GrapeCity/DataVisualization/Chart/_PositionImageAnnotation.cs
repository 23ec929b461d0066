/*
 * Positions and draws an image annotation inside an anchored rectangle. Layout sizes the rectangle
 * from the optional imageWidth and imageHeight overrides, keeping the image's own aspect ratio
 * when only one is given, then defers to the base rectangle layout. Rendering draws the image at
 * the left, top, width and height of that same transform info, between beginTransform and
 * restoreTransform.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PositionImageAnnotation : _PositionRectangleAnnotation
    {
        IImageInfo _image;
        double? _imageWidth;
        double? _imageHeight;

        /// <summary>
        /// width of the image.
        /// </summary>
        public double? imageWidth { get { return _imageWidth; } set { _imageWidth = value; } }

        /// <summary>
        /// Height of the image.
        /// </summary>
        public double? imageHeight { get { return _imageHeight; } set { _imageHeight = value; } }

        /// <summary>
        /// Image file name.
        /// </summary>
        public IImageInfo image
        {
            get
            {
                return _image;
            }
            set
            {
                // Null assignments are ignored, so once set the image can be replaced but never
                // cleared.
                if (value != null)
                {
                    _image = value;
                }
            }
        }

        protected override double _strokeWidth()
        {
            // Reports zero stroke width to the base rectangle logic.
            return 0;
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            var image = _image;
            if (image != null)
            {
                _AnchoredTransformInfo annotationInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;

                double imageWidth = _NativeExtension._toNonNullNumber(image.width, 0);
                double imageHeight = _NativeExtension._toNonNullNumber(image.height, 0);

                // A natural width or height at or below zero skips layout entirely, including the
                // base layout, because the ratio below would be undefined.
                if (imageWidth <= 0 || imageHeight <= 0)
                {
                    return;
                }

                double widthHeightRatio = imageWidth / imageHeight;

                // Example: a 200x100 image with imageWidth 50 and no imageHeight gives width 50
                // and height 50 / 2 = 25; when both are set, each is used as given and the ratio
                // is ignored.
                if (this._imageWidth != null)
                {
                    annotationInfo.width = this._imageWidth.Value;
                    if (this._imageHeight == null)
                    {
                        annotationInfo.height = this._imageWidth.Value / widthHeightRatio;
                    }
                }

                if (this._imageHeight != null)
                {
                    annotationInfo.height = this._imageHeight.Value;
                    if (this._imageWidth == null)
                    {
                        annotationInfo.width = this._imageHeight.Value * widthHeightRatio;
                    }
                }

                base._layoutAnnotation(render, agent, context);
            }
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            if (this._image != null)
            {
                _AnchoredTransformInfo state = (_AnchoredTransformInfo)_getMatrixTransformInfo();

                render.beginTransform();

                render.drawImage(_image, state.left, state.top, state.width, state.height, null, this._matrix);

                render.restoreTransform();
            }
        }
    }
}
