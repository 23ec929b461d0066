/*
 * Models y = a·e^(b·x) for a least-squares fit done on log-transformed data. matrixX and matrixY
 * build the design rows and the logged responses, the solver's result goes to setCoefficients, and
 * only after that do y and expression use the stored [a, b]. A fixed intercept pins a, leaving
 * only b to be solved.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Exponential : IEquation, IFunction
    {
        private List<double> m_coefficients;
        private Nullable<double> m_intercept;

        public Nullable<double> intercept
        {
            get
            {
                return m_intercept;
            }
            // Only assigns when TypeOf reports "number"; otherwise the previous intercept stays.
            set
            {
                if (TypeScript.Functions.TypeOf(value) == "number")
                {
                    m_intercept = value;
                }
            }
        }

        public _Exponential(Nullable<double> intercept = default(Nullable<double>))
        {
            this.intercept = intercept;
        }

        public string type()
        {
            return "Exponential";
        }

        public Nullable<double> y(Nullable<double> x)
        {
            if (TypeScript.Functions.TypeOf(x) != "number")
            {
                return null;
            }

            if (Functions.isNaN(x))
            {
                return null;
            }

            // Until setCoefficients succeeds there is nothing to evaluate, so the result is null.
            if (m_coefficients == null || m_coefficients.Count < 2)
            {
                return null;
            }

            // With [2, 0.5] and x = 1, the result is 2·e^0.5 ≈ 3.30.
            double a = m_coefficients[0];
            double b = m_coefficients[1];
            Nullable<double> exp = x == null ? default(Nullable<double>) : b * x.Value;

            return a * TypeScript.Math.exp(exp);
        }

        public bool setCoefficients(List<double> coef)
        {
            if (coef != null)
            {
                Nullable<double> intercept = this.intercept;
                if (intercept != null)
                {
                    // With a fixed intercept, the solver returns only the slope, so coef[0] is b
                    // and a comes from the intercept.
                    coef = new List<double> { intercept.Value, coef[0] };
                }
                else
                {
                    // Otherwise coef[0] is ln a from the log fit; for [0, 0.5] this stores a = 1,
                    // b = 0.5.
                    coef = new List<double> { TypeScript.Math.exp(coef[0]), coef[1] };
                }

                if (Functions.isNaN(coef[0]) || Functions.isNaN(coef[1]))
                {
                    return false;
                }

                m_coefficients = (List<double>)ArrayExtension.slice(coef);
                return true;
            }

            return false;
        }

        public List<List<double>> matrixX(List<Nullable<double>> xs)
        {
            List<List<double>> ret = new List<List<double>>();
            Nullable<double> intercept = this.intercept;
            if (intercept == null)
            {
                // Each pushed list is one regressor across all points: a row of 1s for ln a, then
                // the x values, with null x taken as 0.
                ArrayExtension.push(ret, ArrayExtension.map<double, Nullable<double>>(xs, a => 1d));
                ArrayExtension.push(ret, ArrayExtension.map<double, Nullable<double>>(xs, a => a != null ? (double)a : 0d));
            }
            else
            {
                ArrayExtension.push(ret, ArrayExtension.map<double, Nullable<double>>(xs, a => a != null ? (double)a : 0d));
            }

            return ret;
        }

        public List<List<double>> matrixY(List<Nullable<double>> ys)
        {
            var ret = new List<List<double>>();
            Func<Nullable<double>, double> fil = a => TypeScript.Math.log(a);
            var b = ArrayExtension.map<double, Nullable<double>>(ys, fil);
            var intercept = this.intercept;
            if (intercept != null)
            {
                // Subtracting ln a turns ln y = ln a + b·x into a fit through the origin; for
                // intercept 2 and y = 2e^(3x), every entry becomes 3x.
                var a = TypeScript.Math.log(intercept);
                ArrayExtension.push(ret, ArrayExtension.map<double, double>(b, e => e - a));
                return ret;
            }

            ArrayExtension.push(ret, b);
            return ret;
        }
        /// <summary>
        /// Renders f(x) = a·e^(b·x) from the stored coefficients.
        /// </summary>
        public Expression expression()
        {
            var ex = Expression._fx();
            ex.append(Expression._eq())
                .append(Expression._multiplyNum(m_coefficients[0], 3, true))
                .join(Expression._var("e"))
                .raise(new Expression("")
                    .append(Expression._multiplyNum(m_coefficients[1], 4, true))
                    .join(Expression._var("x")));
            return ex;
        }
    }
}
