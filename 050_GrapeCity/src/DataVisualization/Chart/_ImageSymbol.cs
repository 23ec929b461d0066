/*
 * _ImageSymbol draws its image stretched to fill the rectangle held by the base symbol, using the
 * symbol's matrix.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageSymbol : Symbol, IImageSymbol
    {
        public _ImageSymbol(IImageInfo image, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            this.image = image;
        }
        private IImageInfo _image;
        public IImageInfo image
        {
            get
            {
                return _image;
            }
            private set
            {
                _image = value;
            }
        }
        public override void render(IRender render, IRenderContext context)
        {
            // A null image makes render do nothing at all, skipping base rendering and the
            // transform calls.
            if (image != null)
            {
                render.beginTransform();
                base.render(render, context);
                var _rectangle = this._rectangle;
                render.drawImage(image, _rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height, null, matrix);
                render.restoreTransform();
            }
        }
    }
}
