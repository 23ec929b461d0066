/*
 * Splits a line's symbol points into consecutive segments wherever the stroke style changes
 * between neighbouring points, so that each segment is drawn with one style. _buildLineSegments
 * reads every point's style once and walks adjacent pairs, using _shouldSkip and _equalsColorWith
 * to decide whether two styles draw alike. At each change it closes a segment, and neighbouring
 * segments share the boundary point. Each segment also receives the points just before and after
 * it, which for BezierCurve may wrap around the ends. Subclasses create the actual segment objects
 * through _createLineSegment.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Linq;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.ComponentModel;
    using static GrapeCity.DataVisualization.TypeScript.TsIntExtension;
    using System.Collections.Generic;
    public abstract class _BaseLineSegmentsBuilder<TSymbolPoint, TLineSegment> : ILineSegmentsBuilder<TSymbolPoint, TLineSegment>	where TSymbolPoint : ISymbolPoint where TLineSegment : ILineSegment
    {
        /// <summary>
        /// Subclasses turn a run of points, its outer neighbours (which may be default) and the
        /// run's style into a segment object.
        /// </summary>
        protected abstract TLineSegment _createLineSegment(List<TSymbolPoint> symbolPoints, TSymbolPoint prePoint, TSymbolPoint nextPoint, IStyle style);
        /// <summary>
        /// Example with four points styled A, A, B, B: comparing points 1 and 2 closes segment
        /// [0,1] with style A, points 2 and 3 match, and the tail becomes [1,2,3] with style B; the
        /// first point's style is never compared.
        /// </summary>
        public List<TLineSegment> _buildLineSegments(List<TSymbolPoint> line, LineAspect lineAspect)
        {
            var self = this;

            var lineSegments = new List<TLineSegment>();

            var symbolPoints = line;
            var n = symbolPoints.Count;
            // Zero or one point cannot form a line, so an empty list is returned.
            if (n <= 1)
            {
                return lineSegments;
            }

            var styles = symbolPoints.Select(_ => _._getStyle()).ToList();

            var startIndex = 0;
            var last = 1;
            IStyle colorMapped, colorTo;
            // Compares each pair (last, last+1) and stops before the final point, because the tail
            // after the last change is built after the loop.
            while (last < n - 1)
            {
                colorMapped = styles.@get(last);
                colorTo = styles.@get(last + 1);
                // Styles that draw alike extend the current run instead of closing it.
                if (self._shouldSkip(colorTo, colorMapped))
                {
                    last += 1;
                    continue;
                }

                // The segment covers startIndex through last and takes the style of the point at
                // last, the boundary where the change begins.
                var s = symbolPoints.slice(startIndex, last + 1);
                var p = self._getPrePoint(startIndex, symbolPoints, lineAspect);
                var nt = self._getNextPoint(last, symbolPoints, lineAspect);
                var st = colorMapped;
                var sg = self._createLineSegment(s, p, nt, st);
                lineSegments.push(sg);
                // The next segment starts at the boundary point, so both segments share it and the
                // drawn line has no gap.
                startIndex = last;
                last += 1;
            }

            // The final segment takes the last point's style and uses the overloads without
            // lineAspect, so its neighbours never wrap and it has no next point.
            var slice = symbolPoints.slice(startIndex);
            var prePoint = self._getPrePoint(startIndex, symbolPoints);
            var nextPoint = self._getNextPoint(startIndex, symbolPoints);
            var style = styles[n - 1];
            var seg = self._createLineSegment(slice, prePoint, nextPoint, style);
            lineSegments.push(seg);
            return lineSegments;
        }
        /// <summary>
        /// Two nulls draw alike, and a single null matches only a style that sets no stroke,
        /// opacity, width or dash pattern; otherwise width, opacity, colour and dash array must all
        /// match.
        /// </summary>
        private bool _shouldSkip(IStyle a, IStyle b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                var single = a ?? b;
                return single.stroke == null && single.strokeOpacity == null && single.strokeWidth == null && single.strokeDasharray == null;
            }

            var strokeWidthA = a.strokeWidth;
            var strokeWidthB = b.strokeWidth;
            if (strokeWidthA != strokeWidthB)
            {
                return false;
            }

            var strokeOpacityA = a.strokeOpacity;
            var strokeOpacityB = b.strokeOpacity;
            if (strokeOpacityA != strokeOpacityB)
            {
                return false;
            }

            if (!_equalsColorWith(a.stroke, b.stroke))
            {
                return false;
            }

            return a.strokeDasharray == b.strokeDasharray;
        }

        /// <summary>
        /// Two null colours are equal and one null makes them unequal; otherwise the colour's own
        /// equalsWith decides.
        /// </summary>
        private bool _equalsColorWith(IColor a, IColor b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }

            return a.equalsWith(b);
        }

        /// <summary>
        /// At the first point, BezierCurve wraps to the last point (n=5, i=0 gives index 4); other
        /// aspects get default.
        /// </summary>
        private TSymbolPoint _getPrePoint(int i, List<TSymbolPoint> original, LineAspect lineAspect)
        {
            if (i > 0)
            {
                return original.@get(i - 1);
            }
            switch (lineAspect)
            {
                case LineAspect.BezierCurve:
                    var n = original.Count;
                    return original.@get((i + n - 1) % n);
            }

            return default(TSymbolPoint);
        }

        /// <summary>
        /// Past the last point, BezierCurve wraps to index (i+1)%n, which is 0 for i=n-1; other
        /// aspects get default.
        /// </summary>
        private TSymbolPoint _getNextPoint(int i, List<TSymbolPoint> original, LineAspect lineAspect)
        {
            var n = original.Count;
            if (i + 1 < n)
            {
                return original.@get(i + 1);
            }
            switch (lineAspect)
            {
                case LineAspect.BezierCurve:
                    return original.@get((i + 1) % n);
            }

            return default(TSymbolPoint);
        }

        /// <summary>
        /// Gives the final segment the point before it, or default when the segment starts at index
        /// 0.
        /// </summary>
        private TSymbolPoint _getPrePoint(int i, List<TSymbolPoint> original)
        {
            if (i <= 0)
            {
                return default(TSymbolPoint);
            }

            return original.@get(i - 1);
        }

        /// <summary>
        /// Returns default for any index, so the final segment gets no next point.
        /// </summary>
        private TSymbolPoint _getNextPoint(int i, List<TSymbolPoint> original)
        {
            return default(TSymbolPoint);
        }
    }
}
