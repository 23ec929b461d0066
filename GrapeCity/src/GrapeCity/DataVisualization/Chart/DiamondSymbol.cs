/*
 * Draws a diamond symbol's polygon, wrapping the base Symbol rendering and the polygon draw in a
 * begin/restore transform pair.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DiamondSymbol : Symbol, IDiamondSymbol
    {
        #region diamond 

        private IPolygonShape _diamond;

        public IPolygonShape diamond
        {
            get
            {
                return this._diamond;
            }
            private set
            {
                this._diamond = value;
            }
        }
        #endregion 

        public DiamondSymbol(IPolygonShape diamond, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            this.diamond = diamond;
        }

        public  override void render(IRender render , IRenderContext context )
        {
            render.beginTransform();

            base.render(render, context);

            // Points are split into parallel x and y lists in the same order, e.g. (0,1),(1,0)
            // gives x [0,1] and y [1,0]. No minimum point count is checked before drawing.
            var xValues = ArrayExtension.map(diamond.points, a => a.x);
            var yValues = ArrayExtension.map(diamond.points, a => a.y);

            render.drawPolygon(xValues, yValues, null, this.matrix );

            render.restoreTransform();
        }
    }
}
