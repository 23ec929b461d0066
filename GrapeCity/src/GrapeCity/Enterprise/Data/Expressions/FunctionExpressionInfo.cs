/*
 * Represents a call node made of an optional qualifier, a method name and argument nodes, and
 * renders it back to expression text. When no text is supplied, the constructor builds it from the
 * parts, and rendering recurses into the children and stores its result in Expression. Equality
 * and hashing treat the method name case-insensitively and compare the qualifier and arguments
 * structurally.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public sealed class FunctionExpressionInfo : ExpressionInfo
    {
        /// <summary>
        /// A letter followed by letters, digits or underscores; only names matching this use the
        /// short bang form.
        /// </summary>
        private static readonly Regex SimpleNameRegex = new Regex(@"^[a-zA-Z]+[\w]*$");

        public FunctionExpressionInfo(string expression, ExpressionResultType resultType, 
            ExpressionInfo qualifier, string method, params ExpressionInfo[] arguments)
            : base(expression, resultType)
        {
            Arguments = arguments;
            Qualifier = qualifier;
            MethodName = method;
            if (string.IsNullOrEmpty(expression))
                Expression = GenerateExpressionString();
        }

        public ExpressionInfo Qualifier { get; private set; }
        public string MethodName { get; private set; }
        public ExpressionInfo[] Arguments { get; private set; }

        public override System.Collections.Generic.IEnumerable<ExpressionInfo> Children()
        {
            return new[] { Qualifier }.Concat(Arguments).Where(x => x != null);
        }

        public override string GenerateExpressionString()
        {
            // With a non-empty qualifier, an empty method name and a single constant argument, the
            // node is member access. A qualifier rendering as Fields and an argument rendering as
            // Name give Fields!Name. An argument rendering as Order Date fails the pattern and
            // gives Fields.Item("Order Date").
            if (!string.IsNullOrEmpty((string)Qualifier) && MethodName == string.Empty && Arguments.Length == 1)
            {
                if (Arguments[0] is ConstantExpressionInfo)
                {
                    var arg = Arguments[0].GenerateExpressionString();
                    var qaulifier = Qualifier.GenerateExpressionString();
                    if (!SimpleNameRegex.IsMatch(arg))
                        return Expression = qaulifier + ".Item(\"" + arg + "\")";
                    return Expression = qaulifier + "!" + arg;
                }
            }
            // General form Qualifier.Method(arg1, arg2), or just Method() when there is neither a
            // qualifier nor arguments.
            Expression = (Qualifier == null ? "" : Qualifier.GenerateExpressionString() + ".") + MethodName + "(";
            if (Arguments.Any())
            {
                Expression += Arguments.First().GenerateExpressionString();
                Expression = Arguments.Skip(1).Aggregate(Expression,
                    (current, expressionInfo) => current + (", " + expressionInfo.GenerateExpressionString()));
            }
            return Expression = Expression + ")";
        }

        public override bool Equals(ExpressionInfo expression)
        {
            var expr = expression as FunctionExpressionInfo;
            if (expr == null)
                return false;
            // Method names are compared case-insensitively, matching the case-insensitive
            // string hash used in GetHashCode.
            if (string.Equals(MethodName, expr.MethodName, StringComparison.OrdinalIgnoreCase))
            {
                // Zip stops at the shorter sequence, so without this length check f(a) would
                // compare equal to f(a, b).
                if (Arguments.Length == expr.Arguments.Length)
                {
                    if (Equals(Qualifier, expr.Qualifier))
                    {
                        // The two-argument Equals here is object.Equals, which counts two null
                        // arguments as equal.
                        return Arguments.Zip(expr.Arguments, Equals).All(t => t);
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR makes the hash independent of argument order, and the name is hashed with the
            // same case-insensitive comparer that Equals uses, so equal nodes hash equally.
            return (MethodName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(MethodName) : 0) ^
                (Qualifier != null ? Qualifier.GetHashCode() : 0) ^
                Arguments.Aggregate(0, (a, b) => a ^ (b != null ? b.GetHashCode() : 0));
        }
    }
}
