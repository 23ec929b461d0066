/*
 * Fits an exponential model by ordinary least squares multiple regression and stores the fitted
 * function and R-squared.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExponentialTrendline: _FunctionalTrendline
    {
        private _Exponential _model;
        public _ExponentialTrendline(double? intercept = null)
        {
            _model = new _Exponential(intercept);
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Any missing or non-positive y aborts the fit, leaving the function and R-squared as
            // they were before (null if never fitted).
            if(ys.some(y => !y.HasValue || y <= 0))
            {
                return;
            }

            var regression = new _OLSMultipleLinearRegression<_Exponential>(_model, xs, ys);
            _function = regression.equation();
            _rSquare = regression.rSquare();
        }
    }
}
