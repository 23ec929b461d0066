/*
 * Models the power curve y = a·x^b for a least-squares fit done in log space. matrixX supplies a
 * row of ones and a row of ln x, and matrixY supplies a row of ln y, so the solver fits ln y = ln
 * a + b·ln x. setCoefficients then takes that intercept and slope, turns ln a back into a, and
 * stores the pair that y and expression read.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Power equation y = a * x^b.
    /// </summary>
    public class _Power : IEquation, IFunction
    {
        private List<double> _coefficients;

        public _Power()
        {
        }

        public string type()
        {
            return "Power";
        }

        public bool setCoefficients(List<double> coef)
        {
            if (coef == null || coef.Count < 2)
            {
                return false;
            }

            // The first coefficient arrives as ln a and is exponentiated, so [0, 2] becomes a = 1,
            // b = 2, and then y(3) = 9.
            coef = new List<double>
            {
                Math.exp(ArrayExtension.get<double>(coef, 0)),
                ArrayExtension.get<double>(coef, 1)
            };

            // A NaN in either value, or an a of zero, which exp gives only on underflow, rejects
            // the set and leaves the previous coefficients in place.
            if (Functions.isNaN(ArrayExtension.get<double>(coef, 0))
                || Functions.isNaN(ArrayExtension.get<double>(coef, 1))
                || ArrayExtension.get<double>(coef, 0) == 0d)
            {
                return false;
            }

            _coefficients = ArrayExtension.slice<double>(coef);
            return true;
        }

        public List<List<double>> matrixX(List<double?> xs)
        {
            var result = new List<List<double>>();
            ArrayExtension.push<List<double>>(result, new[] { ArrayExtension.map<double, double?>(xs, x => 1d) });
            ArrayExtension.push<List<double>>(result, new[] { ArrayExtension.map<double, double?>(xs, x => Math.log(x)) });
            return result;
        }

        public List<List<double>> matrixY(List<double?> ys)
        {
            var result = new List<List<double>>();
            List<double> logYs = ArrayExtension.map<double, double?>(ys, y => Math.log(y));
            ArrayExtension.push<List<double>>(result, new[] { logYs });
            return result;
        }

        public double? y(double? x)
        {
            // The curve is evaluated here only for positive numeric x, which matches the log taken
            // in matrixX.
            if (Functions.TypeOf(x) != "number" || Functions.isNaN(x) || x <= 0d)
            {
                return null;
            }

            if (_coefficients.Count != 2)
            {
                return null;
            }

            return ArrayExtension.get<double>(_coefficients, 0) * Math.pow(x, ArrayExtension.get<double>(_coefficients, 1));
        }

        public Expression expression()
        {
            Expression result = Expression._fx();
            result.append(Expression._eq())
                .append(Expression._multiplyNum(ArrayExtension.get<double>(_coefficients, 0), 3d, true))
                .join(Expression._var("x").raise(Expression._multiplyNum(ArrayExtension.get<double>(_coefficients, 1), 3d, true)));
            return result;
        }
    }
}
