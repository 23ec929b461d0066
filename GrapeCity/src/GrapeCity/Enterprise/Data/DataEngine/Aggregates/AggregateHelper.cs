/*
 * Recognizes aggregate calls in expression trees and turns each into an AggregateInfo holding the
 * function, its value arguments, a scope and a recursion flag. GetAggregates walks every node
 * through DescribeExpr, and function calls go to Describe, which looks up the name. DescribeImpl
 * asks ArgumentCount how many leading arguments are values, then ResolveParams reads the scope and
 * mode from the rest. RunningValue and RowNumber calls have their own entry points that rewrite
 * their arguments into this same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelveVan.Geometry;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    public static class AggregateHelper
    {
        /// <summary>
        /// Only nodes that describe to non-null are kept, so a tree with no aggregate gives an
        /// empty sequence, and the order follows Flatten.
        /// </summary>
        public static IEnumerable<AggregateInfo> GetAggregates(this ExpressionInfo e, bool withFieldRefs = false)
        {
            return System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(
                EnumerableExtensions.Flatten(e,
                    (x) => x.Children()), (f) => new ExpressionAggregatePair2<ExpressionInfo, AggregateInfo>(f, DescribeExpr(f, withFieldRefs))),
                    (pair) => pair.aggregate != null), (pair) => pair.aggregate);
        }

        /// <summary>
        /// The field-reference check runs first, so when withFieldRefs is set a field reference
        /// becomes an implicit First over itself. Otherwise only function calls can produce a
        /// description.
        /// </summary>
        private static AggregateInfo DescribeExpr(ExpressionInfo expr, bool withFieldRefs)
        {
            if (expr.ResolveFieldReference() != null && withFieldRefs)
                return new AggregateInfo(AggregateFunction.First, new[] { expr });

            var func = expr as FunctionExpressionInfo;
            if (func != null)
                return Describe(func);
            return null;
        }

        /// <summary>
        /// A call with a qualifier is never an aggregate, and names match ignoring case, so sum(X)
        /// and SUM(X) give the same result.
        /// </summary>
        internal static AggregateInfo Describe(FunctionExpressionInfo expr)
        {
            if (expr == null || expr.Qualifier != null)
                return null;
            AggregateFunction fn;
            if (!AggregateFunctions.Lookup.TryGetValue(expr.MethodName, out fn))
                return null;

            return DescribeImpl(fn, expr.Arguments);
        }

        private static AggregateInfo DescribeImpl(AggregateFunction fn, ExpressionInfo[] args, bool isRunningValue = false)
        {
            if (fn == AggregateFunction.Empty)
                return null;
            var expected = ArgumentCount(fn, args);
            // A negative count means the call has an invalid shape, such as AggregateIf with an
            // unknown inner name. CountRows expects 0, so it skips the length check and all its
            // arguments go to ResolveParams.
            if (expected < 0 || expected > 0 && args.Length < expected)
                return null;
            var scopeName = string.Empty;
            var nothing = false;
            var recuring = false;
            // Example: Sum(X, "G", "Recursive") has expected 1, so the argument at index 1 gives
            // scope G and the one at index 2 sets recursion.
            ResolveParams(args, expected, ref scopeName, ref nothing, ref recuring);
            // A running value may not be recursive, and one with no named scope is treated as a
            // Nothing scope.
            if (isRunningValue)
            {
                if (recuring)
                    return null;
                if (string.IsNullOrEmpty(scopeName))
                    nothing = true;
            }
            // Only the value arguments are kept, because the trailing scope and mode arguments
            // already live in the other fields.
            return new AggregateInfo(fn, (expected == args.Length ? args : System.Linq.Enumerable.Take(args, expected)), scopeName, nothing, recuring);
        }

        /// <summary>
        /// The second argument names the function, and First, Last and Aggregate are refused. The
        /// name is then dropped and the value moved to the front, so RunningValue(X, "Sum", "G")
        /// becomes Sum with arguments X and G.
        /// </summary>
        internal static AggregateInfo DescribeRunningValue(FunctionExpressionInfo expr)
        {
            if (expr.Arguments.Length < 2)
                return null;
            var fn = AggregateFunctions.Parse(EvalScopeName(expr.Arguments[1]));
            if (fn == AggregateFunction.Empty || fn == AggregateFunction.First || fn == AggregateFunction.Last || fn == AggregateFunction.Aggregate)
                return null;

            // DistinctSum expects two value arguments, so X is supplied twice to fill them.
            var args = fn == AggregateFunction.DistinctSum
                    ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new[] { expr.Arguments[0], expr.Arguments[0] }, System.Linq.Enumerable.Skip(expr.Arguments, 2)))
                    : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new[] { expr.Arguments[0] }, System.Linq.Enumerable.Skip(expr.Arguments, 2)))
                ;
            return DescribeImpl(fn, args, true);
        }

        /// <summary>
        /// Counts a constant 1 for each row over the scope named by the optional first argument.
        /// </summary>
        internal static AggregateInfo DescribeRowNumber(FunctionExpressionInfo expr)
        {
            bool isNothingScope = false;
            var scopeName = GetRunningValueScope(expr.Arguments.Length > 0 ? expr.Arguments[0] : null, ref isNothingScope);
            return new AggregateInfo(AggregateFunction.Count, new[] { ExpressionInfo.FromString("=1") }, scopeName, isNothingScope);
        }

        /// <summary>
        /// This only ever sets isNothingScope to true and never clears a value the caller already
        /// set.
        /// </summary>
        private static string GetRunningValueScope(ExpressionInfo expression, ref bool isNothingScope)
        {
            string scopeName;
            if (expression == null || expression is NothingExpressionInfo)
            {
                scopeName = string.Empty;
                isNothingScope = true;
            }
            else
                scopeName = EvalScopeName(expression);
            return scopeName;
        }

        internal static int ArgumentCount(AggregateFunction fn, ExpressionInfo[] args)
        {
            return ArgumentCount(fn, args, EvalScopeName);
        }

        /// <summary>
        /// evalString turns an argument into text, which lets other argument types reuse these
        /// rules. For AggregateIf, args[1] names the inner function, and the count is two plus that
        /// function's own count: 2+2 for DistinctSum, 2+0 for CountRows and 2+1 otherwise. A nested
        /// AggregateIf or an unknown name gives -1.
        /// </summary>
        internal static int ArgumentCount<T>(AggregateFunction fn, T[] args, Func<T, string> evalString)
        {
            switch (fn)
            {
                case AggregateFunction.DistinctSum:
                    return 2;
                case AggregateFunction.CountRows:
                    return 0;
                case AggregateFunction.AggregateIf:
                    if (args.Length < 2)
                        return -1;
                    AggregateFunction fscope;
                    if (!AggregateFunctions.Lookup.TryGetValue(evalString(args[1]), out fscope))
                        return -1;

                    if (fscope == AggregateFunction.AggregateIf) return -1;

                    switch (fscope)
                    {
                        case AggregateFunction.DistinctSum:
                            return 4;
                        case AggregateFunction.CountRows:
                            return 2;
                        default:
                            return 3;
                    }
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Only the name is checked, not the arguments, so Describe can still return null for an
        /// expression this method accepts.
        /// </summary>
        public static bool IsAggregate(this ExpressionInfo e)
        {
            var func = e as FunctionExpressionInfo;
            if (func != null && func.Qualifier == null)
                return AggregateFunctions.Lookup.ContainsKey(func.MethodName);
            return false;
        }

        /// <summary>
        /// Works as a state machine that reads at most two arguments starting at index. State 0
        /// takes either a Simple or Recursive mode, after which state 1 expects the scope, or a
        /// scope, after which state 2 expects the mode. State 3 stops the loop and any extra
        /// arguments are ignored.
        /// </summary>
        private static void ResolveParams(ExpressionInfo[] args, int index, ref string scopeName, ref bool isNothingScope, ref bool isRecursive)
        {
            var pState = 0;
            while (pState < 3 && index < args.Length)
            {
                var str = EvalScopeName(args[index]);
                switch (pState)
                {
                    case 0:
                        if (string.Equals(str, "Simple", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(str, "Recursive", StringComparison.OrdinalIgnoreCase))
                        {
                            isRecursive = string.Equals(str, "Recursive", StringComparison.OrdinalIgnoreCase);
                            pState = 1;
                        }
                        else
                        {
                            isNothingScope = args[index] is NothingExpressionInfo;
                            scopeName = isNothingScope ? string.Empty : str;
                            pState = 2;
                        }
                        break;
                    case 1:
                        isNothingScope = args[index] is NothingExpressionInfo;
                        scopeName = isNothingScope ? string.Empty : str;
                        pState = 3;
                        break;
                    case 2:
                        // Any text other than Recursive, including Simple, makes the call
                        // non-recursive.
                        isRecursive = string.Equals(str, "Recursive", StringComparison.OrdinalIgnoreCase);
                        pState = 3;
                        break;
                }
                ++index;
            }
        }

        /// <summary>
        /// An unqualified identifier yields its own name, so a scope or mode can be written without
        /// quotes. Anything else goes through EvalConstString.
        /// </summary>
        internal static string EvalScopeName(ExpressionInfo e)
        {
            var id = e as IdentifierExpressionInfo;
            if (id != null && id.Qualifier == null)
                return id.Identifier;
            return e.EvalConstString();
        }
    }
}
