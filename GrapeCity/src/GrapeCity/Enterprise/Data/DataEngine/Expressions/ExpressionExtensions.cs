/*
 * Extension methods that inspect parsed expression trees. HasFieldRefs walks every node looking
 * for a field reference or a GetFields call. GetAggregateFunction maps a function node's method
 * name to an aggregate. GetFieldName extracts a name from a "Value" identifier whose qualifier
 * resolves through ResolveFieldReference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Enterprise.Data.DataEngine.Expressions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Returns a value indicating whether an expression has any field references.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public static bool HasFieldRefs(this ExpressionInfo e)
        {
            // Null, empty or constant expressions return false before the tree is flattened.
            if (global::GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsNullOrEmpty(e) || e.IsConstant)
            {
                return false;
            }

            if (!e.Flatten(t => t.Children())
                .Any(t => t.ResolveFieldReference() != null))
            {
                // When no node resolves to a field reference, a second pass over the tree still
                // treats a GetFields call, matched case-insensitively, as using fields.
                if (e.Flatten(t => t.Children()).OfType<FunctionExpressionInfo>()
                    .Any(f => string.Equals(f.MethodName, "GetFields", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Convert method name to aggregate function.
        /// </summary>
        public static AggregateFunction GetAggregateFunction(this ExpressionInfo expr)
        {
            var method = expr as FunctionExpressionInfo;
            // Any expression that is not a function node gives AggregateFunction.Empty rather than
            // null.
            return method == null ? AggregateFunction.Empty : AggregateFunctions.Parse(method.MethodName);
        }

        /// <summary>
        /// Get field name from an expression.
        /// </summary>
        public static string GetFieldName(this ExpressionInfo expr)
        {
            var id = expr as IdentifierExpressionInfo;
            // Only an identifier named exactly "Value", compared case-sensitively, is considered;
            // every other expression returns null.
            if (id != null && id.Identifier=="Value")
            {
                var qualifier = id.Qualifier.ResolveFieldReference();
                if (qualifier != null)
                {
                    // A constant reference yields the text of its stored value; any other
                    // reference node falls back to its own ToString.
                    var constant = qualifier as ConstantExpressionInfo;
                    if (constant == null)
                    {
                        return qualifier.ToString();
                    }
                    return constant.Value.ToString();
                }
            }
            return null;
        }
    }
}
