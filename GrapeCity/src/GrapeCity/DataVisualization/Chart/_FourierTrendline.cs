/*
 * Fits a Fourier model, built from optional order and period, by ordinary least squares multiple
 * regression and stores its fitted function and R-squared.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FourierTrendline: _FunctionalTrendline
    {
        private _Fourier _model;
        public _FourierTrendline(double? order = null, double? period = null)
        {
            _model = new _Fourier(order, period);
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Null entries in xs or ys reach the regression unfiltered.
            var regression = new _OLSMultipleLinearRegression<_Fourier>(_model, xs, ys);
            _function = regression.equation();
            _rSquare = regression.rSquare();
        }
    }
}
