/*
 * Image annotation that sizes its anchored rectangle from the image's aspect ratio before the base
 * layout runs, then draws the image into that rectangle inside a transform.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _PositionImageAnnotation : _PositionRectangleAnnotation
	{
		private IImageInfo _image;

		public IImageInfo image
		{
			get
			{
				return this._image;
			}
			set
			{
				// Null assignments are ignored, so this setter can't clear an image once it is
				// set.
				if (value != null)
				{
					this._image = value;
				}
			}
		}

		private double? _imageWidth;
		public double? imageWidth { get => _imageWidth; set => _imageWidth = (value); }
		private double? _imageHeight;
		public double? imageHeight { get => _imageHeight; set => _imageHeight = (value); }

		protected override double _strokeWidth()
		{
			return 0.0;
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			var image = this._image;
			if (image == null)
			{
				return;
			}

			var matrix = _getMatrixTransformInfo() as _AnchoredTransformInfo;
			double width = _NativeExtension._toNonNullNumber(image.width, 0.0);
			double height = _NativeExtension._toNonNullNumber(image.height, 0.0);
			// A zero, negative or missing intrinsic size (missing maps to 0) skips layout, which
			// also keeps the ratio below from dividing by zero.
			if (width <= 0.0 || height <= 0.0)
			{
				return;
			}
			double imgRatio = width / height;
			// Example: a 200x100 image has a ratio of 2. With only imageWidth 50 it gets height
			// 25, and with only imageHeight 40 it gets width 80. When both are set, both are used
			// as given.
			if (imageWidth.HasValue)
			{
				matrix.width = (double)imageWidth.Value;
				if (!imageHeight.HasValue)
				{
					matrix.height = (double)imageWidth.Value / imgRatio;
				}
			}
			if (imageHeight.HasValue)
			{
				matrix.height = (double)imageHeight.Value;
				if (!imageWidth.HasValue)
				{
					matrix.width = (double)imageHeight.Value * imgRatio;
				}
			}
			base._layoutAnnotation(render, agent, context);
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			if (this._image == null)
			{
				return;
			}
			var matrix = _getMatrixTransformInfo() as _AnchoredTransformInfo;
			render.beginTransform();
			render.drawImage(this._image, matrix.left, matrix.top, matrix.width, matrix.height, null, _matrix);
			render.restoreTransform();
		}
	}
}
