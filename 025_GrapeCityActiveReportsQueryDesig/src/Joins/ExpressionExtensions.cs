/*
 * Extension methods that rewrite and inspect parsed SQL expression trees. They rename a table
 * alias inside column references and wildcards, find the table a reference belongs to, detect
 * aggregate calls and star selections, negate a condition, and split or join AND/OR chains. The
 * rewriting methods leave their input untouched. They rebuild only the nodes on a path where
 * something changed and hand back the same instances otherwise, so callers can compare references
 * to tell whether anything changed. GetChildren supplies the generic child walk used by
 * HasAggregate, while ReplaceTableAlias and Remove walk node kinds directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
  /// <summary>
  /// A set of extension methods for SQL expression trees to use with fluent interface
  /// </summary>
  internal static class ExpressionExtensions
  {
    /// <summary>
    /// Сделать алиас таблицы
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <param name="oldAlias">Старый алиас</param>
    /// <param name="newAlias">Новый алиас</param>
    /// <returns>converts</returns>
    public static SqlExpression ReplaceTableAlias(this SqlExpression source, string oldAlias, string newAlias)
    {
      // A null input yields null, which lets the recursive calls below pass absent operands
      // through without checks.
      if (source == null)
        return null;

      if (source is UnaryExpression unaryExpression)
      {
        var operand = ReplaceTableAlias(unaryExpression.Operand, oldAlias, newAlias);
        // The recursion returns the very same instance when nothing below matched, so a reference
        // comparison is enough to decide whether to rebuild. A rebuilt node keeps its NodeType and
        // IsBracketed flag.
        if (!ReferenceEquals(operand, unaryExpression.Operand))
          return new UnaryExpression(source.NodeType, operand, source.IsBracketed);
        return unaryExpression;
      }

      if (source is BinaryExpression binaryExpression)
      {
        var left = ReplaceTableAlias(binaryExpression.Left, oldAlias, newAlias);
        var right = ReplaceTableAlias(binaryExpression.Right, oldAlias, newAlias);
        if (!ReferenceEquals(left, binaryExpression.Left) || !ReferenceEquals(right, binaryExpression.Right))
          return new BinaryExpression(source.NodeType, left, right, source.IsBracketed);
        return binaryExpression;
      }

      // A BETWEEN node has three operands. A change in any one of them rebuilds the node;
      // otherwise the original is reused.
      if (source is BetweenExpression ternaryExpression)
      {
        var expression = ReplaceTableAlias(ternaryExpression.Expression, oldAlias, newAlias);
        var from = ReplaceTableAlias(ternaryExpression.From, oldAlias, newAlias);
        var to = ReplaceTableAlias(ternaryExpression.To, oldAlias, newAlias);
        if (!ReferenceEquals(expression, ternaryExpression.Expression) || !ReferenceEquals(from, ternaryExpression.From) || !ReferenceEquals(to, ternaryExpression.To))
          return new BetweenExpression(source.NodeType, expression, from, to, source.IsBracketed);
        return ternaryExpression;
      }

      if (source is FunctionExpression functionCall)
      {
        // The whole argument expression is handled as one child by the recursion, not argument by
        // argument.
        var arguments = ReplaceTableAlias(functionCall.Arguments, oldAlias, newAlias);
        if (!ReferenceEquals(arguments, functionCall.Arguments))
          return new FunctionExpression(functionCall.FunctionName, arguments, source.IsBracketed);
        return functionCall;
      }

      if (source is TupleExpression expressionList)
      {
        var cloned = expressionList.Expressions.Select(a => ReplaceTableAlias(a, oldAlias, newAlias)).ToArray();
        // Zip pairs each original element with its result by position, and both sequences have the
        // same length. The tuple is rebuilt only if at least one element came back as a new
        // instance.
        var isEquals = expressionList.Expressions.Zip(cloned, (a, c) => ReferenceEquals(a, c)).All(a => a);
        if (!isEquals)
          return new TupleExpression(cloned, source.IsBracketed);
        return expressionList;
      }

      if (source is QualifiedNameExpression identifier)
      {
        // The last name part is the column and the part before it is the table qualifier. For
        // example, ["dbo","Orders","Id"] with oldAlias "orders" becomes ["dbo", newAlias, "Id"],
        // because the comparison ignores case. Here newAlias is inserted as given, without
        // escaping.
        if (identifier.Name.Length > 1 && string.Equals(identifier.Name[identifier.Name.Length - 2], oldAlias, StringComparison.InvariantCultureIgnoreCase))
        {
          var fields = new string[identifier.Name.Length];
          identifier.Name.CopyTo(fields, 0);
          fields[fields.Length - 2] = newAlias;
          return new QualifiedNameExpression(fields, source.IsBracketed);
        }

        // Otherwise the whole qualifier, joined with dots, is compared to oldAlias. For example,
        // oldAlias "dbo.Orders" matches ["dbo","Orders","Id"]. The result is built as text from
        // the escaped alias and column and parsed back in the MsSql dialect, so the multi-part
        // prefix is replaced by the new alias.
        if (string.Equals(string.Join(".", identifier.Name.Take(identifier.Name.Length - 1).ToArray()), oldAlias, StringComparison.InvariantCultureIgnoreCase))
        {
          var sqlDialect = new SqlQueryRenderer(SqlDialect.MsSql);
          newAlias = sqlDialect.EscapeIdentifier(newAlias);
          return SqlExpression.Parse(newAlias + "." + sqlDialect.EscapeIdentifier(identifier.Name[identifier.Name.Length - 1]), SqlDialect.MsSql);
        }

        return source;
      }

      if (source is WildcardExpression qualifier)
      {
        // Owner holds the qualifier parts in front of the star, and its last part is the table.
        // For example, Owner ["Orders"] with oldAlias "Orders" becomes [newAlias], which gives
        // newAlias.*.
        if (qualifier.Owner.Length != 0 && string.Equals(qualifier.Owner[qualifier.Owner.Length - 1], oldAlias, StringComparison.InvariantCultureIgnoreCase))
        {
          var fields = new string[qualifier.Owner.Length];
          qualifier.Owner.CopyTo(fields, 0);
          fields[fields.Length - 1] = newAlias;
          return new WildcardExpression(fields, source.IsBracketed);
        }

        // A multi-part owner that matches oldAlias as a whole is replaced by reparsing the escaped
        // alias followed by ".*".
        if (string.Equals(string.Join(".", qualifier.Owner), oldAlias, StringComparison.InvariantCultureIgnoreCase))
        {
          newAlias = new SqlQueryRenderer(SqlDialect.MsSql).EscapeIdentifier(newAlias);
          return SqlExpression.Parse(newAlias + ".*", SqlDialect.MsSql);
        }

        return source;
      }

      // Every other node kind, such as literals, is returned unchanged.
      return source;
    }

    /// <summary>
    /// Получить имя таблицы из выражения
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>Имя таблицы</returns>
    public static string[] ResolveTableName(this SqlExpression source)
    {
      // Returns the qualifier parts without the column. A binary node looks at its left side first
      // and falls back to the right side. The result is null for a single-part name, an
      // unqualified star, null input and every other node kind.
      if (source is QualifiedNameExpression identifier && identifier.Name.Length > 1)
        return identifier.Name.Take(identifier.Name.Length - 1).ToArray();
      if (source is WildcardExpression qualifier && qualifier.Owner.Length > 0)
        return qualifier.Owner;
      if (source is BinaryExpression binaryExpression)
        return ResolveTableName(binaryExpression.Left) ?? ResolveTableName(binaryExpression.Right);
      return null;
    }

    /// <summary>
    /// Aggregate names come from the TotalKind values' ToString. The set ignores case, so "sum" and
    /// "SUM" both match.
    /// </summary>
    private static readonly HashSet<string> AggregateFunctions = new HashSet<string>(
      new[] { TotalKind.Count, TotalKind.Avg, TotalKind.Sum, TotalKind.Min, TotalKind.Max, TotalKind.StDev, TotalKind.Var }.Select(a => a.ToString()), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Проверяет используется ли агрегатная функция в выражении
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>True, если используется агрегатная функция, иначе - false</returns>
    public static bool HasAggregate(this SqlExpression source)
    {
      if (source == null)
        return false;
      if (source is FunctionExpression function)
      {
        if (AggregateFunctions.Contains(function.FunctionName))
          return true;
      }
      // Children are searched even when the function is not an aggregate. For example,
      // ROUND(SUM(x), 2) reports true through its argument tuple.
      return source.GetChildren().Any(HasAggregate);
    }

    /// <summary>
    /// Получить список всех прямых потомков
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>Перечисление дочерних выражений</returns>
    public static IEnumerable<SqlExpression> GetChildren(this SqlExpression source)
    {
      // Leaf nodes such as names, wildcards and literals yield nothing. A function yields its
      // argument expression as a single child.
      if (source is BinaryExpression binaryExpression)
      {
        yield return binaryExpression.Left;
        yield return binaryExpression.Right;
      }
      if (source is FunctionExpression functionCall)
      {
        yield return functionCall.Arguments;
      }
      if (source is TupleExpression expressionList)
      {
        foreach (var ex in expressionList.Expressions)
          yield return ex;
      }
      if (source is BetweenExpression ternaryExpression)
      {
        yield return ternaryExpression.Expression;
        yield return ternaryExpression.From;
        yield return ternaryExpression.To;
      }
      if (source is UnaryExpression unaryExpression)
      {
        yield return unaryExpression.Operand;
      }
    }

    /// <summary>
    /// Инвертирует условное выражение
    /// </summary>
    /// <param name="expression">Условное выражение</param>
    /// <returns>Инвертированное выражение</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    public static SqlExpression InvertCondition(this SqlExpression expression)
    {
      if (expression == null)
        throw new ArgumentNullException(nameof(expression));

      // Each case casts to the node class that matches its type. A node whose class disagrees with
      // its NodeType fails at the cast.
      switch (expression.NodeType)
      {
        case ExpressionType.IsNull:
          return new UnaryExpression(ExpressionType.IsNotNull, ((UnaryExpression)expression).Operand);
        case ExpressionType.IsNotNull:
          return new UnaryExpression(ExpressionType.IsNull, ((UnaryExpression)expression).Operand);
        case ExpressionType.Not:
          // NOT is inverted by dropping it, which avoids wrapping the condition in a second NOT.
          return ((UnaryExpression)expression).Operand;
        case ExpressionType.And:
          // De Morgan
          var andOperator = (BinaryExpression)expression;
          // The operands are wrapped in NOT rather than inverted recursively. For example, a=1 AND
          // b>2 becomes NOT(a=1) OR NOT(b>2).
          var left = new UnaryExpression(ExpressionType.Not, andOperator.Left);
          var right = new UnaryExpression(ExpressionType.Not, andOperator.Right);
          return new BinaryExpression(ExpressionType.Or, left, right);
        case ExpressionType.Or:
          // De Morgan
          var orOperator = (BinaryExpression)expression;
          var left2 = new UnaryExpression(ExpressionType.Not, orOperator.Left);
          var right2 = new UnaryExpression(ExpressionType.Not, orOperator.Right);
          return new BinaryExpression(ExpressionType.And, left2, right2);
        case ExpressionType.In:
          var inOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.NotIn, inOperator.Left, inOperator.Right);
        case ExpressionType.NotIn:
          var notInOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.In, notInOperator.Left, notInOperator.Right);
        case ExpressionType.Equal:
          var equalOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.NotEqual, equalOperator.Left, equalOperator.Right);
        case ExpressionType.NotEqual:
          var notEqualOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.Equal, notEqualOperator.Left, notEqualOperator.Right);
        case ExpressionType.GreaterThan:
          var gtOperator = (BinaryExpression)expression;
          // Comparisons turn into their complements rather than their mirror images. For example,
          // a > 5 becomes a <= 5, not a < 5.
          return new BinaryExpression(ExpressionType.LessThanOrEqual, gtOperator.Left, gtOperator.Right);
        case ExpressionType.LessThan:
          var ltOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.GreaterThanOrEqual, ltOperator.Left, ltOperator.Right);
        case ExpressionType.LessThanOrEqual:
          var ltoeOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.GreaterThan, ltoeOperator.Left, ltoeOperator.Right);
        case ExpressionType.GreaterThanOrEqual:
          var gtoeOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.LessThan, gtoeOperator.Left, gtoeOperator.Right);
        case ExpressionType.Like:
          var likeOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.NotLike, likeOperator.Left, likeOperator.Right);
        case ExpressionType.NotLike:
          var notLikeOperator = (BinaryExpression)expression;
          return new BinaryExpression(ExpressionType.Like, notLikeOperator.Left, notLikeOperator.Right);
        case ExpressionType.Between:
          var betweenOperator = (BetweenExpression)expression;
          return new BetweenExpression(ExpressionType.NotBetween, betweenOperator.Expression, betweenOperator.From, betweenOperator.To);
        case ExpressionType.NotBetween:
          var notBetweenOperator = (BetweenExpression)expression;
          return new BetweenExpression(ExpressionType.Between, notBetweenOperator.Expression, notBetweenOperator.From, notBetweenOperator.To);
      }

      // Any other node type, such as a bare column or function call, cannot be negated here and
      // throws.
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Проверяет есть ли в выражении знак *
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>True, если в выражении заложен знак *</returns>
    public static bool HasWildcard(this SqlExpression source)
    {
      // Only a bare star or COUNT(*) counts as a wildcard. Other functions return false even if a
      // star appears among their arguments, and null input also returns false.
      if (source is WildcardExpression)
        return true;
      if (!(source is FunctionExpression functionCall))
        return false;
      if (string.Equals(functionCall.FunctionName, "count", StringComparison.OrdinalIgnoreCase))
      {
        var args = functionCall.Arguments as TupleExpression;
        // If Arguments is not a tuple, the null-conditional gives a null count, the comparison is
        // false and the method falls through to false.
        if (args?.Expressions.Count == 1 && args.Expressions[0] is WildcardExpression)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Разделяет логические выражения AND
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>Массив выражений</returns>
    public static SqlExpression[] SplitAnd(this SqlExpression source) =>
      source.SplitBinOp(ExpressionType.And);

    /// <summary>
    /// Разделяет логические выражения OR
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <returns>Массив выражений</returns>
    public static SqlExpression[] SplitOr(this SqlExpression source) =>
      source.SplitBinOp(ExpressionType.Or);

    private static SqlExpression[] SplitBinOp(this SqlExpression source, ExpressionType type)
    {
      // A one-element tuple is unwrapped as if it were parentheses. For example, (a AND b) AND c
      // splits into [a, b, c].
      if (source is TupleExpression expressionList && expressionList.Expressions.Count == 1)
        return expressionList.Expressions[0].SplitBinOp(type);
      // Nested chains of the requested operator are flattened in left-to-right order, and other
      // operators stay whole. For example, a AND (b OR c) split on And gives [a, (b OR c)].
      if (source is BinaryExpression binaryExpression && binaryExpression.NodeType == type)
        return binaryExpression.Left.SplitBinOp(type).Concat(binaryExpression.Right.SplitBinOp(type)).ToArray();
      // Anything that is not the requested operator, including null, becomes a one-element array.
      return new[] { source };
    }

    /// <summary>
    /// Присединяет выражения
    /// </summary>
    /// <param name="source">Коллекция выражений</param>
    /// <param name="type">Тип логического выражения которым будут склеиваться выражения</param>
    /// <returns>Логическое выражение</returns>
    public static SqlExpression JoinWithOperator(this IEnumerable<SqlExpression> source, ExpressionType type)
    {
      // Null entries are dropped, so conditions that may be absent can be passed straight in. An
      // empty or all-null input returns null.
      var list = source.Where(a => a != null).ToList();
      if (list.Count == 0)
        return null;
      // Folds the list into a left-nested tree. For example, [a, b, c] becomes ((a op b) op c),
      // and a single element is returned as is.
      while (list.Count > 1)
      {
        list[0] = new BinaryExpression(type, list[0], list[1]);
        list.RemoveAt(1);
      }

      return list[0];
    }

    /// <summary>
    /// Присединяет выражения логическим выражением AND
    /// </summary>
    /// <param name="source">Коллекция выражений</param>
    /// <returns>Логическое выражение</returns>
    public static SqlExpression And(this IEnumerable<SqlExpression> source) =>
      source.JoinWithOperator(ExpressionType.And);

    /// <summary>
    /// Присединяет выражения логическим выражением OR
    /// </summary>
    /// <param name="source">Коллекция выражений</param>
    /// <returns>Логическое выражение</returns>
    public static SqlExpression Or(this IEnumerable<SqlExpression> source) =>
      source.JoinWithOperator(ExpressionType.Or);

    /// <summary>
    /// Декомпозиция выражения по типам
    /// </summary>
    /// <param name="source">Выражение</param>
    /// <param name="expressionTypes">Типы выражений</param>
    /// <returns>Коллекция выражений</returns>
    public static IEnumerable<SqlExpression> Decomposite(this SqlExpression source, ExpressionType[] expressionTypes)
    {
      // Unlike SplitBinOp, this accepts several operator types at once and does not unwrap
      // one-element tuples, so a group held as a tuple is yielded whole. Results are produced
      // lazily as the caller enumerates.
      if (source is BinaryExpression node && expressionTypes.Contains(node.NodeType))
      {
        foreach (var item in node.Left.Decomposite(expressionTypes))
          yield return item;
        foreach (var item in node.Right.Decomposite(expressionTypes))
          yield return item;
      }
      else
      {
        // A node that is not a listed binary operator is yielded as a single item, even if it
        // contains matching operators deeper inside.
        yield return source;
      }
    }

    /// <summary>
    /// Удаляет выражения, которые удовлетворяют предикату и возвращает результат
    /// </summary>
    /// <param name="source">Выражения</param>
    /// <param name="predicate">Проверка</param>
    /// <returns>Новое выражение</returns>
    public static SqlExpression Remove(this SqlExpression source, Func<SqlExpression, bool> predicate)
    {
      // A match removes the whole subtree without visiting its children. A null result from the
      // top call means everything was removed.
      if (predicate(source))
        return null;

      if (source is BinaryExpression node)
      {
        // The right side is processed before the left, which only matters if the predicate has
        // side effects. For example, removing b from (a AND b) OR c collapses the AND into a and
        // yields a OR c.
        var right = node.Right.Remove(predicate);
        var left = node.Left.Remove(predicate);
        // When both sides survive, a node rebuilt from the pruned sides is returned, so a removal
        // deeper inside is kept; a side that vanished entirely causes the node to collapse into
        // the remaining side.
        if (right != null && left != null)
          return left == node.Left && right == node.Right ? node : new BinaryExpression(node.NodeType, left, right, node.IsBracketed);
        else
          return left ?? right;
      }
      else
      {
        // A non-binary node that does not match is kept whole. The walk does not descend into
        // functions, tuples, unary or BETWEEN nodes, so matches inside them are not removed.
        return source;
      }
    }
  }
}
