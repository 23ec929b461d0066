/*
 * Passes an expression to FindReference with "Fields" and returns whatever node that call finds.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Enterprise.Data.DataEngine.Expressions
{
    public static class ExpressionHelperReports
    {
        public static ExpressionInfo ResolveFieldReference(this ExpressionInfo expression)
        {
            return expression.FindReference("Fields");
        }
    }
}
