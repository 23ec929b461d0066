/*
 * Draws an X marker. The base Symbol rendering runs first, then each of the two stored polylines
 * is drawn as one straight segment through the symbol's matrix. Everything happens inside a
 * begin/restore transform pair. The lines are fixed in the constructor and read-only from outside.
 */
using System.Runtime;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class XSymbol : Symbol, IXSymbol
    {
        IPolylineShape _xLine1;

        IPolylineShape _xLine2;

        public IPolylineShape xLine1
        {
            get
            {
                return _xLine1;
            }

            private set
            {
                _xLine1 = value;
            }
        }

        public IPolylineShape xLine2
        {
            get
            {
                return _xLine2;
            }

            private set
            {
                _xLine2 = value;
            }
        }

        public XSymbol(IPolylineShape line1, IPolylineShape line2, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            xLine1 = line1;
            xLine2 = line2;
        }

        public override void render(IRender render, IRenderContext context)
        {
            // beginTransform here pairs with restoreTransform at the end, so transform changes
            // made while drawing stay scoped to this symbol.
            render.beginTransform();
            base.render(render, context);

            // Only the first two points are used. A line with fewer points is skipped, and extra
            // points are ignored.
            if (this.xLine1.points.Count >= 2)
            {
                IPoint p0 = this.xLine1.points.get(0);
                IPoint p1 = this.xLine1.points.get(1);
                render.drawLine(p0.x, p0.y, p1.x, p1.y, default(IStyle), this.matrix);
            }

            if (this.xLine2.points.Count >= 2)
            {
                IPoint p0 = this.xLine2.points.get(0);
                IPoint p1 = this.xLine2.points.get(1);
                render.drawLine(p0.x, p0.y, p1.x, p1.y, default(IStyle), this.matrix);
            }

            render.restoreTransform();
        }
    }
}
