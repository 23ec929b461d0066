/*
 * Fits trendlines to chart series data. The weighted moving average slides a window over paired xs
 * and ys and builds a new polyline from it. The functional trendlines share a base class that
 * checks the input lists and then hands them to a subclass. Each subclass fits a regression model
 * and stores the fitted function and its R-squared value. Callers run _fit first and then read the
 * results through _getFunction and _getRSquare, which stay null until a fit assigns them.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class WeightedMovingAverageTrendline : MovingAverageTrendline
    {
        public WeightedMovingAverageTrendline(double? period) : base(period)
        {
        }

        /// <summary>
        /// The newest point in each window gets weight period and the oldest gets weight 1, and the
        /// total is divided by period*(period+1)/2. Each output sits at the x of its window's last
        /// input, so n inputs give n-period+1 outputs.
        /// </summary>
        public override IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null || ys == null || xs.Count != ys.Count || xs.Count == 0)
                return new _Polyline(new List<double>(), new List<double>());

            // Period must be set, because .Value on a null double? throws.
            double period = this.period.Value;

            // The window is capped at one less than the point count, so 4 points with a period of
            // 5 use a window of 3. A single point gives 0 and an empty result.
            if (period > xs.Count - 1)
                period = xs.Count - 1;

            if (period <= 0)
                return new _Polyline(new List<double>(), new List<double>());

            // sum holds the plain total of the window and weightedSum holds its weighted total.
            double sum = 0;
            double weightedSum = 0;
            double count;

            for (int i = 0; i < period; i++)
            {
                count = i + 1;

                weightedSum += count * ys.get(i);
                sum += ys.get(i);
            }

            // Example: ys 1,2,3,4 with period 3 give weightedSum 1+4+9=14 and sum 6, so the first
            // value is 14/6 ≈ 2.33 at xs[2].
            List<double> newXs = new List<double> { xs.get(period - 1) };

            List<double> newYs = new List<double> { weightedSum / (period * (period + 1) / 2) };

            double x2 = period;
           
            while (x2 < xs.Count)
            {
                // Moving the window lowers every old weight by one, which is the same as
                // subtracting the old plain sum, and this also drops the leaving point, whose
                // weight falls to 0. The new point is added at full weight. This line must run
                // before sum is updated: 14 + 3*4 - 6 = 20, which equals 2*1 + 3*2 + 4*3.
                weightedSum = weightedSum + period * ys.get(x2) - sum;

                // Removes the point leaving the window: 6 + 4 - 1 = 9.
                sum += ys.get(x2) - ys.get(x2 - period);

                newXs.push(xs.get(x2));
                newYs.push(weightedSum / (period * (period + 1) / 2));

                x2++;
            }

            return new _Polyline(newXs, newYs);
        }
    }

    /// <summary>
    /// Base for trendlines that compute a polyline directly from the data points. queryInterface
    /// returns null for every name.
    /// </summary>
    public abstract class DiscretePointTrendline : IQueryInterface
    {
        public abstract IPolyline _calc(List<double> xs, List<double> ys);
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }

    public class _ExponentialTrendline : _FunctionalTrendline
    {
        private _Exponential _exponential;

        public _ExponentialTrendline(double? intercept = null)
        {
            _exponential = new _Exponential(intercept);
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Any missing or non-positive y skips the fit and leaves the current function and
            // R-squared unchanged.
            if (ys.some(a => (a.HasValue && a <= 0) || !a.HasValue))
                return;

            var reg = new _OLSMultipleLinearRegression<_Exponential>(_exponential, xs, ys);

            this._function = reg.equation();
            this._rSquare = reg.rSquare();
        }
    }

    public abstract class _FunctionalTrendline
    {
        protected IFunction _function;
        protected _RSquare _rSquare;

        public _FunctionalTrendline()
        {
            _function = null;
            _rSquare = null;
        }

        protected abstract void _internalFit(List<double?> xs, List<double?> ys);

        public void _fit(List<double?> xs, List<double?> ys)
        {
            // Null lists, lists of unequal length or empty input return without fitting, so any
            // values from an earlier fit are kept.
            if (xs == null || ys == null || xs.Count != ys.Count || xs.Count <= 0)
                return;

            _internalFit(xs, ys);
        }

        public IFunction _getFunction()
        {
            return this._function;
        }
        public _RSquare _getRSquare()
        {
            return this._rSquare;
        }
    }

    public class _FourierTrendline : _FunctionalTrendline
    {
        private _Fourier _fourier;

        public _FourierTrendline(double? order = null, double? period = null)
        {
            _fourier = new _Fourier(order, period);
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Unlike the exponential, logarithmic and power fits, this one filters no points
            // before the regression.
            var reg = new _OLSMultipleLinearRegression<_Fourier>(_fourier, xs, ys);

            this._function = reg.equation();
            this._rSquare = reg.rSquare();
        }
    }

    public class _LinearTrendline : _FunctionalTrendline
    {
        private _Linear _linear;

        public _LinearTrendline(double? intercept = null)
        {
            _linear = new _Linear(intercept);
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Uses the simple regression rather than the multiple one, and the optional intercept
            // is carried by _Linear.
            var reg = new _SimpleLinearRegression<_Linear>(_linear, xs, ys);

            this._function = reg.equation();
            this._rSquare = reg.rSquare();
        }
    }

    public class _LogarithmicTrendline : _FunctionalTrendline
    {
        private _Logarithmic _logarithmic;

        public _LogarithmicTrendline()
        {
            _logarithmic = new _Logarithmic();
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // Any missing or non-positive x skips the fit.
            if (xs.some(a => (a.HasValue && a <= 0) || !a.HasValue))
                return;

            var reg = new _OLSMultipleLinearRegression<_Logarithmic>(_logarithmic, xs, ys);

            this._function = reg.equation();
            this._rSquare = reg.rSquare();
        }
    }

    public class _PolynomialTrendline : _FunctionalTrendline
    {
        _Polynomial _polynomial;
        double? _intercept;
        LinearNormalizer xNormalizer;
        LinearNormalizer yNormalizer;

        public _PolynomialTrendline(double? order = null, double? intercept = null)
        {
            _polynomial = new _Polynomial(order, intercept);
            this._intercept = intercept;
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // When an intercept is given, the raw points are fitted directly and no normalization
            // is done.
            if (this._intercept.HasValue)
            {
                var reg2 = new _OLSMultipleLinearRegression<_Polynomial>(this._polynomial, xs, ys);
                this._function = reg2.equation();
                this._rSquare = reg2.rSquare();
                return;
            }

            // The normalizers are built from the input's own range and kept in fields, because
            // _normalizeX, _normalizeY and the composite function all use them.
            xNormalizer = LinearNormalizer.from(xs);
            yNormalizer = LinearNormalizer.from(ys);

            var normXs = xs.map(a => this._normalizeX(a));
            var normYs = ys.map(a => this._normalizeY(a));

            var regression = new _OLSMultipleLinearRegression<_Polynomial>(this._polynomial, normXs, normYs);
            var func = regression.equation();

            // A failed regression clears both results rather than keeping an earlier fit.
            if (func == null)
            {
                this._function = null;
                this._rSquare = null;
                return;
            }

            // The clone's expression is scaled by each normalizer's max-min range and shifted by
            // its min. The fitted func is left unchanged.
            var inv = func.clone();
            inv.scaleX(1 / (xNormalizer.max - xNormalizer.min));
            inv.translateX(-xNormalizer.min);
            inv.scaleY(yNormalizer.max - yNormalizer.min);
            inv.translateY(yNormalizer.min);

            // The composite holds the inverse y normalizer, the normalized fit and the x
            // normalizer, and it takes its expression from the rescaled clone.
            var composite = new _CompositeFunction(new List<IFunction> { yNormalizer.inv(), func, xNormalizer });
            composite.setExpression(inv.expression());

            this._function = composite;
            // R-squared is taken from the regression on the normalized values.
            this._rSquare = regression.rSquare();
        }
        private double? _normalizeX(double? x)
        {
            return this.xNormalizer.y(x);
        }

        private double? _normalizeY(double? y)
        {
            return this.yNormalizer.y(y);
        }
    }

    public class _PowerTrendline : _FunctionalTrendline
    {
        _Power _power;

        public _PowerTrendline()
        {
            _power = new _Power();
        }

        protected override void _internalFit(List<double?> xs, List<double?> ys)
        {
            // A point is rejected when its x, or the y at the same index, is missing or not
            // positive. One rejected point stops the whole fit.
            Func<double?, int, bool> missingOrNonPositive = (a, b) =>
            {
                double? y = ys.get(b);
                return !a.HasValue || !y.HasValue || a <= 0 || y <= 0;
            };
            
            if (xs.some(missingOrNonPositive))
                return;

            var reg = new _OLSMultipleLinearRegression<_Power>(this._power, xs, ys);

            this._function = reg.equation();
            this._rSquare = reg.rSquare();
        }
    }
}
