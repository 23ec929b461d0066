/*
 * Models the curve y = a + b·ln(x) for chart curve fitting. matrixX and matrixY turn x and y data
 * into row-major matrices. Each row spans all data points, with a ones row for a, an ln(x) row for
 * b, and one row of y values. setCoefficients accepts a fitted pair [a, b] only when neither of
 * its first two entries is NaN. Evaluate and expression read that stored pair, which only
 * setCoefficients assigns.
 */
namespace GrapeCity.DataVisualization.Chart
{

    public  class _Logarithmic : IEquation, IFunction {
        /// <summary>
        /// Holds [a, b]. Only the first two entries are read.
        /// </summary>
        private System.Collections.Generic.List<double> coefficients;

        /// <inheritdoc />
        public string TypeName() {
            return "Logarithmic";
        }


        /// <inheritdoc />
        public double? Evaluate(double? x) {
            if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(x) != "number") {
                return null;
            }

            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x)) {
                return null;
            }

            // ln(x) is undefined for zero and negative x, so no point is produced there.
            if (x <= 0d) {
                return null;
            }

            // With coefficients [1, 2] and x = e, ln(e) = 1, so the result is 1 + 2·1 = 3.
            return new double?(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 0) + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 1) * GrapeCity.DataVisualization.TypeScript.Math.log(x));
        }


        /// <inheritdoc />
        public bool setCoefficients(System.Collections.Generic.List<double> coef) {
            if (coef == null) {
                return false;
            }

            // On either NaN, false is returned and the previously stored coefficients are kept.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 0))) {
                return false;
            }

            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 1))) {
                return false;
            }

            // The whole list is stored, with no trimming to two entries.
            this.coefficients = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<double>(coef);
            return true;
        }


        /// <inheritdoc />
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixX(System.Collections.Generic.List<double?> xs) {
            // The matrix holds two rows, each as long as xs: row 0 pairs with a and row 1 pairs
            // with b.
            var matrix = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
            // Every point contributes 1, so a enters each fitted value unscaled.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<double>>(matrix, new System.Collections.Generic.List<double>[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, double?>(xs, new System.Func<double?, double>((value) => {
                return (double)1d;
            }))});
            // For xs [1, e], this row is [0, 1], giving the matrix [[1, 1], [0, 1]].
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<double>>(matrix, new System.Collections.Generic.List<double>[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, double?>(xs, new System.Func<double?, double>((value) => {
                return (double)GrapeCity.DataVisualization.TypeScript.Math.log(value);
            }))});
            return matrix;
        }


        /// <inheritdoc />
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixY(System.Collections.Generic.List<double?> ys) {
            var matrix = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
            // Missing y values become 0, so [2, null, 5] yields [[2, 0, 5]].
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<double>>(matrix, new System.Collections.Generic.List<double>[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, double?>(ys, new System.Func<double?, double>((value) => {
                if (value != null) {
                    return (double)value.Value;
                }

                return 0d;
            }))});
            return matrix;
        }


        /// <inheritdoc />
        public Expression expression() {
            var ex = Expression.Y();
            // Builds y = b·ln(x) + a. The constant is appended even when it is zero.
            ex.append(Expression.Equal()).append(Expression._multiplyNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 1), 3, true)).Join(Expression.Variable("ln(x)")).append(Expression._addNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 0), 3, false));
            return ex;
        }
    }
}
