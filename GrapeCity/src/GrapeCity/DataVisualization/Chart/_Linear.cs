/*
 * Models a straight line y = a + b·x for chart curve fitting. setCoefficients stores the pair [a,
 * b], and Evaluate and expression both read that stored list, which only setCoefficients assigns.
 * When an intercept is set beforehand, it replaces a, and the fitted input supplies only the
 * slope. matrixX and matrixY return null here.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public  class _Linear : IEquation, IFunction {
        private System.Collections.Generic.List<double> coefficients;
        /// <summary>
        /// Fixed intercept. While it is null, setCoefficients takes both terms from its input.
        /// </summary>
        private double? interceptValue;

        /// <inheritdoc />
        public double? intercept {
            get { return this.interceptValue; }
            set {
                // The value is stored only when TypeOf reports "number"; otherwise the previous
                // intercept is kept.
                if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value) == "number") {
                    this.interceptValue = value;
                }
            }
        }

        public _Linear(double? intercept = default(double?)) {
            // Goes through the property setter, so the same type check applies to the constructor
            // argument.
            this.intercept = intercept;
        }


        /// <inheritdoc />
        public string TypeName() {
            return "Linear";
        }


        /// <inheritdoc />
        public double? Evaluate(double? x) {
            if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(x) != "number") {
                return null;
            }

            // A NaN input is turned away here, so the caller gets null rather than a NaN result.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x)) {
                return null;
            }

            // With stored coefficients [1, 2], x = 3 gives 1 + 2·3 = 7.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 0) + GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 1) * x;
        }


        /// <inheritdoc />
        public bool setCoefficients(System.Collections.Generic.List<double> coef) {
            if (coef == null) {
                return false;
            }

            // The fixed intercept becomes a and coef[0] is read as the slope. For example,
            // intercept 5 with coef [2] gives [5, 2].
            if (this.interceptValue != null) {
                var withIntercept = new System.Collections.Generic.List<double>();
                withIntercept.Add(this.interceptValue.Value);
                withIntercept.Add(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 0));
                coef = withIntercept;
            }
            else {
                // Only the first two entries are kept. Any further terms are dropped.
                coef = new System.Collections.Generic.List<double>(){GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 0), GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 1)};
            }

            // The check runs after assembly, so it covers the fixed intercept too. On false, the
            // stored coefficients stay unchanged.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 0)) || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(coef, 1))) {
                return false;
            }

            this.coefficients = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<double>(coef);
            return true;
        }


        /// <inheritdoc />
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixX(System.Collections.Generic.List<double?> xs) {
            return null;
        }


        /// <inheritdoc />
        public System.Collections.Generic.List<System.Collections.Generic.List<double>> matrixY(System.Collections.Generic.List<double?> ys) {
            return null;
        }


        /// <inheritdoc />
        public Expression expression() {
            var fx = Expression.Y();
            var ex = fx.append(Expression.Equal()).append(Expression._multiplyNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 1), 2, true)).Join(Expression.Variable("x"));
            // A zero constant is left out, so the result reads y = 2x rather than y = 2x + 0.
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 0) != 0) {
                ex.append(Expression._addNum(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(this.coefficients, 0), 1, false));
            }

            return fx;
        }
    }
}
