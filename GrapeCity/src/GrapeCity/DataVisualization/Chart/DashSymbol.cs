/*
 * Renders a dash symbol as one straight line between the first two points of its polyline, drawn
 * inside a begin/restore transform pair around the base Symbol rendering.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class DashSymbol : Symbol, IDashSymbol
    {
        #region dash
        private IPolylineShape _dash;

        public IPolylineShape dash
        {
            get
            {
                return this._dash;
            }
            private set
            {
                this._dash = value;
            }
        }
        #endregion 

        public DashSymbol(IPolylineShape dash, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
        {
            this.dash = dash;
        }

        public override void render(IRender render, IRenderContext context)
        {
            render.beginTransform();

            base.render(render, context);

            // With fewer than two points nothing is drawn, yet the transform is still restored;
            // points beyond the second are ignored.
            if (this.dash.points.Count >= 2)
            {
                var start = this.dash.points[0];
                var end = this.dash.points[1];
                render.drawLine(start.x, start.y, end.x, end.y, null, this.matrix);
            }

            render.restoreTransform();
        }
    }
}
