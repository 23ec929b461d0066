/*
 * Checks raw coordinate text and wraps it as an expression, normally through the shared default
 * instance.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValueExpressionBuilder
    {
        public static readonly _CoordinateValueExpressionBuilder _defaultBuilder = new _CoordinateValueExpressionBuilder();
        public ICoordinateValueExpression _build(string expression)
        {
            if (expression == null)
                return null;
            // All whitespace is stripped first, so " 10 , 20 " becomes "10,20" and "cen ter"
            // becomes "center" before the check.
            var expression2 = GrapeCity.DataVisualization.TypeScript.StringExtension.replace(expression, new RegExp("(\\s*)", "g"), "");
            RegExp pattern = new RegExp("^(?:center)$|^(?:-|\\+)?\\d+(?:\\.\\d+)?,(?:-|\\+)?\\d+(?:\\.\\d+)?$", "");
            // Text that fails the grammar returns null, including exponents such as "1e3" and a
            // bare leading dot such as ".5,1".
            if (pattern.test(expression2))
                return new _CoordinateValueExpression(expression2);
            return null;
        }
    }
}
