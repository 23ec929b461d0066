/*
 * Builds a SelectQuery object model from a SQL parse tree. BuildQuery takes the first child of the
 * tree root and looks up each clause node by its resolved term name. It hands each node to a Parse
 * method that writes into the one SelectQuery it created. Expressions are built recursively
 * through ParseExpression, which picks a builder by the node's term name; identifiers are split
 * into name parts by ParseQName and have their delimiters removed by UnescapeId. SetWildCardOwner
 * runs last because it reads the columns and FROM clause already filled in, and unknown term
 * names, operators, directions or join kinds throw exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using ExpressionType = GrapeCity.ActiveReports.QueryDesigner.Implementation.ExpressionType;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Has no fields, so each BuildQuery call works only on the query it creates and one instance
    /// can be used for many trees.
    /// </summary>
    internal class SqlQueryBuilder
    {
        /// <summary>
        /// Every clause node except the TOP node is used without a null check, so the tree must
        /// always contain those nodes, with an empty child list standing for a clause that was not
        /// written.
        /// </summary>
        internal SelectQuery BuildQuery(ParseTree ast)
        {
            // The query is created from no text in the MsSql dialect and then filled from the tree
            // by the calls below.
            SelectQuery qu = SelectQuery.Parse(null, SqlDialect.MsSql);
            var pg = ast.Root.ChildNodes[0];

            // parse select statement
            var selExp = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26512));
            var selTopOpt = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26470));
            var selList = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26480));
            var fromList = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26440));
            var whereClause = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26438));
            var groupClause = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26453));
            var havingClause = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26404));
            var orderClause = pg.ChildNodes.GetNodeByTermName(StringResolver.GetString(26420));

            // The clause parsers read separate nodes and set separate properties, so their order
            // among themselves does not matter.
            ParseSelectRestriction(selExp, qu);

            ParseColumns(selList, qu);
            ParseFromClause(fromList, qu);
            ParseWhereClause(whereClause, qu);
            ParseGroupClause(groupClause, qu);
            ParseHavingClause(havingClause, qu);
            ParseOrderClause(orderClause, qu);
            // parse TOP option
            ParseTop(selTopOpt, qu);

            // Must stay after ParseColumns and ParseFromClause, since it reads Columns, From.Joins
            // and From.BaseTable.
            SetWildCardOwner(qu);

            return qu;
        }

        /// <summary>
        /// Gives a lone unqualified wildcard the base table's qualified name, e.g. SELECT * FROM
        /// dbo.Orders gets its wildcard owner set from the base table. It does nothing when any
        /// join exists, because the wildcard would then cover several tables. It also does nothing
        /// when the query is marked unsupported, or when the column list is anything but one
        /// wildcard.
        /// </summary>
        private void SetWildCardOwner(SelectQuery query)
        {
            if (query.From.Joins.Count > 0)
                return;

            if (query.IsSqlUnsupported)
                return;

            if (query.Columns.Count != 1 || !(query.Columns[0].Expression is WildcardExpression))
                return;

            var wc = (WildcardExpression) query.Columns[0].Expression;
            // Only an empty owner is replaced, so a qualifier written in the source, such as t.*,
            // is kept.
            if (wc.Owner.Length == 0)
            {
                wc.Owner = query.From.BaseTable.QualifiedName;
            }
        }

        /// <summary>
        /// HasTop is reset first, so a missing node or an empty node leaves the query without a row
        /// limit.
        /// </summary>
        private void ParseTop(ParseTreeNode selTopOpt, SelectQuery query)
        {
            query.HasTop = false;
            if (selTopOpt == null)
                return;
            if (selTopOpt.ChildNodes.Count > 0)
            {
                query.HasTop = true;
                // The count is read from child 1 and must be integer text, or int.Parse throws;
                // e.g. TOP 10 gives Top = 10.
                query.Top = int.Parse(selTopOpt.ChildNodes[1].FindTokenAndGetText());
            }
        }

        /// <summary>
        /// An empty node means no restriction keyword was written. Otherwise the first child's term
        /// name decides, and any term other than the compared one also gives IsDistinct = false.
        /// </summary>
        private void ParseSelectRestriction(ParseTreeNode selRestOpt, SelectQuery query)
        {
            if (selRestOpt.ChildNodes.Count == 0)
                query.IsDistinct = false;
            else
                query.IsDistinct = selRestOpt.ChildNodes[0].Term.Name == StringResolver.GetString(26393);
        }

        private void ParseHavingClause(ParseTreeNode havingClause, SelectQuery query)
        {
            // An empty node leaves Having unset; otherwise child 1 is taken as the condition
            // expression.
            if (havingClause.ChildNodes.Count == 0)
                return;
            var havingExpression = havingClause.ChildNodes[1];
            query.Having = ParseExpression(havingExpression);
        }

        /// <summary>
        /// The grouping items sit under child 2, and each becomes one GroupBy entry in source
        /// order.
        /// </summary>
        private void ParseGroupClause(ParseTreeNode groupClause, SelectQuery query)
        {
            if (groupClause.ChildNodes.Count == 0)
                return;

            query.GroupBy = groupClause.ChildNodes[2].ChildNodes.Select(x => ParseExpression(x)).ToList();
        }

        /// <summary>
        /// An empty clause leaves OrderBy untouched; otherwise it is replaced by a new list built
        /// in source order.
        /// </summary>
        private void ParseOrderClause(ParseTreeNode orderClause, SelectQuery query)
        {
            if (orderClause.ChildNodes.Count == 0)
                return;

            query.OrderBy = new List<OrderByClause>();

            foreach (var orderItem in orderClause.ChildNodes[2].ChildNodes)
            {
                var orderByTerm = ParseOrderByTerm(orderItem);
                query.OrderBy.Add(orderByTerm);
            }
        }

        /// <summary>
        /// Child 0 is the sort expression and child 1 an optional direction node. An empty
        /// direction node gives OrderByDirection.None rather than Ascending, so the model keeps the
        /// fact that no direction was written.
        /// </summary>
        private OrderByClause ParseOrderByTerm(ParseTreeNode orderItem)
        {
            var expr = ParseExpression(orderItem.ChildNodes[0]);
            var direction = OrderByDirection.None;

            if (orderItem.ChildNodes[1].ChildNodes.Count > 0)
            {
                direction = ParseOrderByDirection(orderItem.ChildNodes[1]);
            }

            return new OrderByClause(expr, direction);
        }

        private OrderByDirection ParseOrderByDirection(ParseTreeNode parseTreeNode)
        {
            // The text is upper-cased before the comparisons, so the source's letter case does not
            // matter; any other word throws ArgumentException.
            var dirName = parseTreeNode.FindTokenAndGetText().ToUpper();

            if (dirName == StringResolver.GetString(26386))
                return OrderByDirection.Ascending;
            if (dirName == StringResolver.GetString(26390))
                return OrderByDirection.Descending;

            throw new ArgumentException(string.Format(StringResolver.GetString(26347), dirName));
        }

        private void ParseWhereClause(ParseTreeNode whereClause, SelectQuery query)
        {
            // An empty node leaves Where unset; otherwise child 1 is taken as the condition
            // expression.
            if (whereClause.ChildNodes.Count == 0)
                return;
            var whereExpression = whereClause.ChildNodes[1];
            query.Where = ParseExpression(whereExpression);
        }

        /// <summary>
        /// Most builders call back into this method for their child nodes, so nested expressions
        /// are built depth first, e.g. a AND b &gt; 1 gives a BinaryExpression whose right side is
        /// another BinaryExpression. Two term names go to ParseIdExpression and two to
        /// ParseWildcardExpression. One term simply passes through to its first child. A term name
        /// that matches nothing throws ArgumentException with that name.
        /// </summary>
        internal SqlExpression ParseExpression(ParseTreeNode expr)
        {
            if (expr.Term.Name == StringResolver.GetString(26310))
                return ParseBinaryExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26334))
                return ParseTuple(expr);
            if (expr.Term.Name == StringResolver.GetString(26327))
                return ParseIdExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26282))
                return ParseIdExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26278))
                return ParseNumberExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26301))
                return ParseFunctionExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26293))
                return ParseAggregate(expr);
            if (expr.Term.Name == StringResolver.GetString(26255))
                return ParseParameterExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26265))
                return ParseBetweenExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26261))
                return ParseInStatement(expr);
            if (expr.Term.Name == StringResolver.GetString(26220))
                return ParseNullExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26213))
                return ParseUnaryExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26236))
                return ParseBetTermExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26228))
                return ParseStringExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26177))
                return ParseWildcardExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26155))
                return ParseWildcardExpression(expr);
            if (expr.Term.Name == StringResolver.GetString(26159))
                return ParseExpression(expr.ChildNodes[0]);
            if (expr.Term.Name == StringResolver.GetString(26170))
                return ParseBracketedExpression(expr);
            throw new ArgumentException(string.Format(StringResolver.GetString(26120), expr.Term.Name));
        }

        /// <summary>
        /// The inner node is parsed and the same object is flagged, so the brackets are kept as a
        /// flag rather than as an extra wrapper node.
        /// </summary>
        private SqlExpression ParseBracketedExpression(ParseTreeNode expr)
        {
            var exp = ParseExpression(expr.ChildNodes[0]);
            exp.IsBracketed = true;
            return exp;
        }

        private SqlExpression ParseWildcardExpression(ParseTreeNode expr)
        {
            // When the node has a child, it supplies the qualifier parts; with no children, an
            // empty name array is passed.
            return new WildcardExpression(expr.ChildNodes.Any() ? ParseQName(expr.ChildNodes[0]) : new string[]{});
        }

        private SqlExpression ParseStringExpression(ParseTreeNode expr)
        {
            // The token text is stored as a string literal without any conversion.
            return new LiteralExpression(expr.FindTokenAndGetText());
        }

        private SqlExpression ParseNumberExpression(ParseTreeNode expr)
        {
            // Every number becomes a double, parsed with the invariant culture so a dot is always
            // the decimal point, e.g. "2.5" gives 2.5 on any machine and "10" gives 10.0.
            return new LiteralExpression(double.Parse( expr.FindTokenAndGetText(), CultureInfo.InvariantCulture ));
        }

        private SqlExpression ParseBetTermExpression(ParseTreeNode expr)
        {
            // Only the first child carries the value, so the wrapper node adds nothing to the
            // model.
            return ParseExpression(expr.ChildNodes[0]);
        }

        private SqlExpression ParseUnaryExpression(ParseTreeNode expr)
        {
            // The operator is the upper-cased text of the first token found in the node, and the
            // operand is child 1, e.g. a leading minus over x gives UnaryMinus over column x.
            var opType = expr.FindTokenAndGetText().ToUpper();
            var unOp = ParseUnaryOpeartionType(opType);
            var unExpr = ParseExpression(expr.ChildNodes[1]);
            return new UnaryExpression2(unOp, unExpr);
        }

        private SqlExpression ParseNullExpression(ParseTreeNode expr)
        {
            // This is the postfix form, so the order is reversed from ParseUnaryExpression: the
            // operand is child 0 and the operator text comes from child 1.
            var opType = expr.ChildNodes[1].FindTokenAndGetText().ToUpper();
            var unOp = ParseUnaryOpeartionType(opType);
            var unExpr = ParseExpression(expr.ChildNodes[0]);
            return new UnaryExpression2(unOp, unExpr);
        }

        private SqlExpression ParseBinaryExpression(ParseTreeNode expr)
        {
            var leftExpr = expr.ChildNodes[0];
            var rightExpr = expr.ChildNodes[2];
            // The operator is resolved before either operand is parsed, so an unknown operator
            // throws before any recursion; child 0 and child 2 are the left and right operands.
            var opType = ParseBinaryOpeartionType(GetBinaryOperationName(expr.ChildNodes[1]));
            var left = ParseExpression(leftExpr);
            var right = ParseExpression(rightExpr);

            return new BinaryExpression(opType, left, right);
        }

        private SqlExpression ParseBetweenExpression(ParseTreeNode expr)
        {
            var comp = expr.ChildNodes[0];
            var lower = expr.ChildNodes[2];
            var upper = expr.ChildNodes[4];

            // isNot is true whenever child 1's upper-cased text differs from the compared string,
            // so any other keyword form gives NotBetween. The lower bound is child 2 and the upper
            // bound child 4, and child 3 is not read.
            var isNot = expr.ChildNodes[1].FindTokenAndGetText().ToUpper() != StringResolver.GetString(25067);
            var testComp = ParseExpression(comp);
            var low = ParseExpression(lower);
            var high = ParseExpression(upper);

            return new BetweenExpression(isNot
                ? ExpressionType.NotBetween
                : ExpressionType.Between
                , testComp, low, high);
        }

        private SqlExpression ParseInStatement(ParseTreeNode expr)
        {
            var comparisonExpr = expr.ChildNodes[0];

            // The comparison ignores case. When it matches, the list moves one position right to
            // child 3, while the plain form reads it from child 2; both forms give a
            // BinaryExpression whose right side is the parsed list.
            if (string.Equals(expr.ChildNodes[1].FindTokenAndGetText(), StringResolver.GetString(25029),
                StringComparison.InvariantCultureIgnoreCase))
            {
                return new BinaryExpression(ExpressionType.NotIn, ParseExpression(comparisonExpr), ParseExpression(expr.ChildNodes[3]));
            }

            return new BinaryExpression(ExpressionType.In, ParseExpression(comparisonExpr), ParseExpression(expr.ChildNodes[2]));
        }

        private SqlExpression ParseParameterExpression(ParseTreeNode expr)
        {
            // The name comes from child 1 when there is one; a node with a single child gives a
            // parameter with an empty name.
            return new ParameterExpression2(expr.ChildNodes.Count > 1 ? expr.ChildNodes[1].FindTokenAndGetText() : string.Empty);
        }

        private SqlExpression ParseFunctionExpression(ParseTreeNode expr)
        {
            var funcName = expr.ChildNodes[0].FindTokenAndGetText();
            // A call with no argument node gets a one-item argument list holding an empty string
            // literal, not an empty list.
            var operands = expr.ChildNodes.Count > 1 ? ParseTuple(expr.ChildNodes[1]) : new ArgumentList(new LiteralExpression(string.Empty));
            return new FunctionExpression(funcName, operands);
        }

        private SqlExpression ParseAggregate(ParseTreeNode expr)
        {
            var funcName = expr.ChildNodes[0].FindTokenAndGetText();
            // Only the first child of child 1 becomes the operand, so an aggregate always has
            // exactly one argument and any further nodes there are ignored.
            var operand = ParseExpression(expr.ChildNodes[1].ChildNodes[0]);
            return new FunctionExpression(funcName, new ArgumentList(operand));
        }

        private SqlExpression ParseIdExpression(ParseTreeNode expr)
        {
            return new ColumnReference(ParseQName(expr));
        }

        private SqlExpression ParseTuple(ParseTreeNode expr)
        {
            // Each child becomes one argument, in source order.
            return new ArgumentList(expr.ChildNodes.Select(node => ParseExpression(node)));
        }

        /// <summary>
        /// Callers pass upper-cased text; the four checks are exclusive and unmatched text throws
        /// ArgumentException with the value.
        /// </summary>
        private ExpressionType ParseUnaryOpeartionType(string value)
        {
            if (value == StringResolver.GetString(25046)) return ExpressionType.Not;
            if (value == StringResolver.GetString(25017)) return ExpressionType.IsNull;
            if (value == StringResolver.GetString(25009)) return ExpressionType.IsNotNull;
            if (value == StringResolver.GetString(24973)) return ExpressionType.UnaryMinus;

            throw new ArgumentException(string.Format(StringResolver.GetString(24975), value));
        }

        /// <summary>
        /// The checks run in order and the first match wins. Two different strings both map to
        /// NotEqual. The input is the joined, upper-cased text built by GetBinaryOperationName, so
        /// multi-token operators are compared as one string.
        /// </summary>
        private static ExpressionType ParseBinaryOpeartionType(string value)
        {
            if (value == StringResolver.GetString(24899)) return ExpressionType.Or;
            if (value == StringResolver.GetString(24915)) return ExpressionType.And;
            if (value == StringResolver.GetString(24868)) return ExpressionType.Plus;
            if (value == StringResolver.GetString(24884)) return ExpressionType.Minus;
            if (value == StringResolver.GetString(24836)) return ExpressionType.Multiple;
            if (value == StringResolver.GetString(24853)) return ExpressionType.Divide;
            if (value == StringResolver.GetString(24805)) return ExpressionType.Remainder;
            if (value == StringResolver.GetString(24807)) return ExpressionType.RemainderLiteral;
            if (value == StringResolver.GetString(24691)) return ExpressionType.In;
            if (value == StringResolver.GetString(24655)) return ExpressionType.NotIn;
            if (value == StringResolver.GetString(24664)) return ExpressionType.Not;
            if (value == StringResolver.GetString(24668)) return ExpressionType.Equal;
            if (value == StringResolver.GetString(24657)) return ExpressionType.GreaterThan;
            if (value == StringResolver.GetString(24616)) return ExpressionType.LessThan;
            if (value == StringResolver.GetString(24618)) return ExpressionType.GreaterThanOrEqual;
            if (value == StringResolver.GetString(24623)) return ExpressionType.LessThanOrEqual;
            if (value == StringResolver.GetString(24610)) return ExpressionType.Like;
            if (value == StringResolver.GetString(24627)) return ExpressionType.NotLike;
            if (value == StringResolver.GetString(24583)) return ExpressionType.NotEqual;
            if (value == StringResolver.GetString(24598)) return ExpressionType.NotEqual;

            throw new ArgumentException(string.Format(StringResolver.GetString(25572), value));
        }

        /// <summary>
        /// Returns a represetative name of a binary operator.
        /// If the operation is represented with a tree of tokens, they all are concatenated and returned.
        /// </summary>
        private static string GetBinaryOperationName(ParseTreeNode binOp)
        {
            // Each child's token text is upper-cased and followed by the resolved separator. Trim
            // then removes whitespace at both ends of the joined text.
            var name = new System.Text.StringBuilder();
            foreach (var child in binOp.ChildNodes)
            {
                name.Append(child.FindTokenAndGetText().ToUpper());
                name.Append(StringResolver.GetString(25533));
            }

            return name.ToString().Trim();
        }

        private void ParseFromClause(ParseTreeNode fromList, SelectQuery query)
        {
            // Child 1 is the base table, and child 2 holds the optional join list, whose items sit
            // one level further down under its first child.
            var firstTable = fromList.ChildNodes[1];

            query.From = new FromClause();
            // parse base table
            query.From.BaseTable = ParseTableRelation(firstTable);

            // Joins is set to a new list even when there are no joins, so SetWildCardOwner can
            // read its Count.
            query.From.Joins = new List<JoinClause>();
            if (fromList.ChildNodes[2].ChildNodes.Count <= 0)
                return;

            // parse joins
            IRelationInfo left = query.From.BaseTable;
            // Joins chain from left to right: each join's left side is the previous join's right
            // table, so A JOIN B JOIN C gives (A, B) and then (B, C).
            foreach (var item in fromList.ChildNodes[2].ChildNodes[0].ChildNodes)
            {
                var join = ParseJoin(item, left);
                query.From.Joins.Add(join);
                left = join.Right;
            }
        }

        /// <summary>
        /// For the conditional kinds, child 1 is the right table and child 3 the condition, and
        /// child 2 is not read. Cross joins go to a separate parser because their condition is
        /// optional and sits in a different place.
        /// </summary>
        private JoinClause ParseJoin(ParseTreeNode joinItem, IRelationInfo left)
        {
            var joinType = ParseJoinType(joinItem.ChildNodes[0]);
            switch (joinType)
            {
                case JoinType.Inner:
                case JoinType.Left:
                case JoinType.Right:
                case JoinType.Full:

                    var rightTable = ParseTableRelation(joinItem.ChildNodes[1]);

                    var expr = ParseExpression(joinItem.ChildNodes[3]);

                    return new JoinClause(left, rightTable, joinType, expr);
                case JoinType.Cross:
                    return ParseCrossJoin(joinItem, left);
            }
            return null;
        }

        private JoinClause ParseCrossJoin(ParseTreeNode joinItem, IRelationInfo left)
        {
            var rightTable = ParseTableRelation(joinItem.ChildNodes[1]);
            SqlExpression expr = null;
            // The condition is child 1 of child 2 when that node is not empty; otherwise the join
            // is built with a null condition.
            if (joinItem.ChildNodes[2].ChildNodes.Count > 0)
            {
                expr = ParseExpression(joinItem.ChildNodes[2].ChildNodes[1]);
            }
            return new JoinClause(left, rightTable, JoinType.Cross, expr);
        }

        /// <summary>
        /// The text is upper-cased before comparing, and two different strings both map to Inner.
        /// Unmatched text throws ArgumentOutOfRangeException, using the text as the parameter name.
        /// </summary>
        private static JoinType ParseJoinType(ParseTreeNode joinKind)
        {
            string joinType = joinKind.FindTokenAndGetText().ToUpper();
            if (joinType == StringResolver.GetString(25475)) return JoinType.Inner;
            if (joinType == StringResolver.GetString(25452)) return JoinType.Inner;
            if (joinType == StringResolver.GetString(25465)) return JoinType.Left;
            if (joinType == StringResolver.GetString(25456)) return JoinType.Right;
            if (joinType == StringResolver.GetString(25416)) return JoinType.Full;
            if (joinType == StringResolver.GetString(25411)) return JoinType.Cross;
            throw new ArgumentOutOfRangeException(joinType);
        }

        private static TableReference ParseTableRelation(ParseTreeNode node)
        {
            var qName = ParseQName(node.ChildNodes[0]);
            // The alias is child 1 when present. Without one it stays null, since UnescapeId
            // returns null unchanged.
            var alias = node.ChildNodes.Count > 1 ? node.ChildNodes[1].FindTokenAndGetText() : null;
            alias = UnescapeId(alias);
            return new TableReference(qName, alias);
        }

        private void ParseColumns(ParseTreeNode selList, SelectQuery query)
        {
            var columnParseTree = selList.ChildNodes[0];
            // An empty column node is accepted only for one term name, which becomes a single
            // unqualified wildcard column with no alias; an empty node of any other term throws
            // NotSupportedException.
            if (columnParseTree.ChildNodes.Count == 0)
            {
                if (columnParseTree.Term.Name != StringResolver.GetString(25436))
                    throw new NotSupportedException();
                query.Columns = new List<SelectColumn> { new SelectColumn(new WildcardExpression((string[]) null), null) };
                return;
            }
            query.Columns = columnParseTree.ChildNodes.Select(node => ParseSelectColumn(node)).ToList();
        }

        private SelectColumn ParseSelectColumn(ParseTreeNode columnItem)
        {
            var id = columnItem.ChildNodes[0];
            var alias = ParseQName(columnItem.ChildNodes.Count > 1 ? columnItem.ChildNodes[1] : null);
            // The column expression sits one level below child 0. ParseQName(null) returns an
            // empty array, so a missing alias becomes null, and for an alias with several parts
            // only the first part is kept.
            return new SelectColumn(ParseExpression(id.ChildNodes[0]), alias.Length > 0 ? alias[0] : null);
        }

        /// <summary>
        /// A node with children gives one unescaped part per child, e.g. a two-part name dbo.Orders
        /// gives {dbo, Orders}. A leaf gives its own token text as the only part. A null node gives
        /// an empty array.
        /// </summary>
        private static string[] ParseQName(ParseTreeNode idItem)
        {
            while (idItem != null && idItem.ChildNodes.Count != 0)
            {
                return idItem.ChildNodes.Select(x => UnescapeId(x.FindTokenAndGetText())).ToArray();
            }

            return idItem != null ? new[] { UnescapeId(idItem.FindTokenAndGetText()) } : new string[]{};
        }

        /// <summary>
        /// Null or empty input is returned as it is. Otherwise, if the text starts and ends with
        /// one of three recognised delimiter pairs, exactly the first and last characters are
        /// removed and the inner text is left untouched.
        /// </summary>
        private static string UnescapeId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return id;
            if (id.StartsWith(StringResolver.GetString(25428)) && id.EndsWith(StringResolver.GetString(25389)))
                return id.Substring(1, id.Length - 2);
            if (id.StartsWith(StringResolver.GetString(25401)) && id.EndsWith(StringResolver.GetString(25401)))
                return id.Substring(1, id.Length - 2);
            if (id.StartsWith(StringResolver.GetString(25403)) && id.EndsWith(StringResolver.GetString(25403)))
                return id.Substring(1, id.Length - 2);
            return id;
        }
    }
}
