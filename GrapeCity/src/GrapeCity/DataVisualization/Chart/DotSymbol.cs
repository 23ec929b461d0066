/*
 * Draws an ellipse symbol: opens a transform scope, lets the base Symbol render, draws the stored
 * arc's ellipse with a null fourth-to-last argument and the optional rotation matrix, then
 * restores the transform.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DotSymbol : Symbol, IDotSymbol
    {
        public IArcShape dot { get; private set; }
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
