/*
 * Models a polynomial y = c0 + c1·x + c2·x² + …, with its coefficients held lowest power first.
 * For fitting, matrixX builds one row per power of x across the sample points and matrixY builds
 * the matching y row. setCoefficients then stores the solved terms, putting a fixed intercept in
 * front when one is set. The scale and translate methods rewrite the stored coefficients in place
 * so the same curve can be expressed for rescaled or shifted axes. Evaluate and expression read
 * the coefficients to compute a value or build a display formula.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

    public class _Polynomial : IEquation, IFunction
    {
        /// <summary>
        /// Index i holds the coefficient of x^i. The list starts empty, and Evaluate returns null
        /// until setCoefficients stores at least one term.
        /// </summary>
        private List<double> coefficients;
        private double? orderValue;
        private double? interceptValue;

        public double? order
        {
            get => this.orderValue;
            // Values that are null or not greater than zero are ignored, so the previous order is
            // kept.
            set
            {
                if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value) == "number" && value > 0)
                {
                    this.orderValue = value;
                }
            }
        }
        public double? intercept
        {
            get => this.interceptValue;
            // A null assignment is ignored, so once an intercept is set, this setter cannot clear
            // it.
            set
            {
                if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value) == "number")
                {
                    this.interceptValue = value;
                }
            }
        }
        public _Polynomial(double? order = null, double? intercept = null) : base()
        {
            this.coefficients = new List<double>();
            this.order = order;
            this.intercept = intercept;
        }
        public string TypeName()
        {
            return "Ploynomial";
        }
        /// <summary>
        /// Sums the terms by direct powers, e.g. coefficients [1, 2, 3] at x = 2 give 1 + 4 + 12 =
        /// 17.
        /// </summary>
        public double? Evaluate(double? x)
        {
            if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(x) != "number" || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x))
            {
                return null;
            }
            else if (this.coefficients.Count == 0)
            {
                return null;
            }
            else
            {
                var sum = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, 0);
                for (var i = 1; i < this.coefficients.Count; i++)
                {
                    sum += GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, i) * GrapeCity.DataVisualization.TypeScript.Math.pow(x, (double)i);
                }
                return sum;
            }
        }
        /// <summary>
        /// A fixed intercept is inserted at index 0 of the caller's list itself before the stored
        /// copy is taken, so the caller's list also changes.
        /// </summary>
        public bool setCoefficients(List<double> coef)
        {
            if (coef == null)
            {
                return false;
            }
            if (intercept != null)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.unshift(coef, new double[]{
                intercept.Value
            });
            }
            if (coef.Count <= 0)
            {
                return false;
            }
            else
            {
                this.coefficients = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(coef);
                return true;
            }
        }
        /// <summary>
        /// Returns one row per power. For example, xs = [1, 2, 3] with order 2 and no intercept
        /// gives [[1,1,1],[1,2,3],[1,4,9]]. With an intercept the row of ones is left out, because
        /// that term is fixed.
        /// </summary>
        public List<List<double>> matrixX(List<double?> xs)
        {
            var m = new List<List<double>>();
            // Caps the order at one less than the number of points. A result of zero or less is
            // rejected by the setter, so for a single point the earlier order stays.
            this.order = new double?(GrapeCity.DataVisualization.TypeScript.Math.min(new double?[]{new double?(xs.Count - 1), this.order}));
            var order = this.order;
            if (order == null || order < 1)
            {
                order = 1;
            }
            if (this.intercept == null)
            {
                var y1 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(xs, x => 1d);
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(m, new[]{
        y1
    });
            }
            // Null x values are stored as 0 in the linear row.
            var yt = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(xs, x => x.HasValue ? x.Value : 0d);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(m, new[]{
        yt
    });
            for (var n = 2; n <= order; n++)
            {
                var t = new List<double>();
                foreach (var x in xs)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(t, new[]{
                GrapeCity.DataVisualization.TypeScript.Math.pow(x, (double)n)
            });
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(m, new[]{
            t
        });
            }
            return m;
        }
        /// <summary>
        /// With a fixed intercept, that value is subtracted from each y so only the remaining
        /// coefficients are fitted. Null y values count as 0.
        /// </summary>
        public List<List<double>> matrixY(List<double?> ys)
        {
            var m = new List<List<double>>();
            if (intercept != null)
            {
                var y1 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(ys, this.SubtractIntercept);
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(m, new[]{
        y1
    });
                return m;
            }
            else
            {
                var y1 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(ys, y => y.HasValue ? y.Value : 0d);
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(m, new[]{
        y1
    });
                return m;
            }
        }
        /// <summary>
        /// Multiplies c_i by sx^i, so the new polynomial at x equals the old one at sx·x.
        /// </summary>
        public void scaleX(double sx)
        {
            for (var i = 0; i <= this.coefficients.Count - 1; i++)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.set(this.coefficients, i, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, i) * GrapeCity.DataVisualization.TypeScript.Math.pow(new double?(sx), new double?(i)));
            }
        }
        /// <summary>
        /// Rewrites the coefficients so the new polynomial at x equals the old one at x + dx, using
        /// (x+dx)^i = Σ C(i,j)·x^j·dx^(i−j). Because i ascends, each c_i is read before any later
        /// pass changes it. Example: [0, 0, 1] with dx = 1 becomes [1, 2, 1].
        /// </summary>
        public void translateX(double dx)
        {
            for (var i = 1; i <= this.coefficients.Count - 1; i++)
            {
                for (var j = 0; j < i; j++)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.set(this.coefficients, j, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, j) + this.Binomial(i, j) * GrapeCity.DataVisualization.TypeScript.Math.pow(new double?(dx), new double?((double)(i - j))) * GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, i));
                }
            }
        }
        public void scaleY(double sy)
        {
            for (var i = 0; i <= this.coefficients.Count - 1; i++)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.set(this.coefficients, i, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, i) * sy);
            }
        }
        /// <summary>
        /// Only the constant term is shifted.
        /// </summary>
        public void translateY(double dy)
        {
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.set(this.coefficients, 0, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, 0) + dy);
        }
        /// <summary>
        /// Computes n!/(k!(n−k)!); for example, Binomial(4, 2) = 24/(2·2) = 6.
        /// </summary>
        private double Binomial(double n, double k)
        {
            return this.Factorial(n, 1) / (this.Factorial(k, 1) * this.Factorial(n - k, 1));
        }
        /// <summary>
        /// Tail recursion carries the running product, and any n ≤ 1 returns it unchanged, e.g.
        /// Factorial(4) = 4·3·2 = 24.
        /// </summary>
        private double Factorial(double n, double product = 1)
        {
            if (n <= 1)
            {
                return product;
            }
            return this.Factorial(n - 1, product * n);
        }
        /// <summary>
        /// The order and intercept pass through their setters again, and the coefficients are
        /// assigned through slice rather than setCoefficients, so the intercept is not prepended a
        /// second time.
        /// </summary>
        public _Polynomial clone()
        {
            var pf = new _Polynomial(this.order, this.intercept);
            pf.coefficients = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(this.coefficients);
            return pf;
        }
        /// <summary>
        /// Terms are appended from the highest power down to x¹, then the constant. The constant is
        /// appended only when it is non-zero. The method returns the head of the chain that starts
        /// with y.
        /// </summary>
        public Expression expression()
        {
            var T = Expression.Y();
            var t = T.append(Expression.Equal());
            var n = this.coefficients.Count;
            if (n > 1)
            {
                t = t.append(Expression._multiplyNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, n - 1), GrapeCity.DataVisualization.TypeScript.Math.Min(n, 4), true)).Join(Expression.Variable("x")).raise(Expression._multiplyNum(n - 1, 0, true));
            }
            for (var i = n - 2; i > 0; i--)
            {
                t = t.append(Expression._addNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, i), GrapeCity.DataVisualization.TypeScript.Math.Min(i + 1, 4), true)).Join(Expression.Variable("x").raise(Expression._multiplyNum(i, 0, true)));
            }
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, 0) != 0)
            {
                t.append(Expression._addNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(this.coefficients, 0), 1, false));
            }
            return T;
        }
        /// <summary>
        /// Used only by matrixY when an intercept is set. A null value counts as 0 before the
        /// intercept is subtracted.
        /// </summary>
        private double SubtractIntercept(double? a)
        {
            double? b = intercept;
            double value = a == null ? 0 : (double)a;

            return value - (double)b;
        }
    }
}
