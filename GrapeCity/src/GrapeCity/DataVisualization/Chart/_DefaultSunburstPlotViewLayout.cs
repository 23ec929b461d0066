/*
 * Fits a sunburst chart into a rectangle by searching for a scale and then recentring. _layout
 * bounds the whole ring at a probe radius of 1000 to get an upper scale limit. _tryScale then
 * binary-searches the scale. Each probe runs SunburstLayout.covert and measures the union of the
 * visible segments' bounding boxes through _tryMargin and _calcRect. The measured bounds move the
 * centre, a second measurement gives the leftover gaps that _doOffset evens out, and a last covert
 * call runs with the chosen scale and centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using TypeScriptMath = GrapeCity.DataVisualization.TypeScript.Math;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultSunburstPlotViewLayout : ISunburstPlotViewLayout
    {
        /// <summary>
        /// Samples the annular sector once per degree, taking an outer and an inner point at each
        /// angle. With start 0, sweep PI/2, radius 10 and inner 0, the outer points run from
        /// (cx+10, cy) to (cx, cy+10), which gives a 10 by 10 box at the centre.
        /// </summary>
        IRectangle _calcRect(IPoint center, double radius, double startAngle, double sweep, double innerRadius)
        {
            List<IPoint> points = new List<IPoint>();
            double end = _Utility._toFixed(startAngle + sweep, 16, true);
            List<double> sequence = new List<double>();
            for (double angle = startAngle; angle < end; angle += (System.Math.PI / 180))
            {
                sequence.push(_Utility._toFixed(angle, 16, true));
            }

            // The end angle is appended on its own so the closing edge is sampled even when the
            // sweep is not a whole number of degrees. The list therefore always holds at least one
            // angle, so the box never stays NaN.
            sequence.push(end);
            foreach (var angle in sequence)
            {
                var cos = TypeScriptMath.cos(angle);
                var sin = TypeScriptMath.sin(angle);
                var p1 = center.clone();
                p1.x += radius * cos;
                p1.y += radius * sin;
                points.push(p1);
                var p2 = center.clone();
                p2.x += innerRadius * cos;
                p2.y += innerRadius * sin;
                points.push(p2);
            }

            // NaN marks "unset", so the first point seeds all four edges.
            double left = double.NaN, right = double.NaN, top = double.NaN, bottom = double.NaN;
            foreach (var p in points)
            {
                left = Functions.isNaN(left) ? p.x : TypeScriptMath.Min(p.x, left);
                right = Functions.isNaN(right) ? p.x : TypeScriptMath.Max(p.x, right);
                top = Functions.isNaN(top) ? p.y : TypeScriptMath.Min(p.y, top);
                bottom = Functions.isNaN(bottom) ? p.y : TypeScriptMath.Max(p.y, bottom);
            }

            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Recurses depth-first. A hidden child's whole subtree is skipped. Every child must be an
        /// ISunburstPointView whose getters return doubles, because the cast and .Value throw
        /// otherwise.
        /// </summary>
        void _tryMargin(IHierarchicalPointView view, List<IRectangle> rects)
        {
            if (view != null)
            {
                foreach (var child in view._children)
                {
                    var sunburstView = child as ISunburstPointView;
                    if (sunburstView._isVisible())
                    {
                        var rect = _calcRect(sunburstView._getCenter(), (sunburstView._getRadius() as double?).Value, (sunburstView._getStartAngle() as double?).Value, (sunburstView._getSweep() as double?).Value, (sunburstView._getInnerRadius() as double?).Value);
                        rects.push(rect);
                        _tryMargin(child, rects);
                    }
                }
            }
        }

        IRectangle _getInnerRect(IRender render, IRectangle rect, IRenderContext context, IPoint center, double scale, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
        {
            IRectangle rect2 = null;

            // The layout is applied at this scale before measuring, so the rectangles reflect the
            // geometry at this probe.
            SunburstLayout _sunburstLayout = new SunburstLayout();
            _sunburstLayout.covert(rootPointView, center.x, center.y, startAngle, sweep, innerRadius * scale, scale, offset, render);
            var rects = new List<IRectangle>();
            _tryMargin(rootPointView, rects);
            foreach (var rect1 in rects)
            {
                var innerRect = rect1.clone();
                rect2 = rect2 == null ? innerRect : _RectangleUtility._unionOfRectangles(rect2, innerRect);
            }

            // When no segment is visible, the target rectangle itself stands in as the bounds,
            // which counts as an exact fit.
            if (rect2 == null)
            {
                rect2 = rect.clone();
            }
            return rect2;
        }

        List<object> _tryScale(IRender render, IRectangle rect, IRenderContext context, IPoint center, double scaleMin, double scaleMax, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
        {
            var scale = scaleMin;
            IRectangle rect2 = null;
            // Steps of 0.1 shrink the range until it closes. For example, with bounds 0 to 100 the
            // first probe is 50; if that is too large the next probe is 24.95. If scaleMin starts
            // above scaleMax, no probe runs and a null rectangle is returned.
            while (scaleMin <= scaleMax)
            {
                scale = (scaleMax - scaleMin) / 2 + scaleMin;
                rect2 = _getInnerRect(render, rect, context, center, scale, rootPointView, startAngle, sweep, innerRadius, offset);
                if (rect2.width > rect.width || rect2.height > rect.height)
                {
                    scaleMax = scale - 0.1;
                }
                else if (rect2.width < rect.width && rect2.height < rect.height)
                {
                    scaleMin = scale + 0.1;
                }
                else
                {
                    // The bounds match the target in one dimension and do not exceed it in the
                    // other, which is taken as the fit.
                    break;
                }
            }

            return new List<object>() { scale, rect2 };
        }

        IPoint _doOffset(IPoint center, double left, double right, double top, double bottom)
        {
            // A positive left is a gap on the left, and a negative right is a gap on the right.
            // With left 10 and right -4, the centre moves left by 3, which leaves gaps of 7 and 7.
            // The passed point is changed in place.
            if (left > TypeScriptMath.abs(right))
            {
                center.x -= TypeScriptMath.abs(left + right) * 0.5;
            }
            else
            {
                center.x += TypeScriptMath.abs(left + right) * 0.5;
            }

            if (top > TypeScriptMath.abs(bottom))
            {
                center.y -= TypeScriptMath.abs(top + bottom) * 0.5;
            }
            else
            {
                center.y += TypeScriptMath.abs(top + bottom) * 0.5;
            }

            return center;
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
        {
            IPoint center = new Point(rectangle.left + rectangle.width / 2, rectangle.top + rectangle.height / 2);
            // innerRadius is scaled like the radius, so it acts as a fraction of the outer radius.
            // The scale works as the outer radius in pixels.
            double scaleSum = 1000;
            var r1 = rectangle.clone();
            var r2 = _calcRect(center, scaleSum, startAngle, sweep, innerRadius * scaleSum);
            // For a full circle with inner 0.5, r2 is about 2000 by 2000, so a 400 by 300
            // rectangle gives min(0.2, 0.15) * 1000 = 150.
            double scaleRoot = TypeScriptMath.Min(r1.width / r2.width, r1.height / r2.height) * scaleSum;
            double scaleNow = 0;
            var lists = _tryScale(render, r1, context, center, scaleNow, scaleRoot, rootPointView, startAngle, sweep, innerRadius, offset);
            scaleSum = (double)lists[0];
            var rect2 = lists[1] as IRectangle;
            if (rect2 != null)
            {
                // This shifts the centre so the measured bounds start at (0, 0). The offsets below
                // then measure the bounds against r1.
                center = new Point((center.x - rect2.left), (center.y - rect2.top));
                //get the actual rect
                var rect3 = _getInnerRect(render, r1, context, center, scaleSum, rootPointView, startAngle, sweep, innerRadius, offset);
                if (rect3 != null)
                {
                    // With r1 spanning 100 to 500 and rect3 spanning 0 to 300, left is -100 and
                    // right is -200, so the centre moves right by 150, leaving 50 on each side.
                    double left = rect3.left - r1.left;
                    double right = rect3.right - r1.right;
                    double top = rect3.top - r1.top;
                    double bottom = rect3.bottom - r1.bottom;
                    center = _doOffset(center, left, right, top, bottom);
                }
            }
            //render
            SunburstLayout _sunburstLayout = new SunburstLayout();
            _sunburstLayout.covert(rootPointView, center.x, center.y, startAngle, sweep, innerRadius * scaleSum, scaleSum, offset, render);
        }
    }
}
