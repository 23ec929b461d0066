/*
 * Numeric helpers that sample a one-variable function or a parametric curve at regular steps. They
 * find turning points, the lowest sample, evenly spaced parameter values and an approximate arc
 * length. Every result comes from sampling alone, so accuracy depends on the step or point count
 * the caller passes, and a feature narrower than one step can be missed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class CurveMath
    {
        /// <summary>
        /// Walks the samples and yields a point wherever the slope changes sign, treating changes
        /// no larger than precision as flat. Example: f(x)=(x-2)^2 on 0..4 with step 1 and
        /// precision 0.1 gives deltas -3, -1, 1, 3; the sign flip between x=2 and x=3 yields (2.5,
        /// 0.5), the midpoint of that step.
        /// </summary>
        public static IEnumerable<PointF> Extremums(float rangeStart, float rangeEnd, Func<float, float> func, float step, float precision)
        {
            if(rangeEnd - rangeStart < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(rangeEnd));
            }

            if(step < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(step));
            }
            
            if(precision < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(precision));
            }

            // Null until the first step whose change exceeds precision; true means rising and
            // false means falling.
            bool? sigh = null;

            float prevY = func(rangeStart);
            bool skip = false;
            float prevX = 0;
            float prevY1 = 0;

            for(var x = rangeStart + step; x <= rangeEnd; x += step)
            {
                var cy = func(x);
                var deltaC = cy - prevY;
                var ady = Math.Abs(deltaC);
                if(sigh != null)
                { 
                    // A flat run begins here. Its start x and y are remembered so that a turning
                    // point inside a plateau is reported at the plateau's middle rather than at
                    // its edge.
                    if(ady <= precision)
                    {
                        if (!skip)
                        {
                            skip = true;
                            prevX = x - step;
                            prevY1 = prevY;
                        }
                    }
                    else
                    {
                        if (sigh.Value != deltaC > precision)
                        {

                            yield return skip ? new PointF((x + prevX) / 2, (cy + prevY1) / 2) : new PointF(x - step / 2, (cy + prevY) / 2);
                        }

                        skip = false;
                    }
                }

                // During a flat run the direction keeps its value from before the run, so a rise,
                // then a plateau, then another rise yields no point.
                if (!skip)
                {

                    if (deltaC > precision)
                    {
                        sigh = true;
                    }
                    else if(deltaC < -precision)
                    {
                        sigh = false;
                    }
                }
                prevY = cy;
            }
        }

        /// <summary>
        /// Returns the sampled point with the smallest y. The test is true on the first sample
        /// because any comparison with NaN is false; after that it is true only for a strictly
        /// smaller y, so ties keep the earliest x.
        /// </summary>
        public static PointF Min(float rangeStart, float rangeEnd, Func<float, float> f, float step)
        {
            if (rangeEnd - rangeStart < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(rangeEnd));
            }

            if (step < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(step));
            }

            var minX = rangeStart;
            var minY = float.NaN;
            for (var x = rangeStart; x <= rangeEnd; x += step)
            {
                var y = f(x);
                if(!(y >= minY))
                {
                    minX = x;
                    minY = y;
                }
            }

            return new PointF(minX, minY);
        }

        public static float Length(Func<float, PointF> f, float rangeStart, float rangeEnd, int pointsCount)
        {
            return PolyLength(Range(rangeStart, rangeEnd, pointsCount).Select(f));
        }

        public static IEnumerable<float> Range(float rangeStart, float rangeEnd, int pointsCount)
        {
            if (rangeEnd - rangeStart < double.Epsilon)
            {
                yield break;
            }

            // pointsCount interior points split the span into pointsCount+1 steps. For 0..1 with
            // pointsCount 3 the step is 0.25 and the values are 0, 0.25, 0.5, 0.75 and 1.
            var step = (rangeEnd - rangeStart) / (pointsCount + 1);
            for (var x = rangeStart; x <= rangeEnd; x += step)
            {
                yield return x;
            }
        }

        /// <summary>
        /// Sums the straight segment lengths between consecutive points; fewer than two points give
        /// 0.
        /// </summary>
        static float PolyLength(IEnumerable<PointF> polyPoints)
        {
            using (var en = polyPoints.GetEnumerator())
            {
                if (!en.MoveNext()) return 0;
                var p1 = en.Current;
                float sum = 0;
                while (en.MoveNext())
                {
                    var p2 = en.Current;
                    sum += Length(p1, p2);
                    p1 = p2;
                }

                return sum;
            }
        }

        /// <summary>
        /// Refines a polyline until its length settles. Each pass inserts a sample halfway between
        /// every pair of neighbouring points, doubling the segment count. The loop stops once the
        /// new length differs from the previous one by no more than maxDelta. With startPoinsCount
        /// 0 the passes use 3, 5, 9, ... points.
        /// </summary>
        public static float Length(Func<float, PointF> f, float rangeStart, float rangeEnd, int startPoinsCount, float maxDelta)
        {
            if (rangeEnd - rangeStart < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(rangeEnd));
            }

            if (startPoinsCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(startPoinsCount));
            }

            if (maxDelta < double.Epsilon)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDelta));
            }

            var pointsList = new List<PointF>();
            // Evenly spaced points including both ends, so pointsList[0] exists.
            pointsList.AddRange(Enumerable.Range(0, startPoinsCount + 2)
                .Select(i => i == startPoinsCount + 1 ? rangeEnd : rangeStart + (rangeEnd - rangeStart) * i / (startPoinsCount + 1))
                .Select(f));
            var length = PolyLength(pointsList);
            float deltaLength = 0;
            do
            {
                var realPolyPointList = new List<PointF> { pointsList[0] };

                var step = (rangeEnd - rangeStart) / (pointsList.Count - 1);
                // The points stay evenly spaced, so starting half a step in and advancing one step
                // at a time puts each new sample exactly between two existing ones.
                var x = rangeStart + step / 2;

                for (var i = 1; i < pointsList.Count; i++)
                {
                    realPolyPointList.Add(f(x));
                    realPolyPointList.Add(pointsList[i]);
                    x += step;
                }

                var realLength = PolyLength(realPolyPointList);
                deltaLength = Math.Abs(length - realLength);
                length = realLength;
                pointsList = realPolyPointList;
            } while (deltaLength > maxDelta);

            return length;
        }

        static float Length(PointF a, PointF b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
