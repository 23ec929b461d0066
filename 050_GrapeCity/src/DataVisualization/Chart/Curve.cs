using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Bezier curve arithmetic for one coordinate at a time (x or y), as the path hit test needs
    /// it: values at a parameter t, parameters where the curve reaches a value, extrema, and the
    /// distance from a point to the curve. Only parameters in [0, 1] are reported.
    /// </summary>
    public class Curve
    {
        private const double Epsilon = 1e-8;
        private const int ProjectSamples = 20;
        private const double ProjectPrecision = 1e-4;

        private static bool isAroundZero(double value)
        {
            return value > -Epsilon && value < Epsilon;
        }

        private static bool inUnitRange(double t)
        {
            return t >= 0 && t <= 1;
        }

        public double cubicAt(double p0, double p1, double p2, double p3, double t)
        {
            var s = 1 - t;
            return s * s * (s * p0 + 3 * t * p1) + t * t * (t * p3 + 3 * s * p2);
        }

        public double quadraticAt(double p0, double p1, double p2, double t)
        {
            var s = 1 - t;
            return s * (s * p0 + 2 * t * p1) + t * t * p2;
        }

        /// <summary>
        /// Writes the parameters in [0, 1] where the cubic curve equals value into roots and
        /// returns how many there are (at most three).
        /// </summary>
        public int cubicRootAt(double p0, double p1, double p2, double p3, double value, List<double> roots)
        {
            // The curve as a polynomial a*t^3 + b*t^2 + c*t + d in t.
            var a = p3 + 3 * (p1 - p2) - p0;
            var b = 3 * (p2 - 2 * p1 + p0);
            var c = 3 * (p1 - p0);
            var d = p0 - value;
            if (isAroundZero(a))
            {
                return solveQuadratic(b, c, d, roots);
            }
            // Divided by a and shifted by t = u - B/3 it becomes u^3 + p*u + q = 0.
            var B = b / a;
            var C = c / a;
            var D = d / a;
            var shift = -B / 3;
            var p = C - B * B / 3;
            var q = 2 * B * B * B / 27 - B * C / 3 + D;
            var discriminant = q * q / 4 + p * p * p / 27;
            var count = 0;
            if (isAroundZero(discriminant))
            {
                if (isAroundZero(p))
                {
                    count = addRoot(shift, roots, count);
                }
                else
                {
                    count = addRoot(3 * q / p + shift, roots, count);
                    count = addRoot(-3 * q / (2 * p) + shift, roots, count);
                }
            }
            else if (discriminant > 0)
            {
                var sqrtDiscriminant = System.Math.Sqrt(discriminant);
                var u = cubeRoot(-q / 2 + sqrtDiscriminant) + cubeRoot(-q / 2 - sqrtDiscriminant);
                count = addRoot(u + shift, roots, count);
            }
            else
            {
                // Three real roots, found with the trigonometric form.
                var r = System.Math.Sqrt(-p / 3);
                var cosine = -q / (2 * r * r * r);
                cosine = cosine > 1 ? 1 : (cosine < -1 ? -1 : cosine);
                var phi = System.Math.Acos(cosine);
                for (var k = 0; k < 3; k++)
                {
                    count = addRoot(2 * r * System.Math.Cos((phi - 2 * System.Math.PI * k) / 3) + shift, roots, count);
                }
            }
            return count;
        }

        /// <summary>
        /// Writes the parameters in [0, 1] where the quadratic curve equals value into roots and
        /// returns how many there are (at most two).
        /// </summary>
        public int quadraticRootAt(double p0, double p1, double p2, double value, List<double> roots)
        {
            return solveQuadratic(p0 - 2 * p1 + p2, 2 * (p1 - p0), p0 - value, roots);
        }

        /// <summary>
        /// Writes the parameters in [0, 1] where the cubic curve turns (its derivative is zero)
        /// into extrema and returns how many there are (at most two).
        /// </summary>
        public int cubicExtrema(double p0, double p1, double p2, double p3, List<double> extrema)
        {
            // The derivative divided by 3: a*t^2 + b*t + c.
            var a = p3 - 3 * p2 + 3 * p1 - p0;
            var b = 2 * (p2 - 2 * p1 + p0);
            var c = p1 - p0;
            return solveQuadratic(a, b, c, extrema);
        }

        /// <summary>
        /// The parameter where the quadratic curve turns; -1 when it has none (a straight run).
        /// The value may lie outside [0, 1].
        /// </summary>
        public double quadraticExtremum(double p0, double p1, double p2)
        {
            var divider = p0 - 2 * p1 + p2;
            if (isAroundZero(divider))
            {
                return -1;
            }
            return (p0 - p1) / divider;
        }

        /// <summary>
        /// Distance from (x, y) to the cubic curve; when nearest is given, it receives the nearest
        /// point on the curve.
        /// </summary>
        public double cubicProjectPoint(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double x, double y, IPoint nearest)
        {
            return projectPoint(t => cubicAt(x0, x1, x2, x3, t), t => cubicAt(y0, y1, y2, y3, t), x, y, nearest);
        }

        /// <summary>
        /// Distance from (x, y) to the quadratic curve; when nearest is given, it receives the
        /// nearest point on the curve.
        /// </summary>
        public double quadraticProjectPoint(double x0, double y0, double x1, double y1, double x2, double y2, double x, double y, IPoint nearest)
        {
            return projectPoint(t => quadraticAt(x0, x1, x2, t), t => quadraticAt(y0, y1, y2, t), x, y, nearest);
        }

        private static double projectPoint(System.Func<double, double> xAt, System.Func<double, double> yAt, double x, double y, IPoint nearest)
        {
            System.Func<double, double> distanceSquared = t =>
            {
                var dx = xAt(t) - x;
                var dy = yAt(t) - y;
                return dx * dx + dy * dy;
            };
            // Coarse samples find the closest stretch, then the step is halved around the best t.
            var bestT = 0d;
            var best = double.MaxValue;
            for (var i = 0; i <= ProjectSamples; i++)
            {
                var t = (double)i / ProjectSamples;
                var d = distanceSquared(t);
                if (d < best)
                {
                    best = d;
                    bestT = t;
                }
            }
            var step = 1d / ProjectSamples;
            while (step > ProjectPrecision)
            {
                var before = bestT - step;
                var after = bestT + step;
                double d;
                if (before >= 0 && (d = distanceSquared(before)) < best)
                {
                    best = d;
                    bestT = before;
                }
                else if (after <= 1 && (d = distanceSquared(after)) < best)
                {
                    best = d;
                    bestT = after;
                }
                else
                {
                    step /= 2;
                }
            }
            if (nearest != null)
            {
                nearest.x = xAt(bestT);
                nearest.y = yAt(bestT);
            }
            return System.Math.Sqrt(best);
        }

        private static int solveQuadratic(double a, double b, double c, List<double> roots)
        {
            var count = 0;
            if (isAroundZero(a))
            {
                if (!isAroundZero(b))
                {
                    count = addRoot(-c / b, roots, count);
                }
                return count;
            }
            var discriminant = b * b - 4 * a * c;
            if (isAroundZero(discriminant))
            {
                return addRoot(-b / (2 * a), roots, count);
            }
            if (discriminant > 0)
            {
                var sqrtDiscriminant = System.Math.Sqrt(discriminant);
                count = addRoot((-b + sqrtDiscriminant) / (2 * a), roots, count);
                count = addRoot((-b - sqrtDiscriminant) / (2 * a), roots, count);
            }
            return count;
        }

        private static int addRoot(double t, List<double> roots, int count)
        {
            if (!inUnitRange(t))
            {
                return count;
            }
            if (count < roots.Count)
            {
                roots[count] = t;
            }
            else
            {
                roots.Add(t);
            }
            return count + 1;
        }

        private static double cubeRoot(double value)
        {
            return value < 0 ? -System.Math.Pow(-value, 1d / 3) : System.Math.Pow(value, 1d / 3);
        }
    }
}
