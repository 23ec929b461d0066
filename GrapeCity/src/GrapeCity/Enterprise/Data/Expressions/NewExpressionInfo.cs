/*
 * Represents a construction node, a qualifier name plus argument nodes, rendered as Name(arg1,
 * arg2). Its children are exactly the argument array, and equality compares the name and then each
 * argument in order.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public class NewExpressionInfo : ExpressionInfo
    {
        private readonly string _qualifierName;
        private readonly ExpressionInfo[] _arguments;

        public string QualifierName
        {
            get { return _qualifierName; }
        }

        public NewExpressionInfo(string expression, ExpressionResultType resultType, string qualifierName,
            ExpressionInfo[] arguments)
            : base(expression, resultType)
        {
            _qualifierName = qualifierName;
            // The expression text is kept exactly as passed; the constructor does not rebuild it
            // when it is empty.
            _arguments = arguments;
        }

        public ExpressionInfo[] Arguments
        {
            get { return _arguments; }
        }

        public override System.Collections.Generic.IEnumerable<ExpressionInfo> Children()
        {
            return _arguments;
        }

        public override string GenerateExpressionString()
        {
            // The name is written with no keyword in front, followed by the comma-separated
            // argument renderings.
            Expression = QualifierName + "(";
            if (_arguments.Any())
            {
                Expression += Arguments.First().GenerateExpressionString();
                Expression = Arguments.Skip(1).Aggregate(Expression,
                    (current, expressionInfo) => current + (", " + expressionInfo.GenerateExpressionString()));
            }
            return Expression = Expression + ")";
        }

        public override bool Equals(ExpressionInfo expression)
        {
            var expr = expression as NewExpressionInfo;
            if (expr == null)
                return false;
            if (Equals(_qualifierName, expr._qualifierName))
            {
                // The length check runs first, so argument lists of different sizes are unequal
                // before ZipEx is reached.
                return Arguments.Length == expr.Arguments.Length &&
                    Arguments.ZipEx(expr.Arguments, Equals).All(t => t);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // XOR over the argument hashes ignores order, so structurally equal nodes still hash
            // equally.
            return _qualifierName.GetHashCode() ^
                _arguments.Aggregate(0, (a, b) => a ^ (b != null ? b.GetHashCode() : 0));
        }
    }
}
