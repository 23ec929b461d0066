/*
 * Builds image symbols whose size comes from the image's reported width and height. `createSymbol`
 * merges the caller's style onto a fresh base style and reads the image dimensions, treating null
 * as zero. It returns null instead of a symbol when either dimension is not positive. For Zoom or
 * an unspecified layout, the target rectangle is shrunk to the image's aspect ratio and centred. A
 * rotation matrix is built only when an angle is given.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.Enterprise.Data.Common.Impl;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ImageSymbolDefinition : ISymbolDefinition
	{
		private readonly IImageInfo _image;

        public _ImageSymbolDefinition(string type, IImageInfo image)
		{
			this.type = type;
			_image    = image;
		}

        private string _type;
		public string type
		{
			get => _type;
            private set
            {
                _type = value;
            }
		}

        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
			IStyle style2 = _StyleUtility._buildStyle(null, null, null, null, 1, null, null);
			_StyleUtility._applyAllStyle(style2, style);

			double width  = _NativeExtension._toNonNullNumber(_image.width, 0);
            double height = _NativeExtension._toNonNullNumber(_image.height, 0);

            // Callers must handle a null result for images with missing, zero or negative size;
            // this check also keeps the ratio calculation from dividing by zero.
            if (width <= 0 || height <= 0)
                return null;

			Rect sourceRect = new Rect(0, 0, width, height);

            if (symbolLayout == null || symbolLayout == SymbolLayout.Zoom)
                rectangle = _calcLayoutZoomRectangle(rectangle, sourceRect);

            // With no angle the matrix stays null, so the image is placed only by its rectangle.
            // Rotation is taken about the center of the already-fitted rectangle.
            IMatrix matrix = null;
			if (angle != null)
			{
				matrix = new Matrix(null);
				matrix.rotate(angle.Value * Math.PI / 180.0, rectangle.center);
			}

			return new _ImageSymbol(_image, style2, matrix, rectangle);
		}

		/// <summary>
		/// Fits content's aspect ratio inside bounds and centres the result. Example: bounds 40×80
		/// and content 100×50 give a ratio of 2. The full-height width of 160 exceeds 40, so the
		/// result is 40×20, and the 60 spare height moves the top down by 30.
		/// </summary>
		IRectangle _calcLayoutZoomRectangle(IRectangle bounds, IRectangle content)
		{
			double targetWidth, targetHeight, targetLeft, targetTop;

            double rm = content.width / content.height;
            double lm = bounds.height * rm;

			if (lm <= bounds.width)
			{
				targetWidth  = lm;
				targetHeight = bounds.height;
				targetLeft   = bounds.left;
				targetTop    = bounds.top;
            }
            else
            {
                targetWidth  = bounds.width;
                targetHeight = targetWidth / rm;
                targetLeft   = bounds.left;
                targetTop    = bounds.top;
            }

            double leftOffset = bounds.width - targetWidth;
            double topOffset  = bounds.height - targetHeight;

            if(leftOffset > 0)
                targetLeft += leftOffset / 2;

            if (topOffset > 0)
                targetTop += topOffset / 2;

			return new Rect(targetLeft, targetTop, targetWidth, targetHeight);
		}
	}
}
