/*
 * Computes sunburst geometry by walking a point hierarchy recursively. covert first measures the
 * tree's depth and splits the radial span into equal ring widths. It then lays out the top-level
 * points, and each point's children fill that point's angular span one level further in the
 * recursion. Each point's angular sweep is its value times a per-level scale, and each point
 * receives its center, radii, start angle and sweep through its layout call.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public class SunburstLayout
    {
        public void covert(IHierarchicalPointView value, double cx, double cy, double startAngle, double sweep, double innerRadius, double radius, double? offset, IRender render)
        {
            if (!offset.HasValue)
            {
                offset = 0;
            }

            var totalDepth = this._max(value._children) + 1;
            // The offset is a fraction of the radial span, and ci is that fraction in radius
            // units; for example offset 0.1, radius 100 and innerRadius 20 give ci = 8.
            var ci = offset.Value * (radius - innerRadius);
            // Continuing the example with a depth of three levels (totalDepth 3), the remaining
            // span is split into ring widths of (100 - 20 - 8) / 2 = 36.
            var delta = (radius - innerRadius - ci) / (totalDepth - 1);
            var child = new bg(value._children, cx, cy, startAngle, startAngle + sweep, innerRadius, innerRadius + delta, 0, value._value());
            this._layout(child, render, ci, delta, this._scale(child));
        }

        /// <summary>
        /// Returns the number of levels below a list. An empty or null list gives 0, and a list of
        /// leaves gives 1, so each non-empty level adds one to its deepest child.
        /// </summary>
        private double _max(System.Collections.Generic.List<IHierarchicalPointView> children)
        {
            if (children == null || children.Count <= 0)
            {
                return 0;
            }
            double totalDepth = 0;
            int i = 0;
            while (i < children.Count)
            {
                var d = this._max(ArrayExtension.@get<IHierarchicalPointView>(children, i)._children);
                if (d > totalDepth)
                {
                    totalDepth = d;
                }
                i++;
            }
            return totalDepth + 1;
        }

        private void _layout(bg value, IRender render, double offset, double delta, double scale)
        {
            var angle = value.t();
            var i = 0;
            while (i < value.q().Count)
            {
                var v = ArrayExtension.@get<IHierarchicalPointView>(value.q(), i) as ISunburstPointView;
                double? pointValue = v._value();
                // A missing value is treated as 0, so that point gets a zero sweep.
                if (!pointValue.HasValue)
                {
                    pointValue = 0;
                }
                var sweep = pointValue.Value * scale;
                var x = value.o();
                var y = value.n();
                if (value.m() == 0)
                {
                    // first ring is moved out from the center by the offset.
                    x = value.o() + offset * GrapeCity.DataVisualization.TypeScript.Math.cos(angle + sweep / 2);
                    y = value.n() + offset * GrapeCity.DataVisualization.TypeScript.Math.sin(angle + sweep / 2);
                }
                v.layout(new Point(x, y), value.s(), value.r(), angle, sweep);
                if (v._children.Count > 0)
                {
                    // The recursion passes the point's own (possibly shifted) center and angular
                    // span, so descendants stay inside their parent's wedge and move with it.
                    var current = new bg(v._children, x, y, angle, angle + sweep, value.s(), value.s() + delta, value.m() + 1, v._value());
                    this._layout(current, render, offset, delta, this._scale(current));
                }
                // Siblings are placed end to end, each starting where the previous sweep finished.
                angle += sweep;
                i++;
            }
        }

        /// <summary>
        /// Returns 0 when the divisor is 0, which gives every point on that level a zero sweep
        /// instead of dividing by zero.
        /// </summary>
        private double _scale(bg value) => value.p() == 0 ? 0 : value.l() / value.p();
    }
}
