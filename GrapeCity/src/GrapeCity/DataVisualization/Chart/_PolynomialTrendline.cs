/*
 * Fits a polynomial trendline by least-squares regression. Without a fixed intercept, the data is
 * first normalized by linear normalizers built from xs and ys, and the polynomial is fitted in
 * that space. The stored function then wraps the polynomial with both normalizers. With an
 * intercept, the raw values are fitted directly.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PolynomialTrendline : _FunctionalTrendline
    {
        private readonly _Polynomial _weirdPolynomial;
        private readonly double? _intercept;
        /// <summary>
        /// Rebuilt on each fit without an intercept, and read by the map helpers below.
        /// </summary>
        private LinearNormalizer _xNormalizer;
        private LinearNormalizer _yNormalizer;

        public _PolynomialTrendline(
            double? order = null,
            double? intercept = null
        )
        {
            this._weirdPolynomial = new _Polynomial(order, intercept);
            this._intercept = intercept;
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            if (!this._intercept.HasValue)
            {
                this._xNormalizer = LinearNormalizer.FromValues(xs);
                this._yNormalizer = LinearNormalizer.FromValues(ys);

                xs = xs.map(this._xNormalize);
                ys = ys.map(this._yNormalize);

                _OLSMultipleLinearRegression<_Polynomial> regression = new _OLSMultipleLinearRegression<_Polynomial>(this._weirdPolynomial, xs, ys);
                _Polynomial polynomial = regression.equation();
                // A null equation means the regression found no fit, so both results are cleared.
                if (polynomial == null)
                {
                    this._function = null;
                    this._rSquare = null;
                    return;
                }

                // The clone is rescaled into raw units for the displayed expression, while the
                // original stays in normalized space inside the composite. For xs from 10 to 20,
                // the x axis is scaled by 1/10 and shifted by −10.
                _Polynomial expression = polynomial.clone();
                expression.scaleX((1) / (this._xNormalizer.max - this._xNormalizer.min));
                expression.translateX(-this._xNormalizer.min);

                expression.scaleY(this._yNormalizer.max - this._yNormalizer.min);
                expression.translateY(this._yNormalizer.min);

                _CompositeFunction compositeFunction = new _CompositeFunction(new List<IFunction> {
                  this._yNormalizer.Invert(),
                  polynomial,
                  this._xNormalizer
                });
                compositeFunction.setExpression(expression.expression());
                this._function = compositeFunction;
                this._rSquare = regression.rSquare();
            }
            else
            {
                // A fixed intercept is given in raw units, which the normalizing shift would
                // alter, so this branch fits without normalizing.
                _OLSMultipleLinearRegression<_Polynomial> regression = new _OLSMultipleLinearRegression<_Polynomial>(this._weirdPolynomial, xs, ys);
                this._function = regression.equation();
                this._rSquare = regression.rSquare();
            }
        }

        private double? _xNormalize(double? a)
        {
            return this._xNormalizer.Evaluate(a);
        }

        private double? _yNormalize(double? a)
        {
            return this._yNormalizer.Evaluate(a);
        }
    }
}
