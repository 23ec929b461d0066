/*
 * Recognizes Lookup calls among expressions and wraps them so that their arguments can be read by
 * position.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Data.DataEngine.Functions2;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

internal static class LookupFunctions
{
    public class Lookup
    {
        internal const string Name = "Lookup";

        private readonly FunctionExpressionInfo _func;

        /// <summary>
        /// True only for exactly four arguments. Check it before reading DataSetName, which reads
        /// index 3.
        /// </summary>
        public bool AllArgumentsSpecified => _func.Arguments.Length == 4;

        public ExpressionInfo SourceKeyExpression  { get { return _func.Arguments[0]; } }

        public ExpressionInfo DestKeyExpression { get { return _func.Arguments[1]; } }

        public ExpressionInfo ResultExpression { get { return _func.Arguments[2]; } }

        /// <summary>
        /// Argument 3 must be a constant expression. Its value becomes the name through ToString,
        /// and any other expression kind makes the cast throw.
        /// </summary>
        public string DataSetName { get { return ((ConstantExpressionInfo)(object)_func.Arguments[3]).Value.ToString(); } }

        public Lookup(FunctionExpressionInfo func)
        {
            _func = func;
        }
    }

    /// <summary>
    /// Returns a wrapper when expr is a function call named Lookup in any letter case, such as
    /// LOOKUP, and null for anything else, including a null expr.
    /// </summary>
    public static Lookup AsLookup(this ExpressionInfo expr)
    {
        if (!(expr is FunctionExpressionInfo functionExpressionInfo) || !string.Equals(functionExpressionInfo.MethodName, "Lookup", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return new Lookup(functionExpressionInfo);
    }
}
