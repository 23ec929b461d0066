/*
 * Represents the Nothing literal as one shared instance with Variant result type and fixed text.
 * Any two NothingExpressionInfo values are equal and hash the same.
 */
using System;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public sealed class NothingExpressionInfo : ExpressionInfo
    {
        private NothingExpressionInfo() : base("Nothing", ExpressionResultType.Variant)
        {
        }

        /// <summary>
        /// The constructor is private, so callers always receive this single shared instance.
        /// </summary>
        public static NothingExpressionInfo Create()
        {
            return _singleton;
        }

        public override string GenerateExpressionString()
        {
            // Returns the fixed "Nothing" text set by the constructor; there are no parts to
            // rebuild it from.
            return Expression;
        }

        public override bool Equals(ExpressionInfo expression)
        {
            return expression is NothingExpressionInfo;
        }

        private static readonly NothingExpressionInfo _singleton = new NothingExpressionInfo();

        public override int GetHashCode()
        {
            return typeof(NothingExpressionInfo).GetHashCode();
        }
    }
}
