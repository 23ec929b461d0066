/*
 * Represents a possibly qualified name node and renders it as dotted text. The qualifier, when
 * present, is its only child. The constructor fills Expression from the parts when no text is
 * given.
 */
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public class IdentifierExpressionInfo : ExpressionInfo
    {
        public IdentifierExpressionInfo(string expression, ExpressionResultType resultType, ExpressionInfo qualifier, string identifier)
            : base(expression, resultType)
        {
            Qualifier = qualifier;
            Identifier = identifier;
            if (string.IsNullOrEmpty(expression))
                Expression = GenerateExpressionString();
        }

        public IdentifierExpressionInfo(string expression, ExpressionResultType resultType, string identifier)
            : this(expression, resultType, null, identifier)
        {
        }

        public ExpressionInfo Qualifier { get; private set; }
        public string Identifier { get; private set; }

        public override System.Collections.Generic.IEnumerable<ExpressionInfo> Children()
        {
            return new ExpressionInfo[] { Qualifier }.Where(x => x != null);
        }

        public override string GenerateExpressionString()
        {
            // Recurses through the qualifier chain, so a three-level name renders as A.B.C, and
            // caches the text in Expression.
            Expression = Qualifier != null ? (Qualifier.GenerateExpressionString() + "." + Identifier) : Identifier;
            return Expression;
        }

        public override bool Equals(ExpressionInfo expression)
        {
            var expr = expression as IdentifierExpressionInfo;
            if (expr == null)
                return false;
            // The identifier comparison is ordinal and case-sensitive, unlike the method-name
            // comparison in FunctionExpressionInfo.
            return Equals(expr.Identifier, Identifier) && Equals(expr.Qualifier, Qualifier);
        }

        public override int GetHashCode()
        {
            return (Identifier != null ? Identifier.GetHashCode() : 0) ^ (Qualifier != null ? Qualifier.GetHashCode() : 0);
        }
    }
}
