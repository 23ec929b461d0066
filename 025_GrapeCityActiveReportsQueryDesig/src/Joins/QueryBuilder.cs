/*
 * Turns an Irony parse tree for a SELECT statement into a SelectQuery object model. BuildSelect
 * finds each clause node by term name under the root's first child and passes it to a Parse method
 * that fills one part of the statement. ConvertExpression is the recursive dispatcher that most
 * clause parsers use to turn expression nodes into SqlExpression trees. Child nodes are read by
 * fixed index, so the tree's layout must match the grammar these indexes assume. Unknown term
 * names, operators or join types raise exceptions rather than being skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
  internal class QueryBuilder
  {
    internal SelectQuery BuildSelect(ParseTree tree)
    {
      // Every clause property below is set on this object. WHERE, GROUP BY, HAVING and ORDER BY
      // are assigned only when their clause is present; otherwise they keep whatever this call
      // left.
      var statement = SelectQuery.Parse(null, SqlDialect.MsSql);

      // Only ParseTop checks its node for null. The other clause parsers read ChildNodes directly,
      // so those nodes must exist in the tree, with no children when an optional clause is absent.
      var root = tree.Root.ChildNodes[0];
      var selRestrOptNode = root.ChildNodes.GetNodeByTermName("selRestrOpt");
      var topOptNode = root.ChildNodes.GetNodeByTermName("selTopOpt");
      var selListNode = root.ChildNodes.GetNodeByTermName("selList");
      var fromClauseOptNode = root.ChildNodes.GetNodeByTermName("fromClauseOpt");
      var whereClauseOptNode = root.ChildNodes.GetNodeByTermName("whereClauseOpt");
      var groupClauseOptNode = root.ChildNodes.GetNodeByTermName("groupClauseOpt");
      var havingClauseOptNode = root.ChildNodes.GetNodeByTermName("havingClauseOpt");
      var orderClauseOptNode = root.ChildNodes.GetNodeByTermName("orderClauseOpt");

      ParseDistinct(selRestrOptNode, statement);

      ParseSelectList(selListNode, statement);

      ParseFrom(fromClauseOptNode, statement);

      ParseWhere(whereClauseOptNode, statement);

      ParseGroupBy(groupClauseOptNode, statement);

      ParseHaving(havingClauseOptNode, statement);

      ParseOrderBy(orderClauseOptNode, statement);

      ParseTop(topOptNode, statement);

      // Runs last because it reads Columns, From.Joins and IsSqlUnsupported, which the earlier
      // steps fill.
      QualifySingleWildcard(statement);

      return statement;
    }

    /// <summary>
    /// Acts only on a lone wildcard column over a single table with no joins. For example, "SELECT
    /// * FROM dbo.Orders" gets the base table's qualified name as the wildcard owner. An owner
    /// already written, as in "t.*", is kept.
    /// </summary>
    private void QualifySingleWildcard(SelectQuery statement)
    {
      if (statement.From.Joins.Count > 0 || statement.IsSqlUnsupported ||
          statement.Columns.Count != 1 || !(statement.Columns[0].Expression is WildcardExpression))
      {
        return;
      }

      var expr = (WildcardExpression)statement.Columns[0].Expression;
      if (expr.Owner.Length == 0)
      {
        expr.Owner = statement.From.BaseTable.QualifiedName;
      }
    }

    private void ParseTop(ParseTreeNode topOptNode, SelectQuery statement)
    {
      // Reset first, so a missing or empty TOP node leaves HasTop false.
      statement.HasTop = false;
      if (topOptNode == null)
      {
        return;
      }
      if (topOptNode.ChildNodes.Count > 0)
      {
        statement.HasTop = true;
        // Child 0 is the TOP keyword and child 1 the count. int.Parse throws on text that is not
        // an integer or that is beyond Int32 range.
        statement.Top = int.Parse(topOptNode.ChildNodes[1].FindTokenAndGetText());
      }
    }

    /// <summary>
    /// An empty node means no restriction. Otherwise only a first child named DISTINCT sets the
    /// flag, so an ALL keyword yields false.
    /// </summary>
    private void ParseDistinct(ParseTreeNode selRestrOptNode, SelectQuery statement)
    {
      if (selRestrOptNode.ChildNodes.Count == 0)
      {
        statement.IsDistinct = false;
        return;
      }
      statement.IsDistinct = selRestrOptNode.ChildNodes[0].Term.Name == "DISTINCT";
    }

    private void ParseHaving(ParseTreeNode havingClauseOptNode, SelectQuery statement)
    {
      if (havingClauseOptNode.ChildNodes.Count == 0)
      {
        return;
      }
      // Child 0 is the HAVING keyword and child 1 the condition.
      var binExprNode = havingClauseOptNode.ChildNodes[1];
      statement.Having = ConvertExpression(binExprNode);
    }

    private void ParseGroupBy(ParseTreeNode groupClauseOptNode, SelectQuery statement)
    {
      if (groupClauseOptNode.ChildNodes.Count == 0)
      {
        return;
      }

      // Children 0 and 1 are the GROUP and BY keywords, and child 2 holds the item list. Each item
      // goes through ConvertExpression.
      statement.GroupBy = groupClauseOptNode.ChildNodes[2].ChildNodes.Select(ConvertGroupByNode).ToList();
    }

    private void ParseOrderBy(ParseTreeNode orderClauseOptNode, SelectQuery statement)
    {
      if (orderClauseOptNode.ChildNodes.Count == 0)
      {
        return;
      }

      // A fresh list is created only when the clause exists, replacing any earlier value.
      statement.OrderBy = new List<OrderByItem>();
      foreach (var orderByNode in orderClauseOptNode.ChildNodes[2].ChildNodes)
      {
        var orderItem = ParseOrderByItem(orderByNode);
        statement.OrderBy.Add(orderItem);
      }
    }

    /// <summary>
    /// Child 0 is the sort expression and child 1 an optional direction node. An empty direction
    /// gives None, not Ascending.
    /// </summary>
    private OrderByItem ParseOrderByItem(ParseTreeNode orderByExpNode)
    {
      var expr = ConvertExpression(orderByExpNode.ChildNodes[0]);
      var dir = OrderByDirection.None;
      if (orderByExpNode.ChildNodes[1].ChildNodes.Count > 0)
      {
        dir = ParseOrderByDirection(orderByExpNode.ChildNodes[1]);
      }
      return new OrderByItem(expr, dir);
    }

    private OrderByDirection ParseOrderByDirection(ParseTreeNode orderByDirectionNode)
    {
      // The text is upper-cased, so "desc" maps the same as "DESC". Any other word throws.
      var direction = orderByDirectionNode.FindTokenAndGetText().ToUpper();
      if (direction == "ASC")
      {
        return OrderByDirection.Ascending;
      }
      if (direction == "DESC")
      {
        return OrderByDirection.Descending;
      }
      throw new ArgumentException(string.Format("No such OrderByDirectionp:{0}", direction));
    }

    private void ParseWhere(ParseTreeNode whereClauseOptNode, SelectQuery statement)
    {
      if (whereClauseOptNode.ChildNodes.Count == 0)
      {
        return;
      }

      // As in HAVING, child 0 is the keyword and child 1 the condition.
      var binExprNode = whereClauseOptNode.ChildNodes[1];
      statement.Where = ConvertExpression(binExprNode);
    }

    /// <summary>
    /// Dispatches on the node's term name and recurses for nested expressions. "Id" and "id_simple"
    /// both become qualified names, and "columnItemAsterisk" and "*" both become wildcards.
    /// "expression" is a wrapper that is unwrapped through its first child. Any other name throws
    /// ArgumentException.
    /// </summary>
    internal SqlExpression ConvertExpression(ParseTreeNode expressionNode)
    {
      if (expressionNode.Term.Name == "binExpr")
      {
        return ConvertBinary(expressionNode);
      }
      if (expressionNode.Term.Name == "exprList")
      {
        return ConvertExpressionList(expressionNode);
      }
      if (expressionNode.Term.Name == "Id")
      {
        return ConvertIdentifier(expressionNode);
      }
      if (expressionNode.Term.Name == "id_simple")
      {
        return ConvertIdentifier(expressionNode);
      }
      if (expressionNode.Term.Name == "number")
      {
        return ConvertNumber(expressionNode);
      }
      if (expressionNode.Term.Name == "funCall")
      {
        return ConvertFunctionCall(expressionNode);
      }
      if (expressionNode.Term.Name == "aggregate")
      {
        return ConvertAggregate(expressionNode);
      }
      if (expressionNode.Term.Name == "parTerm")
      {
        return ConvertParameter(expressionNode);
      }
      if (expressionNode.Term.Name == "betweenExpr")
      {
        return ConvertBetween(expressionNode);
      }
      if (expressionNode.Term.Name == "inStmt")
      {
        return ConvertIn(expressionNode);
      }
      if (expressionNode.Term.Name == "nullExpr")
      {
        return ConvertNullCheck(expressionNode);
      }
      if (expressionNode.Term.Name == "unExpr")
      {
        return ConvertUnary(expressionNode);
      }
      if (expressionNode.Term.Name == "betTerm")
      {
        return ConvertBetweenTerm(expressionNode);
      }
      if (expressionNode.Term.Name == "string")
      {
        return ConvertString(expressionNode);
      }
      if (expressionNode.Term.Name == "columnItemAsterisk")
      {
        return ConvertWildcard(expressionNode);
      }
      if (expressionNode.Term.Name == "*")
      {
        return ConvertWildcard(expressionNode);
      }
      if (expressionNode.Term.Name == "expression")
      {
        var childExpr = ConvertExpression(expressionNode.ChildNodes[0]);
        return childExpr;
      }
      if (expressionNode.Term.Name == "bracketedExpr")
      {
        return ConvertBracketed(expressionNode);
      }
      throw new ArgumentException(string.Format("No such expression type:{0}", expressionNode.Term.Name));
    }

    private SqlExpression ConvertBracketed(ParseTreeNode parTermNode)
    {
      // No separate node is made for the brackets; the inner expression just gets IsBracketed set.
      var expr = ConvertExpression(parTermNode.ChildNodes[0]);
      expr.IsBracketed = true;
      return expr;
    }

    private SqlExpression ConvertWildcard(ParseTreeNode columnItemNode)
    {
      // With a child, the owner parts come from it, so "t.*" gives ["t"]. A bare "*" node gives an
      // empty array, whereas ParseSelectList passes null for its lone star.
      return new WildcardExpression(columnItemNode.ChildNodes.Any() ? GetIdentifierParts(columnItemNode.ChildNodes[0]) : new string[0]);
    }

    private SqlExpression ConvertString(ParseTreeNode stringNode)
    {
      // The token text is stored as given, without Unquote.
      return new LiteralExpression(stringNode.FindTokenAndGetText());
    }

    private SqlExpression ConvertNumber(ParseTreeNode numberNode)
    {
      // The invariant culture makes "1.5" parse the same whatever the machine locale. Integers
      // also become doubles, so "10" is stored as 10.0.
      return new LiteralExpression(double.Parse(numberNode.FindTokenAndGetText(), CultureInfo.InvariantCulture));
    }

    private SqlExpression ConvertBetweenTerm(ParseTreeNode betTermNode)
    {
      return ConvertExpression(betTermNode.ChildNodes[0]);
    }

    private SqlExpression ConvertUnary(ParseTreeNode unExprNode)
    {
      // The node's first token is the operator, and the operand is child 1. For example, "-x"
      // gives UnaryMinus over x.
      var dbOp = unExprNode.FindTokenAndGetText().ToUpper();
      var op = GetUnaryOperator(dbOp);
      var expression = ConvertExpression(unExprNode.ChildNodes[1]);
      return new UnaryExpression(op, expression);
    }

    private SqlExpression ConvertNullCheck(ParseTreeNode nullExprNode)
    {
      // The operand comes first here. Child 1's text must read exactly "IS NULL" or "IS NOT NULL"
      // after upper-casing, or GetUnaryOperator throws.
      var dbOp = nullExprNode.ChildNodes[1].FindTokenAndGetText().ToUpper();
      var op = GetUnaryOperator(dbOp);
      var expression = ConvertExpression(nullExprNode.ChildNodes[0]);
      return new UnaryExpression(op, expression);
    }

    private SqlExpression ConvertBinary(ParseTreeNode binExprNode)
    {
      // Layout is left operand, operator, right operand. The operator text may span several
      // tokens, such as NOT LIKE.
      var leftExprNode = binExprNode.ChildNodes[0];
      var rightExprNode = binExprNode.ChildNodes[2];
      var dbOp = GetOperatorText(binExprNode.ChildNodes[1]);
      var op = GetBinaryOperator(dbOp);
      var leftExpr = ConvertExpression(leftExprNode);
      var rightExpr = ConvertExpression(rightExprNode);
      return new BinaryExpression(op, leftExpr, rightExpr);
    }

    private SqlExpression ConvertBetween(ParseTreeNode betweenExprNode)
    {
      // Layout is expression, BETWEEN or NOT keyword, low bound, AND, high bound.
      var judgementExprNode = betweenExprNode.ChildNodes[0];
      var lowBoundaryNode = betweenExprNode.ChildNodes[2];
      var highBoundaryNode = betweenExprNode.ChildNodes[4];
      // isBetweenExpr is true when child 1's first token is not BETWEEN, and in that case it
      // selects NotBetween below.
      var isBetweenExpr = betweenExprNode.ChildNodes[1].FindTokenAndGetText().ToUpper() != "BETWEEN";
      var judgementExpr = ConvertExpression(judgementExprNode);
      var lowBoundary = ConvertExpression(lowBoundaryNode);
      var highBoundary = ConvertExpression(highBoundaryNode);
      return new BetweenExpression(isBetweenExpr ? ExpressionType.NotBetween : ExpressionType.Between, judgementExpr, lowBoundary,
        highBoundary);
    }

    private SqlExpression ConvertIn(ParseTreeNode inStmtNode)
    {
      var judgementExprNode = inStmtNode.ChildNodes[0];
      // With NOT at child 1, the IN keyword shifts the list to child 3. Without it, the list is at
      // child 2. The comparison ignores case.
      if (string.Equals(inStmtNode.ChildNodes[1].FindTokenAndGetText(), "not",
        StringComparison.InvariantCultureIgnoreCase))
      {
        return new BinaryExpression(ExpressionType.NotIn, ConvertExpression(judgementExprNode), ConvertExpression(inStmtNode.ChildNodes[3]));
      }

      return new BinaryExpression(ExpressionType.In, ConvertExpression(judgementExprNode), ConvertExpression(inStmtNode.ChildNodes[2]));
    }

    private SqlExpression ConvertParameter(ParseTreeNode parTermNode)
    {
      // The name is taken from child 1 when present, else an empty string.
      return new ParameterExpression2(parTermNode.ChildNodes.Count > 1 ? parTermNode.ChildNodes[1].FindTokenAndGetText() : "");
    }

    private SqlExpression ConvertFunctionCall(ParseTreeNode funCallNode)
    {
      var udfName = funCallNode.ChildNodes[0].FindTokenAndGetText();
      // A call with no argument node, such as GETDATE(), still gets a tuple holding one
      // empty-string literal.
      var parameter = funCallNode.ChildNodes.Count > 1 ? ConvertExpressionList(funCallNode.ChildNodes[1]) : new TupleExpression(new LiteralExpression(string.Empty));
      return new FunctionExpression(udfName, parameter);
    }

    private SqlExpression ConvertAggregate(ParseTreeNode aggregateNode)
    {
      var functionName = aggregateNode.ChildNodes[0].FindTokenAndGetText();
      // Only the first child of the argument node is converted and wrapped as the single argument.
      var expressionNode = ConvertExpression(aggregateNode.ChildNodes[1].ChildNodes[0]);
      return new FunctionExpression(functionName, new TupleExpression(expressionNode));
    }

    private SqlExpression ConvertIdentifier(ParseTreeNode idNode)
    {
      return new QualifiedNameExpression(GetIdentifierParts(idNode));
    }

    private SqlExpression ConvertExpressionList(ParseTreeNode exprListNode)
    {
      // Each child is converted independently through ConvertListItem, so a list can mix any
      // supported expression kinds.
      return new TupleExpression(exprListNode.ChildNodes.Select(ConvertListItem));
    }

    /// <summary>
    /// Matches exact upper-case text, so callers upper-case before calling.
    /// </summary>
    private ExpressionType GetUnaryOperator(string unaryOperator)
    {
      if (unaryOperator == "NOT")
      {
        return ExpressionType.Not;
      }
      if (unaryOperator == "IS NULL")
      {
        return ExpressionType.IsNull;
      }
      if (unaryOperator == "IS NOT NULL")
      {
        return ExpressionType.IsNotNull;
      }
      if (unaryOperator == "-")
      {
        return ExpressionType.UnaryMinus;
      }
      throw new ArgumentException($"Unknown UnaryOpeartionType:'{unaryOperator}'");
    }

    /// <summary>
    /// Exact upper-case matching. "&lt;&gt;" and "!=" both map to NotEqual, while "%" and "MOD"
    /// stay distinct so each can be reproduced as written.
    /// </summary>
    private static ExpressionType GetBinaryOperator(string binaryOperator)
    {
      if (binaryOperator == "OR")
      {
        return ExpressionType.Or;
      }
      if (binaryOperator == "AND")
      {
        return ExpressionType.And;
      }
      if (binaryOperator == "+")
      {
        return ExpressionType.Plus;
      }
      if (binaryOperator == "-")
      {
        return ExpressionType.Minus;
      }
      if (binaryOperator == "*")
      {
        return ExpressionType.Multiple;
      }
      if (binaryOperator == "/")
      {
        return ExpressionType.Divide;
      }
      if (binaryOperator == "%")
      {
        return ExpressionType.Remainder;
      }
      if (binaryOperator == "MOD")
      {
        return ExpressionType.RemainderLiteral;
      }
      if (binaryOperator == "IN")
      {
        return ExpressionType.In;
      }
      if (binaryOperator == "NOT IN")
      {
        return ExpressionType.NotIn;
      }
      if (binaryOperator == "NOT")
      {
        return ExpressionType.Not;
      }
      if (binaryOperator == "=")
      {
        return ExpressionType.Equal;
      }
      if (binaryOperator == ">")
      {
        return ExpressionType.GreaterThan;
      }
      if (binaryOperator == "<")
      {
        return ExpressionType.LessThan;
      }
      if (binaryOperator == ">=")
      {
        return ExpressionType.GreaterThanOrEqual;
      }
      if (binaryOperator == "<=")
      {
        return ExpressionType.LessThanOrEqual;
      }
      if (binaryOperator == "LIKE")
      {
        return ExpressionType.Like;
      }
      if (binaryOperator == "NOT LIKE")
      {
        return ExpressionType.NotLike;
      }
      if (binaryOperator == "<>")
      {
        return ExpressionType.NotEqual;
      }
      if (binaryOperator == "!=")
      {
        return ExpressionType.NotEqual;
      }
      throw new ArgumentException($"Unknown BinaryOpeartionType:'{binaryOperator}'");
    }

    /// <summary>
    /// Joins each child token upper-cased with single spaces. For example, "not" and "like" become
    /// "NOT LIKE", and Trim drops the trailing space.
    /// </summary>
    private static string GetOperatorText(ParseTreeNode binaryOperatorNode)
    {
      var sb = new StringBuilder();
      foreach (var node in binaryOperatorNode.ChildNodes)
      {
        sb.Append(node.FindTokenAndGetText().ToUpper());
        sb.Append(" ");
      }

      return sb.ToString().Trim();
    }

    private void ParseFrom(ParseTreeNode fromClauseOptNode, SelectQuery statement)
    {
      // FROM is required here: child 1 is the base table and child 2 the optional join list. Joins
      // is always set to a list, even when empty, which QualifySingleWildcard relies on.
      statement.From = new FromClause();
      var tableListNode = fromClauseOptNode.ChildNodes[1];
      statement.From.BaseTable = ParseTableReference(tableListNode);
      statement.From.Joins = new List<JoinClause>();
      if (fromClauseOptNode.ChildNodes[2].ChildNodes.Count > 0)
      {
        // Joins chain: each join's left side is the previous join's right table. So "A JOIN B ON
        // .. JOIN C ON .." yields (A,B) then (B,C).
        QueryElement left = statement.From.BaseTable;
        var join = fromClauseOptNode.ChildNodes[2].ChildNodes[0];
        foreach (var joinNode in join.ChildNodes)
        {
          var newJoin = ParseJoin(joinNode, left);
          statement.From.Joins.Add(newJoin);
          left = newJoin.Right;
        }
      }
    }

    private JoinClause ParseJoin(ParseTreeNode joinNode, QueryElement left)
    {
      // Cross joins have a different layout, so they are split off before the ON condition is read
      // at child 3.
      var joinTypeNode = joinNode.ChildNodes[0];
      var joinType = GetJoinType(joinTypeNode);
      if (joinType == JoinType.Cross)
      {
        return ParseCrossJoin(joinNode, left);
      }

      var rightNode = joinNode.ChildNodes[1];
      var judgeNode = joinNode.ChildNodes[3];
      var right = ParseTableReference(rightNode);
      var judge = ConvertExpression(judgeNode);
      return new JoinClause(left, right, joinType, judge);
    }

    private JoinClause ParseCrossJoin(ParseTreeNode joinNode, QueryElement left)
    {
      // Child 1 is the table. Child 2 is an optional condition node whose child 1 follows the ON
      // keyword.
      var rightNode = joinNode.ChildNodes[1];
      //Cross joins may have some condition even in scope of SQL-92
      var judgeNodeCandidate = joinNode.ChildNodes[2];
      var right = ParseTableReference(rightNode);
      SqlExpression judge = null;
      if (judgeNodeCandidate.ChildNodes.Count > 0)
      {
        judge = ConvertExpression(judgeNodeCandidate.ChildNodes[1]);
      }

      return new JoinClause(left, right, JoinType.Cross, judge);
    }

    private static JoinType GetJoinType(ParseTreeNode joinTypeNode)
    {
      // Only the first token counts, so "LEFT OUTER JOIN" maps by "LEFT" and a bare "JOIN" means
      // inner. Unknown words throw with the word as the parameter name.
      var joinTypeName = joinTypeNode.FindTokenAndGetText().ToUpper();
      switch (joinTypeName)
      {
        case "JOIN":
          return JoinType.Inner;
        case "INNER":
          return JoinType.Inner;
        case "LEFT":
          return JoinType.Left;
        case "RIGHT":
          return JoinType.Right;
        case "FULL":
          return JoinType.Full;
        case "CROSS":
          return JoinType.Cross;
        default:
          throw new ArgumentOutOfRangeException(joinTypeName);
      }
    }

    private static TableReference ParseTableReference(ParseTreeNode tableRefNode)
    {
      // Child 0 holds the name parts. Child 1, when present, is the alias; it is unquoted, and
      // null means no alias.
      var ids = GetIdentifierParts(tableRefNode.ChildNodes[0]);
      var alias = tableRefNode.ChildNodes.Count > 1 ? tableRefNode.ChildNodes[1].FindTokenAndGetText() : null;
      alias = Unquote(alias);
      return new TableReference(ids, alias);
    }

    private void ParseSelectList(ParseTreeNode selListNode, SelectQuery statement)
    {
      // Child 0 is either a list of column items or a bare "*" term with no children. Any other
      // empty node throws NotImplementedException.
      var columnItemListNode = selListNode.ChildNodes[0];
      if (columnItemListNode.ChildNodes.Count == 0)
      {
        if (columnItemListNode.Term.Name == "*")
        {
          statement.Columns = new List<SelectColumn> {new SelectColumn(new WildcardExpression((string[])null), null)};
          return;
        }

        throw new NotImplementedException();
      }

      statement.Columns = columnItemListNode.ChildNodes.Select(ConvertColumnNode).ToList();
    }

    private SelectColumn ParseColumn(ParseTreeNode columnItemNode)
    {
      // Child 0 wraps the expression, which is its own first child. The alias is the first
      // identifier part of child 1, or null when there is none.
      var expressionNode = columnItemNode.ChildNodes[0];
      var alias = GetIdentifierParts(columnItemNode.ChildNodes.Count > 1 ? columnItemNode.ChildNodes[1] : null);
      return new SelectColumn(ConvertExpression(expressionNode.ChildNodes[0]), alias.Length != 0 ? alias[0] : null);
    }

    /// <summary>
    /// A null node gives an empty array and a leaf gives one unquoted part. Otherwise each child's
    /// token is unquoted in turn, so [dbo].[Orders] gives ["dbo","Orders"].
    /// </summary>
    private static string[] GetIdentifierParts(ParseTreeNode idNode)
    {
      if (idNode == null)
      {
        return new string[0];
      }
      if (idNode.ChildNodes.Count == 0)
      {
        return new[]
        {
          Unquote(idNode.FindTokenAndGetText())
        };
      }

      return idNode.ChildNodes.Select(node => Unquote(node.FindTokenAndGetText())).ToArray();
    }

    /// <summary>
    /// Strips one matching outer pair of [], "" or `` delimiters, so "[Order Date]" becomes "Order
    /// Date". Null or empty input is returned unchanged.
    /// </summary>
    private static string Unquote(string aliasString)
    {
      if (string.IsNullOrEmpty(aliasString))
      {
        return aliasString;
      }
      if ((aliasString.StartsWith("[") && aliasString.EndsWith("]")) || (aliasString.StartsWith("\"") && aliasString.EndsWith("\""))
                                                                    || (aliasString.StartsWith("`") && aliasString.EndsWith("`")))
      {
        return aliasString.Substring(1, aliasString.Length - 2);
      }
      return aliasString;
    }

    /// <summary>
    /// These three adapters let LINQ Select take a method group for the group-by, tuple and column
    /// conversions.
    /// </summary>
    private SqlExpression ConvertGroupByNode(ParseTreeNode node)
    {
      return ConvertExpression(node);
    }

    private SqlExpression ConvertListItem(ParseTreeNode node)
    {
      return ConvertExpression(node);
    }

    private SelectColumn ConvertColumnNode(ParseTreeNode node)
    {
      return ParseColumn(node);
    }
  }
}
