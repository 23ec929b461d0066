/*
 * Draws an X-shaped symbol as two separate line segments inside the symbol's own transform. The
 * base symbol renders first, then each segment is drawn using the symbol's matrix. The transform
 * is restored at the end.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    using module = GrapeCity.DataVisualization.Chart;

    public class XSymbol : Symbol, IXSymbol
    {
        public module.IPolylineShape xLine1 { get; private set; }

        public module.IPolylineShape xLine2 { get; private set; }

        public XSymbol(module.IPolylineShape line1, module.IPolylineShape line2, module.IStyle style, module.IMatrix matrix, module.IRectangle rectangle) 
            : base(style,matrix,rectangle)
        {
            this.xLine1 = line1;
            this.xLine2 = line2;
        }

        /// <summary>
        /// The begin/restore pair brackets all drawing, so any transform change made during this
        /// call is undone before returning.
        /// </summary>
        public override void render(module.IRender render, module.IRenderContext context)
        {
            render.beginTransform();
            base.render(render, context);

            module.IPoint from;
            module.IPoint to;
            // Only the first two points of each polyline are drawn, and any later points are
            // ignored. A line with fewer than two points is skipped, so the X can render with one
            // stroke or none.
            if (xLine1.points.Count >= 2)
            {
                from = xLine1.points.@get(0);
                to = xLine1.points.@get(1);
                render.drawLine(from.x, from.y, to.x, to.y, null, this.matrix);
            }

            if (xLine2.points.Count >= 2)
            {
                from = xLine2.points.@get(0);
                to = xLine2.points.@get(1);
                render.drawLine(from.x, from.y, to.x, to.y, null, this.matrix);
            }

            render.restoreTransform();
        }
    }
}
