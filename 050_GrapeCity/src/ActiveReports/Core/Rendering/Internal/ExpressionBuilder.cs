/*
 * Builds and inspects report expressions. FindRowNumberCalls walks a parsed expression tree
 * depth-first and yields RowNumber calls lazily, looking through function qualifiers and
 * arguments, both sides of compound expressions and cast operands. ToFieldExpression turns a field
 * name into a field-value expression and uses IsSimpleIdentifier to choose between the bang syntax
 * and the Item syntax.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ExpressionBuilder
    {
        internal static IEnumerable<ExpressionInfo> FindRowNumberCalls(this ExpressionInfo expression)
        {
            var function = expression as FunctionExpressionInfo;
            if (function != null)
            {
                // Only an unqualified RowNumber is yielded; a qualified one falls through, so its
                // qualifier and arguments are still searched.
                if (function.Qualifier == null && function.MethodName.Equals("RowNumber", StringComparison.OrdinalIgnoreCase))
                {
                    yield return function;
                    // Stopping here means RowNumber calls nested inside this call's own arguments
                    // are not reported separately.
                    yield break;
                }

                // Qualifier may be null here; the extension call on null matches none of the type
                // checks and yields nothing.
                foreach (var item in function.Qualifier.FindRowNumberCalls())
                {
                    yield return item;
                }

                foreach (var argument in function.Arguments)
                {
                    foreach (var item in argument.FindRowNumberCalls())
                    {
                        yield return item;
                    }
                }

                yield break;
            }

            var compound = expression as CompoundExpressionInfo;
            if (compound != null)
            {
                foreach (var item in compound.InfoLeft.FindRowNumberCalls())
                {
                    yield return item;
                }

                foreach (var item in compound.InfoRight.FindRowNumberCalls())
                {
                    yield return item;
                }

                yield break;
            }

            var cast = expression as IntrinsicCastExpressionInfo;
            if (cast != null)
            {
                foreach (var item in cast.Value.FindRowNumberCalls())
                {
                    yield return item;
                }
            }
        }

        public static ExpressionInfo ToFieldExpression(this string fieldName)
        {
            // Blank names, the empty-string expression text, and names that parse to the empty
            // expression all map to EmptyString rather than to a field reference.
            if (string.IsNullOrWhiteSpace(fieldName)
                || fieldName == ExpressionInfo.EmptyString.Expression
                || ExpressionInfo.FromString(fieldName) == ExpressionInfo.EmptyString)
            {
                return ExpressionInfo.EmptyString;
            }

            // Doubling quotes keeps an embedded double quote intact inside the quoted Item("...")
            // form.
            string escapedName = fieldName.Replace("\"", "\"\"");
            // Example: Name gives =Fields!Name.Value, while Unit Price gives =Fields.Item("Unit
            // Price").Value because of its space.
            return (ExpressionInfo)string.Format(IsSimpleIdentifier(escapedName) ? "=Fields!{0}.Value" : "=Fields.Item(\"{0}\").Value", escapedName);
        }

        private static bool IsSimpleIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // A leading digit or underscore forces the Item form, so _id becomes
            // =Fields.Item("_id").Value.
            if (char.IsDigit(name, 0) || name[0] == '_')
            {
                return false;
            }

            for (int i = 0; i < name.Length; i++)
            {
                // Any other character, including a quote doubled by escaping, rejects the name.
                if (!char.IsLetterOrDigit(name, i) && name[i] != '_')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
