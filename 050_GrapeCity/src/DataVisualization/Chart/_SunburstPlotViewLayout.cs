/*
 * Centers a sunburst in the given rectangle and passes it to SunburstLayout, with both radii
 * scaled from the rectangle's shorter half-side.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotViewLayout : ISunburstPlotViewLayout
    {
        private readonly double _radius;

        public _SunburstPlotViewLayout(double radius)
        {
            this._radius = radius;
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
        {
            IPoint center = new Point(rectangle.left + rectangle.width / 2, rectangle.top + rectangle.height / 2);
            // For a 200 by 100 rectangle and _radius 0.8, radius is 50 × 0.8 = 40; an innerRadius
            // of 0.5 then gives an inner radius of 20.
            var radius = (System.Math.Min(rectangle.width / 2, rectangle.height / 2) * this._radius);

            SunburstLayout layout = new SunburstLayout();
            layout.covert(rootPointView, center.x, center.y, startAngle, sweep, innerRadius * radius, radius, offset, render);
        }
    }
}
