/*
 * Computes linear, quadratic and cubic Bézier values by nesting linear steps, samples an
 * ICurveLerp at evenly spaced t, and splits a total into whole parts by weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CurveLerp
    {
        /// <summary>
        /// Returns p1 at t = 0 and p2 at t = 1, and extrapolates for t outside that range.
        /// </summary>
        public static double _linear(double p1, double p2, double t)
        {
            return p1 + (p2 - p1) * t;
        }

        public static double _quadBezier(double p1, double p2, double p3, double t)
        {
            return _linear(_linear(p1, p2, t), _linear(p2, p3, t), t);
        }

        public static double _cubicBezier(double p1, double p2, double p3, double p4, double t)
        {
            return _quadBezier(_linear(p1, p2, t), _linear(p2, p3, t), _linear(p3, p4, t), t);
        }
        /// <summary>
        /// Floors each weight's share of total, then adds leftover units one at a time to random
        /// entries, so results can vary between calls. For example, total 10 with weights 1,1,1
        /// gives 3,3,3, and then one random entry becomes 4.
        /// </summary>
        public static List<double> _getAppropriateLerpSizes(double total, List<double> weights)
        {
            var lastNum = weights.reduce((a, b) => a + b, 0);
            var res = new List<double>();
            foreach (var w in weights.map(x => x / lastNum))
            {
                res.push(GrapeCity.DataVisualization.TypeScript.Math.floor(w * total));
            }
            var rest = total - res.reduce((a, b) => a + b, 0);
            var len = res.Count;

            while (rest > 0)
            {
                var index = GrapeCity.DataVisualization.TypeScript.Math.floor(GrapeCity.DataVisualization.TypeScript.Math.random() * len);
                res.@set(index, res.@get(index) + 1);
                rest--;
            }
            return res;
        }
        public static List<double> _lerpBy(ICurveLerp lerp, double size)
        {
            var minus = GetLerpStep(size);
            var res = new List<double>();
            double c = 0;
            do
            {
                res.push(lerp._lerp(c));
                c += minus;
            }
            while (c <= 1);
            // Rounding in c can carry it past 1 before the final sample, so t = 1 is appended if
            // too few values were taken.
            if (res.Count < size)
            {
                res.push(lerp._lerp(1));
            }
            return res;
        }

        private static double GetLerpStep(double size)
        {
            // A size below 3 gives a step of 1, which samples only t = 0 and t = 1.
            if (size < 3) return 1;
            return 1 / (size - 1);
        }
    }
}
