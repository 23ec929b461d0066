/*
 * Fits an equation to x/y points through a subclass's regression step and reports the fit together
 * with its coefficient of determination. The constructor runs the abstract regression and passes
 * the coefficients to the equation. Only when the equation accepts them does it mark itself fitted
 * and compute R² as the squared correlation between the actual y values and the equation's
 * predictions. _RSquare wraps that nullable number and renders it as an expression.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RSquare
    {
        private double? rSquareValue;

        public _RSquare(double? rSqaure)
        {
            this.rSquareValue = rSqaure;
        }

        public double? value()
        {
            return this.rSquareValue;
        }

        public Expression expression()
        {
            // With no value there is no expression, so callers get null rather than a formula
            // without a number.
            if (this.rSquareValue == null)
            {
                return null;
            }
            Expression exp = Expression.Variable("R").raise(Expression._multiplyNum(2, 0, true));
            exp.append(Expression.Equal()).append(Expression._multiplyNum((double)this.rSquareValue, 4, false));
            return exp;
        }

    }

    public abstract class _AbstractLinearRegression<T> : ILinearRegression<T> where T : IEquation
    {
        protected T _equation;
        /// <summary>
        /// Subclasses turn the point lists into coefficients in the order their equation's
        /// setCoefficients expects, or return null when no fit is possible; it is called from
        /// inside the base constructor.
        /// </summary>
        protected abstract List<double> _regress(List<double?> xs, List<double?> ys);

        private double? rSquareValue;
        /// <summary>
        /// Set only when the equation accepted the coefficients; equation() and rSquare() check it
        /// before returning anything.
        /// </summary>
        private bool isRegressed;

        /// <summary>
        /// Fits the equation to the points at once. When the regression gives no coefficients, or
        /// the equation refuses them, the regression stays unfitted and equation and rSquare
        /// return nothing.
        /// </summary>
        protected _AbstractLinearRegression(T equation, List<double?> xs, List<double?> ys)
        {
            this._equation = equation;
            List<double> coefficients = this._regress(xs, ys);
            if (coefficients != null && equation.setCoefficients(coefficients))
            {
                this.isRegressed = true;
                this.rSquareValue = this.CalculateRSquare(xs, ys);
            }
        }

        public T equation()
        {
            if (this.isRegressed)
            {
                return _equation;
            }

            // For an unfitted regression of a class type this is null.
            return default(T);
        }

        public _RSquare rSquare()
        {
            if (this.isRegressed)
            {
                return new _RSquare(this.rSquareValue);
            }

            return null;
        }

        private double? CalculateRSquare(List<double?> xs, List<double?> ys)
        {
            if (this._equation == null)
            {
                return null;
            }

            // Each x is run through the fitted equation, so points the equation cannot evaluate,
            // such as x <= 0 for a power curve, become null predictions.
            List<double?> predicted = xs.map(this.EvaluateEquation);
            if (predicted == null)
            {
                return null;
            }

            return this.CorrelationSquare(ys, predicted);
        }

        private double? CorrelationSquare(List<double?> actual, List<double?> predicted)
        {
            List<double> xs = null;
            List<double> ys = null;
            double avgX = 0;
            double avgY = 0;
            double Sxy = 0;
            double Sxx = 0;
            double Syy = 0;
            int i;

            if (actual.Count != predicted.Count)
            {
                return null;
            }

            // Null actuals and null predictions count as 0 rather than being dropped, so they
            // still pull the averages.
            xs = actual.map((a) => a.HasValue ? a.Value : 0d);
            ys = predicted.map((a) => a.HasValue ? a.Value : 0d);

            avgX = xs.reduce((a, b) => a + b, 0) / xs.Count;
            avgY = ys.reduce((a, b) => a + b, 0) / ys.Count;
            Sxy = 0;
            Sxx = 0;
            Syy = 0;
            for (i = 0; i < xs.Count; i++)
            {
                Sxy += (xs.get(i) - avgX) * (ys.get(i) - avgY);
                Sxx += (xs.get(i) - avgX) * (xs.get(i) - avgX);
                Syy += (ys.get(i) - avgY) * (ys.get(i) - avgY);
            }

            // Squared Pearson correlation: for actual [1,2,3] and predicted [2,4,6], the averages
            // are 2 and 4, Sxy is 4, Sxx is 2 and Syy is 8, so the result is 16/16 = 1. Empty or
            // constant lists make the denominator 0, which gives NaN or infinity rather than null.
            return Sxy * Sxy / (Sxx * Syy);
        }

        private double? EvaluateEquation(double? x)
        {
            return _equation.Evaluate(x);
        }
    }
}
