/*
 * Fits a line by ordinary least squares, with null inputs counted as 0, and returns its
 * coefficients. A free intercept gives [intercept, slope]. A fixed intercept on the equation gives
 * [slope] only, and any NaN coefficient gives null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _SimpleLinearRegression<T> : _AbstractLinearRegression<T> where T : _Linear
    {
        public _SimpleLinearRegression(T equation, List<double?> xs, List<double?> ys) : base(equation, xs, ys) { }
        protected override List<double> _regress(List<double?> xss, List<double?> yss)
        {
            List<double> x = xss.map(v => v ?? 0);
            List<double> y = yss.map(v => v ?? 0);
            int n = x.Count;
            double sumx = 0, sumy = 0, sumxSqr = 0, sumxy = 0;

            for (int i = 0; i < n; i++)
            {
                sumx += x[i];
                sumy += y[i];
                sumxSqr += x[i] * x[i];
                sumxy += x[i] * y[i];
            }

            double xa, xb;
            switch (_equation.intercept)
            {
                case null:
                    // These are the closed-form normal-equation solutions. For x=[1,2,3] and
                    // y=[2,4,6]: sums 6, 12, 14, 28 and denominator 42−36=6, so intercept
                    // (168−168)/6=0 and slope (84−72)/6=2.
                    xa = (sumxSqr * sumy - sumx * sumxy) / (n * sumxSqr - sumx * sumx);
                    xb = (n * sumxy - sumx * sumy) / (n * sumxSqr - sumx * sumx);
                    break;
                default:
                    // With the intercept b held fixed, the slope minimises Σ(y−b−mx)². For
                    // x=[1,2], y=[3,5] and b=1: (13−3)/5=2.
                    xb = (sumxy - (double)_equation.intercept * sumx) / sumxSqr;
                    if (Functions.isNaN(xb)) return null;
                    return new List<double> { xb };
            }

            if (Functions.isNaN(xa)) return null;
            if (Functions.isNaN(xb)) return null;

            return new List<double> { xa, xb };
        }
    }
}
