/*
 * Models the curve y = a·x^b for the regression by fitting a straight line to ln y against ln x.
 * matrixX supplies a column of ones and a column of ln x, and matrixY supplies ln y. The
 * regression's first coefficient, ln a, is turned back into a by setCoefficients. Evaluate and
 * expression then use a and b.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Power : IEquation, IFunction
    {
        private List<double> coefficients;

        public string TypeName()
        {
            return "Power";
        }

        public bool setCoefficients(List<double> coef)
        {
            if (coef == null || coef.Count < 2)
            {
                return false;
            }
            // Undoes the log on the intercept: [ln 2, 3] becomes a = 2 and b = 3, so Evaluate(2)
            // later returns 2·2³ = 16.
            coef = new List<double> { Math.exp(coef.get(0)), coef.get(1) };
            if (Functions.isNaN(coef.get(0)) || Functions.isNaN(coef.get(1)))
            {
                return false;
            }
            // A very negative ln a makes exp underflow to 0, which would flatten the curve to y =
            // 0, so such coefficients are rejected.
            if (coef.get(0) == 0)
            {
                return false;
            }
            this.coefficients = coef.slice();
            return true;
        }

        public List<List<double>> matrixX(List<double?> xs)
        {
            var ret = new List<List<double>>();
            ret.push(
                xs.map(
                    (a) => 1d
                    )
                );
            ret.push(
                xs.map(
                    (a) => Math.log(a)
                    )
                );
            return ret;
        }
        public List<List<double>> matrixY(List<double?> ys)
        {
            var ret = new List<List<double>>();
            var lny = ys.map((a) => Math.log(a));
            ret.push(
                lny
                );
            return ret;
        }
        public double? Evaluate(double? x)
        {
            if (Functions.TypeOf(x) != "number")
            {
                return null;
            }

            if (Functions.isNaN(x))
            {
                return null;
            }

            // Because ln x is undefined for x <= 0, no prediction is given there; CalculateRSquare
            // then counts that prediction as 0.
            if (x <= 0)
            {
                return null;
            }

            if (coefficients.Count == 2)
            {
                return coefficients.get(0) * Math.pow(x, coefficients.get(1));
            }

            return null;
        }

        public Expression expression()
        {
            Expression exp = Expression.Y();
            exp.append(Expression.Equal()).append(Expression._multiplyNum(coefficients.get(0), 3, true)).Join(Expression.Variable("x").raise(Expression._multiplyNum(coefficients.get(1), 3, true)));
            return exp;
        }

    }
}
