/*
 * Fits a power trendline by least-squares regression with the _Power model, then stores the
 * function and R squared.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PowerTrendline : _FunctionalTrendline
    {
        private readonly _Power _weirdPower;

        public _PowerTrendline()
        {
            _weirdPower = new _Power();
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // The index b pairs each x with its y. Any null or non-positive value on either axis
            // skips the fit and leaves earlier results unchanged.
            if (xs.some(
                    (a, b) =>
                    {
                        double? y = ys.get(b);
                        return !a.HasValue ||
                            a <= 0 ||
                            !y.HasValue ||
                            y <= 0;
                    }
                )
            )
            {
                return;
            }

            var regression = new _OLSMultipleLinearRegression<_Power>(this._weirdPower, xs, ys);
            this._function = regression.equation();
            this._rSquare = regression.rSquare();
        }
    }
}
