/*
 * Extension helpers that inspect and rewrite parsed SQL expression trees made of the SqlParser
 * node types. The rewriting methods never mutate a node. Alias replacement and pruning rebuild
 * only the path whose children changed and otherwise return the original instance, so callers can
 * detect "no change" by reference equality. Query methods walk the tree either through GetChildren
 * or by matching node classes directly. The split and join methods convert between a nested AND/OR
 * tree and a flat list of its operands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class ExpressionExtensions2
    {
        /// <summary>
        /// Names of the TotalKind aggregate kinds, matched against FunctionName ignoring case, so
        /// both "sum(x)" and "SUM(x)" count as aggregates.
        /// </summary>
        private static readonly HashSet<string> AggregateFunctions = new HashSet<string>(
            new[]
                {
                    TotalKind.Count,
                    TotalKind.Avg,
                    TotalKind.Sum,
                    TotalKind.Min,
                    TotalKind.Max,
                    TotalKind.StDev,
                    TotalKind.Var
                }
                .Select(x => x.ToString()),
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Recursively renames a table qualifier in column references and wildcards. Every
        /// composite node is rebuilt only when at least one child came back as a different
        /// instance, keeping its NodeType and IsBracketed; otherwise the same node is returned. A
        /// null expression yields null.
        /// </summary>
        public static SqlExpression ReplaceTableAlias(this SqlExpression expression, string oldAlias, string newAlias)
        {
            if (expression == null)
                return null;
            if (expression is UnaryExpression2 eu)
            {
                var operand = eu.Operand.ReplaceTableAlias(oldAlias, newAlias);
                // Reference comparison: the recursive call returns the same instance when nothing
                // below changed.
                if (operand != eu.Operand)
                    return new UnaryExpression2(expression.NodeType, operand, expression.IsBracketed);
                return eu;
            }
            if (expression is BinaryExpression eb)
            {
                var left = eb.Left.ReplaceTableAlias(oldAlias, newAlias);
                var right = eb.Right.ReplaceTableAlias(oldAlias, newAlias);
                if (left != eb.Left || right != eb.Right)
                    return new BinaryExpression(expression.NodeType, left, right, expression.IsBracketed);
                return eb;
            }
            if (expression is BetweenExpression et)
            {
                var obj = et.Expression.ReplaceTableAlias(oldAlias, newAlias);
                var from = et.From.ReplaceTableAlias(oldAlias, newAlias);
                var to = et.To.ReplaceTableAlias(oldAlias, newAlias);
                if (obj != et.Expression ||
                    from != et.From ||
                    to != et.To)
                    return new BetweenExpression(expression.NodeType, obj, from, to, expression.IsBracketed);
                return et;
            }
            if (expression is FunctionExpression ef)
            {
                var args = ef.Arguments.ReplaceTableAlias(oldAlias, newAlias);
                if (args != ef.Arguments)
                    return new FunctionExpression(ef.FunctionName, args, expression.IsBracketed);
                return ef;
            }
            if (expression is ArgumentList ea)
            {
                var newExpressions = ea.Expressions.Select(e => e.ReplaceTableAlias(oldAlias, newAlias)).ToArray();
                // Pairwise reference comparison of old and new items; if every item is unchanged,
                // the original list is kept.
                if (SequenceExtensions.Zip(ea.Expressions, newExpressions, (e1, e2) => e1 == e2).All(x => x))
                    return ea;
                return new ArgumentList(newExpressions, expression.IsBracketed);
            }
            if (expression is ColumnReference ci)
            {
                // Matches when the part just before the column name equals oldAlias, ignoring
                // case: ["t1","Id"] becomes ["t2","Id"], and ["dbo","t1","Id"] becomes
                // ["dbo","t2","Id"], with only that one part replaced in a copied array.
                if (ci.Name.Length > 1 &&
                    string.Equals(ci.Name[ci.Name.Length - 2], oldAlias, StringComparison.InvariantCultureIgnoreCase))
                {
                    var newName = new string[ci.Name.Length];
                    ci.Name.CopyTo(newName, 0);
                    newName[newName.Length - 2] = newAlias;
                    return new ColumnReference(newName, expression.IsBracketed);
                }
                // Fallback for a multi-part qualifier given as one dotted alias: for
                // ["dbo","Orders","Id"] with oldAlias "dbo.Orders", the whole qualifier is
                // replaced and a two-part reference (newAlias, Id) is produced.
                if (string.Equals(string.Join(".", ci.Name.Take(ci.Name.Length - 1).ToArray()), oldAlias, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The new alias and the column name are escaped with the MsSql renderer, and
                    // the joined text is reparsed with the same dialect. The parsed node does not
                    // take over the original IsBracketed flag.
                    var dialect = new SqlRenderer(SqlDialect.MsSql);
                    newAlias = dialect.EscapeId(newAlias);
                    return SqlExpression.Parse($"{newAlias}.{dialect.EscapeId(ci.Name[ci.Name.Length - 1])}", SqlDialect.MsSql);
                }
                return expression;
            }
            if (expression is WildcardExpression ca)
            {
                // For "t1.*" or "dbo.t1.*" only the last owner part is compared and replaced, in a
                // copied array.
                if (ca.Owner.Length > 0 && string.Equals(ca.Owner[ca.Owner.Length - 1], oldAlias, StringComparison.InvariantCultureIgnoreCase))
                {
                    var newOwner = new string[ca.Owner.Length];
                    ca.Owner.CopyTo(newOwner, 0);
                    newOwner[newOwner.Length - 1] = newAlias;
                    return new WildcardExpression(newOwner, expression.IsBracketed);
                }
                // As with columns, a dotted oldAlias matching the whole owner collapses it into
                // the single new alias followed by ".*".
                if (string.Equals(string.Join(".", ca.Owner), oldAlias, StringComparison.InvariantCultureIgnoreCase))
                {
                    var dialect = new SqlRenderer(SqlDialect.MsSql);
                    newAlias = dialect.EscapeId(newAlias);
                    return SqlExpression.Parse($"{newAlias}.*", SqlDialect.MsSql);
                }
                return expression;
            }
            // Any other node type is returned unchanged, without descending into it.
            return expression;

        }

        /// <summary>
        /// Returns the qualifier parts of the first table-qualified column or wildcard found, or
        /// null. For ["dbo","t1","Id"] this gives ["dbo","t1"]. Only binary nodes are searched
        /// below the top; function, unary and between nodes yield null.
        /// </summary>
        public static string[] ResolveTableName(this SqlExpression expression)
        {
            switch (expression)
            {
                case ColumnReference ci when ci.Name.Length > 1:
                    return ci.Name.Take(ci.Name.Length - 1).ToArray();
                case WildcardExpression ca when ca.Owner.Length > 0:
                    return ca.Owner;
                case BinaryExpression eb:
                    // The left operand wins, so in "a.x = b.y" the result is ["a"].
                    return eb.Left.ResolveTableName() ?? eb.Right.ResolveTableName();
            }
            return null;
        }

        /// <summary>
        /// True when the expression or any descendant reached through GetChildren is a function
        /// call named in AggregateFunctions. Null yields false.
        /// </summary>
        public static bool HasAggregate(this SqlExpression expression)
        {
            if (expression == null)
                return false;
            if (expression is FunctionExpression ef && AggregateFunctions.Contains(ef.FunctionName))
                return true;
            return expression.GetChildren().Any(e => e.HasAggregate());
        }

        /// <summary>
        /// Lazily yields the direct children of composite nodes. Leaf nodes and null yield nothing.
        /// </summary>
        public static IEnumerable<SqlExpression> GetChildren(this SqlExpression expression)
        {
            if (expression is BinaryExpression eb)
            {
                yield return eb.Left;
                yield return eb.Right;
            }
            // The function's whole argument list is yielded as one child; its items come out when
            // the caller recurses into that list.
            if (expression is FunctionExpression ef)
                yield return ef.Arguments;
            if (expression is ArgumentList ea)
            {
                foreach (var e in ea.Expressions)
                    yield return e;
            }
            if (expression is BetweenExpression et)
            {
                yield return et.Expression;
                yield return et.From;
                yield return et.To;
            }
            if (expression is UnaryExpression2 eu)
                yield return eu.Operand;
        }

        /// <summary>
        /// Builds the logical negation of a condition as new nodes, dropping IsBracketed. The node
        /// class must match its NodeType, since the casts otherwise throw InvalidCastException.
        /// </summary>
        public static SqlExpression InvertCondition(this SqlExpression expression)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));
            switch (expression.NodeType)
            {
                case ExpressionType.IsNull:
                    return new UnaryExpression2(ExpressionType.IsNotNull, ((UnaryExpression2)expression).Operand);
                case ExpressionType.IsNotNull:
                    return new UnaryExpression2(ExpressionType.IsNull, ((UnaryExpression2)expression).Operand);
                case ExpressionType.Not:
                    // Double negation: NOT x becomes x itself rather than a new node.
                    return ((UnaryExpression2)expression).Operand;
                case ExpressionType.And:
                {
                    // De Morgan: a AND b becomes NOT a OR NOT b. The NOT wrappers are not pushed
                    // further into the operands.
                    var ex = (BinaryExpression)expression;
                    var left = new UnaryExpression2(ExpressionType.Not, ex.Left);
                    var right = new UnaryExpression2(ExpressionType.Not, ex.Right);
                    return new BinaryExpression(ExpressionType.Or, left, right);
                }
                case ExpressionType.Or:
                {
                    var ex = (BinaryExpression)expression;
                    var left = new UnaryExpression2(ExpressionType.Not, ex.Left);
                    var right = new UnaryExpression2(ExpressionType.Not, ex.Right);
                    return new BinaryExpression(ExpressionType.And, left, right);
                }
                case ExpressionType.In:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.NotIn, ex.Left, ex.Right);
                }
                case ExpressionType.NotIn:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.In, ex.Left, ex.Right);
                }
                case ExpressionType.Equal:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.NotEqual, ex.Left, ex.Right);
                }
                case ExpressionType.NotEqual:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.Equal, ex.Left, ex.Right);
                }
                // Comparisons flip to their complement rather than swapping operands: a > 5
                // becomes a <= 5, and a < 5 becomes a >= 5.
                case ExpressionType.GreaterThan:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.LessThanOrEqual, ex.Left, ex.Right);
                }
                case ExpressionType.LessThan:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.GreaterThanOrEqual, ex.Left, ex.Right);
                }
                case ExpressionType.LessThanOrEqual:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.GreaterThan, ex.Left, ex.Right);
                }
                case ExpressionType.GreaterThanOrEqual:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.LessThan, ex.Left, ex.Right);
                }
                case ExpressionType.Like:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.NotLike, ex.Left, ex.Right);
                }
                case ExpressionType.NotLike:
                {
                    var ex = (BinaryExpression)expression;
                    return new BinaryExpression(ExpressionType.Like, ex.Left, ex.Right);
                }
                case ExpressionType.Between:
                {
                    var ex = (BetweenExpression)expression;
                    return new BetweenExpression(ExpressionType.NotBetween, ex.Expression, ex.From, ex.To);
                }
                case ExpressionType.NotBetween:
                {
                    var ex = (BetweenExpression)expression;
                    return new BetweenExpression(ExpressionType.Between, ex.Expression, ex.From, ex.To);
                }
                default:
                    // Any other node type, such as a literal or a plain function call, has no
                    // inversion here and throws.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// True only at the top level: for a bare wildcard, or for COUNT with exactly one argument
        /// that is a wildcard. A wildcard nested deeper returns false.
        /// </summary>
        public static bool HasWildcard(this SqlExpression e)
        {
            switch (e)
            {
                case WildcardExpression _:
                    return true;
                case FunctionExpression ef
                    when string.Equals(ef.FunctionName, "COUNT", StringComparison.OrdinalIgnoreCase)
                         && ef.Arguments is ArgumentList ea
                         && ea.Expressions.Count == 1
                         && ea.Expressions[0] is WildcardExpression:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decomposes condition by AND-operator.
        /// </summary>
        public static SqlExpression[] SplitAnd(this SqlExpression expr)
        {
            return SplitByType(expr, ExpressionType.And);
        }

        public static SqlExpression[] SplitOr(this SqlExpression expr)
        {
            return SplitByType(expr, ExpressionType.Or);
        }

        /// <summary>
        /// Flattens a chain of the given operator left to right: (a AND b) AND c gives [a, b, c].
        /// Operands joined by other operators stay whole, so a AND (b OR c) split by And gives [a,
        /// (b OR c)].
        /// </summary>
        private static SqlExpression[] SplitByType(this SqlExpression expr, ExpressionType type)
        {
            switch (expr)
            {
                // A one-item argument list is unwrapped so its content is split as well.
                case ArgumentList ea when ea.Expressions.Count == 1:
                    return SplitByType(ea.Expressions[0], type);
                case BinaryExpression bin when bin.NodeType == type:
                    return SplitByType(bin.Left, type).Concat(SplitByType(bin.Right, type)).ToArray();
                default:
                    // Anything else, including null, becomes a one-element array, so the result is
                    // never empty.
                    return new[] { expr };
            }
        }

        /// <summary>
        /// Inverse of the split methods: null items are dropped, an empty result gives null, and a
        /// single item is returned as is.
        /// </summary>
        public static SqlExpression JoinWithOperator(this IEnumerable<SqlExpression> expressions, ExpressionType operation)
        {
            var elements = expressions.Where(x => x != null).ToList();
            switch (elements.Count)
            {
                case 0:
                    return null;
                default:
                {
                    while (elements.Count > 1)
                    {
                        // Left-deep fold: [a, b, c] becomes ((a op b) op c). The first slot holds
                        // the running result while the second item is consumed.
                        elements[0] = new BinaryExpression(operation, elements[0], elements[1]);
                        elements.RemoveAt(1);
                    }
                    return elements[0];
                }
            }
        }
        
        public static SqlExpression And(this IEnumerable<SqlExpression> expressions)
        {
            return expressions.JoinWithOperator(ExpressionType.And);
        }

        public static SqlExpression Or(this IEnumerable<SqlExpression> expressions)
        {
            return expressions.JoinWithOperator(ExpressionType.Or);
        }

        /// <summary>
        /// Lazily flattens nested binary nodes whose operator is any of exprOperator, left operands
        /// first. With [And, Or], a AND (b OR c) yields a, b, c. Unlike SplitByType, argument lists
        /// are not unwrapped, and a null condition yields one null.
        /// </summary>
        public static IEnumerable<SqlExpression> Decomposite(this SqlExpression condition, ExpressionType[] exprOperator)
        {
            var andor = condition as BinaryExpression;
            if (andor != null && exprOperator.Contains(andor.NodeType))
            {
                foreach (var expression in andor.Left.Decomposite(exprOperator))
                    yield return expression;
                foreach (var expression in andor.Right.Decomposite(exprOperator))
                    yield return expression;
                yield break;
            }
            yield return condition;
        }

        /// <summary>
        /// Prunes every subtree for which the predicate holds. The predicate is tested on a node
        /// before its children, so a matched node is dropped whole. Only BinaryExpression children
        /// are searched, whatever the operator. When one side is dropped, the node collapses to the
        /// other side: removing b from (a AND b) gives a, and if both sides go the result is null.
        /// </summary>
        public static SqlExpression Remove(this SqlExpression root, Func<SqlExpression, bool> predicate)
        {
            if (predicate(root))
                return null;
            switch (root)
            {
                case BinaryExpression bin:
                    // The right side is processed before the left, which fixes the order in which
                    // the predicate sees operands.
                    var right = bin.Right.Remove(predicate);
                    var left = bin.Left.Remove(predicate);
                    if (right == null)
                        return left;
                    if (left != null)
                        return left == bin.Left && right == bin.Right ? bin : new BinaryExpression(bin.NodeType, left, right, bin.IsBracketed);
                    return right;
                default:
                    return root;
            }
        }
    }
}
