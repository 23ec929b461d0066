/*
 * Draws a rectangle symbol inside its own transform scope: the inherited style is applied first,
 * then the box is drawn with the symbol's matrix.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class BoxSymbol:Symbol,IBoxSymbol
    {
        private IRectangleShape _box;
        public IRectangleShape box { get { return _box; } private set { _box = value; } }
        public BoxSymbol(IRectangleShape box,IStyle  style, IMatrix matrix, IRectangle rectangle):base(style,matrix,rectangle)
        {
            this.box = box;
        }
        public override void render(IRender render, IRenderContext context)
        {
            render.beginTransform();
            base.render(render, context);
            // The box is stored by its center, so the top-left corner is center minus half the
            // size: center (10,20) with size 4x6 gives (8,17), width 4 and height 6.
            render.drawRect(box.center.x- box.size.width/2,box.center.y- box.size.height/2, box.size.width,box.size.height, null, matrix);
            render.restoreTransform();
        }
    }
}
