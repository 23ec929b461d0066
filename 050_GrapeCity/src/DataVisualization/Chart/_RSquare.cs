/*
 * Holds a nullable R² value and renders it as an expression of the form R^2 = value, returning
 * null when no value is stored.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Coefficient of determination.
    /// </summary>
    public class _RSquare
    {
        private double? _value;

        public _RSquare(double? rSqaure)
        {
            _value = rSqaure;
        }

        public double? value()
        {
            return _value;
        }

        public Expression expression()
        {
            if (!_value.HasValue)
            {
                return null;
            }

            // The exponent 2 is built with the same number helper that formats the value.
            Expression result = Expression._var("R").raise(Expression._multiplyNum(2d, 0d, true));
            result.append(Expression._eq()).append(Expression._multiplyNum(_value.Value, 4d, false));
            return result;
        }
    }
}
