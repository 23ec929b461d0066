/*
 * Represents converting one expression to an intrinsic type, rendered as a conversion call such as
 * CInt(x). The wrapped node supplies both the children and the IsExpression answer. The target
 * type picks the function name through a fixed mapping, and any type outside that mapping makes
 * rendering throw.
 */
using System;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public sealed class IntrinsicCastExpressionInfo : ExpressionInfo
    {
        public IntrinsicCastExpressionInfo(string expression, ExpressionInfo castedExpression, 
            ExpressionResultType resultType, Parser.Trees.IntrinsicType intrinsicType)
            : base(expression, resultType)
        {
            Value = castedExpression;
            IntrinsicType = intrinsicType;
            if (string.IsNullOrEmpty(expression))
                Expression = GenerateExpressionString();
        }

        public ExpressionInfo Value { get; private set; }
        public Parser.Trees.IntrinsicType IntrinsicType { get; private set; }

        public override System.Collections.Generic.IEnumerable<ExpressionInfo> Children()
        {
            // Returns the wrapped node even when it is null, whereas the other node types filter
            // nulls out.
            return new[] { Value };
        }

        public override bool IsExpression
        {
            // Whether the cast counts as an expression follows what it wraps; only a missing value
            // falls back to the base answer.
            get { return Value != null ? Value.IsExpression : base.IsExpression; }
        }

        public override string GenerateExpressionString()
        {
            // Does not assign Expression itself, since the constructor stores the result. Example:
            // Double around a node rendering as Price gives CDbl(Price).
            return string.Format("{0}({1})", FuncName(IntrinsicType), Value.GenerateExpressionString());
        }

        private static string FuncName(Parser.Trees.IntrinsicType type)
        {
            switch (type)
            {
                case Parser.Trees.IntrinsicType.Boolean:
                    return "CBool";
                case Parser.Trees.IntrinsicType.Byte:
                    return "CByte";
                case Parser.Trees.IntrinsicType.Short:
                    return "CShort";
                case Parser.Trees.IntrinsicType.Integer:
                    return "CInt";
                case Parser.Trees.IntrinsicType.Long:
                    return "CLng";
                case Parser.Trees.IntrinsicType.Decimal:
                    return "CDec";
                case Parser.Trees.IntrinsicType.Single:
                    return "CSng";
                case Parser.Trees.IntrinsicType.Double:
                    return "CDbl";
                case Parser.Trees.IntrinsicType.Date:
                    return "CDate";
                case Parser.Trees.IntrinsicType.Char:
                    return "CChar";
                case Parser.Trees.IntrinsicType.String:
                    return "CStr";
                case Parser.Trees.IntrinsicType.Object:
                    return "CObj";
                default:
                    // An IntrinsicType value not listed above has no conversion name, so rendering
                    // throws here, including inside the constructor when no text is given.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override bool Equals(ExpressionInfo expression)
        {
            var expr = expression as IntrinsicCastExpressionInfo;
            if (expr == null)
                return false;
            // The target type and the wrapped node must both match, so the same node cast to
            // Integer and to Long is not equal.
            return Equals(IntrinsicType, expr.IntrinsicType) && Equals(Value, expr.Value);
        }

        public override int GetHashCode()
        {
            return IntrinsicType.GetHashCode() ^ Value.GetHashCode();
        }
    }
}
