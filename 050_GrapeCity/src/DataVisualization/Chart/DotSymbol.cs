/*
 * DotSymbol keeps an arc shape and draws it as an ellipse from the arc's center and two radii,
 * passing the symbol's matrix for rotation, with base rendering and the ellipse both inside one
 * beginTransform/restoreTransform pair.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class DotSymbol : Symbol, IDotSymbol
    {
        private IArcShape _dot;
        public IArcShape dot
        {
            get
            {
                return _dot;
            }
            private set
            {
                _dot = value;
            }
        }
        public DotSymbol(IArcShape dot, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            this.dot = dot;
        }
        public override void render(IRender render, IRenderContext context)
        {
            render.beginTransform();
            base.render(render, context);
            render.drawEllipse(dot.center.x, dot.center.y, dot.xRadius, dot.yRadius, null, matrix);
            render.restoreTransform();
        }
    }
}
