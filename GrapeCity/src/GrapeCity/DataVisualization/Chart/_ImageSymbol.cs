/*
 * Chart symbol that draws an image stretched over its rectangle, optionally through a rotation
 * matrix. When no image is set, render does nothing at all: no transform scope is opened and the
 * base render is skipped.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageSymbol : Symbol, IImageSymbol
    {
        private IImageInfo _image;
        public _ImageSymbol(IImageInfo image, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            this.image = image;
        }
        public IImageInfo image
        {
            get
            {
                return this._image;
            }
            private set
            {
                this._image = value;
            }
        }
        public override void render(IRender render, IRenderContext context)
        {
            if (image != null)
            {
                render.beginTransform();
                base.render(render, context);
                var rectangle = _rectangle;
                // Uses the base class's rectangle for position and size, so the image fills
                // exactly the area the symbol was created for.
                render.drawImage(image, rectangle.left, rectangle.top, rectangle.width, rectangle.height, null, matrix);
                render.restoreTransform();
            }
        }
    }
}
