/*
 * Base class for drawable chart symbols that hold a style, a transform matrix and an optional
 * bounding rectangle. Subclasses call this render first, so the style is applied to the renderer
 * before they draw, and hit testing goes through the rectangle.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    abstract public class Symbol:ISymbol
    {
        private IStyle _style;
        public IStyle style { 
            get
            {
                return _style;
            }
            private set
            {
                _style = value;
            }
        }
        private IMatrix _matrix;
        public IMatrix matrix
        {
            get
            {
                return _matrix;
            }
            set
            {
                _matrix = value;
            }
        }
        /// <summary>
        /// Set once in the constructor, and contains tests points against it.
        /// </summary>
        protected readonly IRectangle _rectangle;
        public Symbol(IStyle style, IMatrix matrix, IRectangle rectangle)
        {
            this.style = style;
            this.matrix = matrix;
            _rectangle = rectangle;
        }
        public virtual void render(IRender render, IRenderContext context)
        {
            _StyleUtility._applyStyle(render, style);
        }
        public virtual bool contains(IPoint point)
        {
            // A symbol created without a rectangle never reports a hit.
            if(_rectangle != null)
            {
                return _rectangle.contains(point);
            }
            return false;
        }
    }
}
