/*
 * Fits a logarithmic trendline by least-squares regression with the _Logarithmic model, then
 * stores the resulting function and R squared.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LogarithmicTrendline : _FunctionalTrendline
    {
        private readonly _Logarithmic _weirdLogarithmic;

        public _LogarithmicTrendline()
        {
            _weirdLogarithmic = new _Logarithmic();
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // The logarithm is undefined for x ≤ 0 and nulls can't be fitted. Such data skips the
            // fit and leaves the function and R squared unchanged.
            if (xs.some(a => !a.HasValue || a <= 0))
                return;

            var regression = new _OLSMultipleLinearRegression<_Logarithmic>(_weirdLogarithmic, xs, ys);
            this._function = regression.equation();
            this._rSquare = regression.rSquare();
        }
    }
}
