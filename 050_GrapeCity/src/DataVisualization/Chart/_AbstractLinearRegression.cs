/*
 * Base for regressions that fit an equation of type T. Subclasses turn xs and ys into coefficients
 * through _regress, and the base holds the fitted _equation. equation and rSquare return results
 * only once _regressed is true. R² is found by predicting each x through the equation and squaring
 * the correlation of those predictions with the actual ys.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base class for linear regressions.
    /// </summary>
    public abstract class _AbstractLinearRegression<T> : ILinearRegression<T> where T : IEquation
    {
        /// <summary>
        /// The fitted equation, which predict reads; calculateRSquare checks it for null first.
        /// </summary>
        protected T _equation;

        private double? _rSquareValue;

        /// <summary>
        /// While this is false, equation returns default(T) and rSquare returns null.
        /// </summary>
        private bool _regressed;

        protected abstract List<double> _regress(List<double?> xs, List<double?> ys);

        public T equation()
        {
            if (_regressed)
            {
                return _equation;
            }

            return default(T);
        }

        public _RSquare rSquare()
        {
            if (_regressed)
            {
                return new _RSquare(_rSquareValue);
            }

            return null;
        }

        private double? calculateRSquare(List<double?> xs, List<double?> ys)
        {
            if (_equation == null)
            {
                return null;
            }

            // This gives one prediction per x, which is null wherever the equation yields null.
            List<double?> predicted = ArrayExtension.map<double?, double?>(xs, predict);
            if (predicted == null)
            {
                return null;
            }

            return squaredCorrelation(ys, predicted);
        }

        private double? squaredCorrelation(List<double?> actual, List<double?> predicted)
        {
            if (actual.Count != predicted.Count)
            {
                return null;
            }

            // Null entries count as 0 in both lists, so points the equation cannot predict still
            // take part in the means and sums.
            List<double> actualValues = ArrayExtension.map<double, double?>(actual, v => v.HasValue ? v.Value : 0d);
            List<double> predictedValues = ArrayExtension.map<double, double?>(predicted, v => v.HasValue ? v.Value : 0d);
            double actualMean = ArrayExtension.reduce<double>(actualValues, (sum, v) => sum + v, 0d) / actualValues.Count;
            double predictedMean = ArrayExtension.reduce<double>(predictedValues, (sum, v) => sum + v, 0d) / predictedValues.Count;
            double covariance = 0d;
            double actualVariance = 0d;
            double predictedVariance = 0d;

            for (int i = 0; i < actualValues.Count; i++)
            {
                double actualDeviation = ArrayExtension.get<double>(actualValues, i) - actualMean;
                double predictedDeviation = ArrayExtension.get<double>(predictedValues, i) - predictedMean;
                covariance += actualDeviation * predictedDeviation;
                actualVariance += actualDeviation * actualDeviation;
                predictedVariance += predictedDeviation * predictedDeviation;
            }

            // This is the squared Pearson correlation. For actual [1,2,3] and predicted [2,4,6],
            // the deviations are -1,0,1 and -2,0,2, giving a covariance of 4 and variances of 2
            // and 8, so the result is 16/16 = 1.
            return covariance * covariance / (actualVariance * predictedVariance);
        }

        private double? predict(double? x)
        {
            return _equation.y(x);
        }
    }
}
