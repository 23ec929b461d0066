/*
 * Lays out a sunburst around the centre of the given rectangle, sizing its outer radius from the
 * smaller half-side of the rectangle. The actual conversion of the point tree into arcs is
 * delegated to SunburstLayout.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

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
            IPoint point = new Point(rectangle.left + rectangle.width / 2, rectangle.top + rectangle.height / 2);
            // _radius is a fraction of the largest circle that fits; for a 200x100 rectangle and
            // _radius 0.8, num = min(100, 50) * 0.8 = 40.
            double num = GrapeCity.DataVisualization.TypeScript.Math.Min(rectangle.width / 2, rectangle.height / 2) * this._radius;
            // innerRadius is a fraction of the outer radius, so 0.5 with num 40 gives an inner
            // radius of 20.
            new SunburstLayout().covert(rootPointView, point.x, point.y, startAngle, sweep, innerRadius * num, num, offset, render);
        }

    }
}
