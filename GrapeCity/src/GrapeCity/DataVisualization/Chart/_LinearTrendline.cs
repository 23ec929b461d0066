/*
 * Fits a straight line by simple linear regression, with an optional intercept handed to the
 * model, and stores the fitted function and R-squared.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LinearTrendline: _FunctionalTrendline
    {
        private _Linear _model;
        public _LinearTrendline(double? intercept = null)
        {
            _model = new _Linear(intercept);
        }
        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            var regression = new _SimpleLinearRegression<_Linear>(_model, xs, ys);
            _function = regression.equation();
            _rSquare = regression.rSquare();
        }
    }
}
