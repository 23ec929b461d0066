/*
 * Builds trend-line functions for charts: _CompositeFunction chains other functions into one, and
 * _Exponential models y = a·e^(b·x). _Exponential is fitted in linear form. matrixX supplies the x
 * terms and matrixY supplies ln(y), shifted by ln(a) when the intercept a is fixed.
 * setCoefficients turns the linear coefficients back into [a, b], which Evaluate and expression
 * then read. Until setCoefficients succeeds, Evaluate returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Nests functions so that the list [f, g, h] evaluates as f(g(h(x))).
    /// </summary>
    public class _CompositeFunction : IFunction
    {
        /// <summary>
        /// Index 0 is the outermost function, so it is applied last.
        /// </summary>
        readonly System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IFunction> _functions;

        GrapeCity.DataVisualization.Chart.Expression _expression;

        public string TypeName()
        {
            return "CompositeFunction";
        }

        public _CompositeFunction(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IFunction> functions) : base()
        {
            this._expression = null;
            this._functions = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(functions);
        }

        /// <summary>
        /// Returns null for a null or NaN input or an empty list; otherwise each function's output
        /// feeds the next, and a null from any stage is passed on as input.
        /// </summary>
        public double? Evaluate(double? x)
        {
            double? value = default;
            if (!x.HasValue)
            {
                return default;
            }
            if (Functions.isNaN(x))
            {
                return default;
            }
            if (this._functions.Count == 0)
            {
                return default;
            }
            value = x;
            // Walks backwards so the innermost (last) function runs first, e.g. [f, g] with x = 2
            // yields f(g(2)).
            for (var i = this._functions.Count - 1; i >= 0; i--)
            {
                value = ArrayExtension.get(this._functions, i).Evaluate(value);
            }
            return value;
        }

        public void setExpression(GrapeCity.DataVisualization.Chart.Expression expression)
        {
            this._expression = expression;
        }

        public GrapeCity.DataVisualization.Chart.Expression expression()
        {
            return this._expression;
        }
    }

    /// <summary>
    /// Exponential trend y = a·e^(b·x), where a is either fitted or fixed through intercept.
    /// </summary>
    public class _Exponential : GrapeCity.DataVisualization.Chart.IEquation, GrapeCity.DataVisualization.Chart.IFunction
    {
        /// <summary>
        /// Holds [a, b] once setCoefficients has succeeded; stays null before that.
        /// </summary>
        System.Collections.Generic.List<double> _coefficients;

        /// <summary>
        /// A fixed a; when it has a value, only b is fitted, and matrixX and matrixY switch to
        /// their one-row forms.
        /// </summary>
        double? _intercept;

        public double? intercept
        {
            get
            {
                return this._intercept;
            }
            set
            {
                // A value that TypeOf does not report as "number" is ignored, so the previous
                // intercept is kept.
                if (Functions.TypeOf(value) == "number")
                {
                    this._intercept = value;
                }
            }
        }

        public _Exponential(double? intercept = default) : base()
        {
            this.intercept = intercept;
        }

        public string TypeName()
        {
            return "Exponential";
        }

        /// <summary>
        /// Returns null for a non-number or NaN x and while fewer than two coefficients are stored;
        /// e.g. a = 2, b = 0.5, x = 2 gives 2·e^1 ≈ 5.44.
        /// </summary>
        public double? Evaluate(double? x)
        {
            double? value = default;
            if (Functions.TypeOf(x) != "number" || Functions.isNaN(x))
            {
                return default;
            }
            if (this._coefficients == null || this._coefficients.Count < 2)
            {
                return default;
            }
            double? e = default;
            if (!x.HasValue)
            {
                e = null;
            }
            else
            {
                e = (ArrayExtension.get(this._coefficients, 1) * x.GetValueOrDefault());
            }
            value = (ArrayExtension.get(this._coefficients, 0) * Math.exp(e));
            return value;
        }

        /// <summary>
        /// Returns false, keeping the old coefficients, when coef is null or the resulting a or b
        /// is NaN.
        /// </summary>
        public bool setCoefficients(System.Collections.Generic.List<double> coef)
        {
            if (coef == null)
            {
                return false;
            }
            // With a fixed intercept of 3 and coef [0.2], the stored pair becomes [3, 0.2];
            // coef[0] is taken as b.
            if (this.intercept != null && this.intercept.HasValue)
            {
                // y = a * Math.exp(b * x)
                var list = new System.Collections.Generic.List<double>();

                list.Add(this.intercept.Value);
                list.Add(ArrayExtension.get(coef, 0));

                coef = list;
            }
            else
            {
                // The fit ran on ln(y), so coef[0] is ln(a); e.g. [0.693, 0.5] becomes about [2,
                // 0.5].
                coef = new System.Collections.Generic.List<double> { Math.exp(new double?(ArrayExtension.get(coef, 0))), ArrayExtension.get(coef, 1) };
            }
            if (Functions.isNaN(ArrayExtension.get(coef, 0)) || Functions.isNaN(ArrayExtension.get(coef, 1)))
            {
                return false;
            }
            this._coefficients = ArrayExtension.slice(coef);
            return true;
        }

        /// <summary>
        /// Returns one row per linear term: only the x values when a is fixed, otherwise a row of
        /// ones for ln(a) followed by the x values.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixX(System.Collections.Generic.List<double?> xs)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<double>> list;
            if (this.intercept != null &&
                this.intercept.HasValue)
            {
                list = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();

                ArrayExtension.push(list, new System.Collections.Generic.List<double>[]
                {
                    ArrayExtension.map(xs, v =>
                    {
                        // x = x
                        if (v == null)
                        {
                            // A null x is entered as 0 so the row length still matches the number
                            // of points.
                            return 0d;
                        }
                        return (double)v;
                    })
                });
            }
            else
            {
                list = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
                // The row of ones pairs with the ln(a) term of the linear form.
                ArrayExtension.push(list, new System.Collections.Generic.List<double>[]
                {
                    ArrayExtension.map(xs, v => 1d)
                });
                ArrayExtension.push(list, new System.Collections.Generic.List<double>[]
                {
                    ArrayExtension.map(xs, v =>
                    {
                        if (v == null)
                        {
                            return 0d;
                        }
                        // x = x;
                        return (double)v;
                    })
                });
            }
            return list;
        }

        /// <summary>
        /// Turns y into a single linear target row: ln(y) when a is fitted, or ln(y) − ln(a) when a
        /// is fixed, leaving only b·x to fit.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixY(System.Collections.Generic.List<double?> ys)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<double>> list;
            if (this.intercept != null &&
                this.intercept.HasValue)
            {
                // y = a * Math.exp(b * x)
                // y = Math.exp(Math.log(a) + b * x)
                // ln(y) - ln(a) = b * x
                list = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();

                // With a = 2 and y = 8, the target becomes ln 8 − ln 2 = ln 4 ≈ 1.386.
                var offset = Math.log(this.intercept);
                ArrayExtension.push(list, new System.Collections.Generic.List<double>[]
                {
                    ArrayExtension.map(ArrayExtension.map(ys, y => Math.log(y)), v => v - offset)
                });
            }
            else
            {
                // y = a * Math.exp(b * x)
                // ln(y) = ln(a) + b * x
                list = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
                ArrayExtension.push(list, new System.Collections.Generic.List<double>[]
                {
                    ArrayExtension.map(ys, y => Math.log(y))
                });
            }
            return list;
        }

        /// <summary>
        /// Builds the displayed equation y = a·e^(b·x) from the stored coefficients, so it needs a
        /// successful setCoefficients first.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.Expression expression()
        {
            var e = Expression.Y();

            e.append(Expression.Equal()).append(Expression._multiplyNum(ArrayExtension.get(this._coefficients, 0), 3, true)).Join(Expression.Variable("e")).raise(new GrapeCity.DataVisualization.Chart.Expression("").append(Expression._multiplyNum(ArrayExtension.get(this._coefficients, 1), 4, true)).Join(Expression.Variable("x")));
            return e;
        }
    }
}
