/*
 * Turns a parsed SelectQuery tree back into SQL text for one SqlDialect. Render fills a fixed
 * select template by replacing each placeholder with the text of one clause, then trims the result
 * and collapses leftover spaces and empty lines. Every clause method sends its expressions through
 * GetExpressionText, which walks the expression tree recursively, takes an operator format from
 * the static ExpressionFormats table and adds brackets where precedence requires them. Identifiers
 * pass through EscapeIdentifier, and the dialect supplies the quoting characters, the parameter
 * symbol, the top option and subquery rendering. A renderer instance keeps a parameter counter, so
 * unnamed parameters are numbered across every call made on that instance.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using GrapeCity.ActiveReports.QueryDesigner.Implementation;
    using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

    internal class SqlQueryRenderer
    {
        private readonly SqlDialect dialect;
        /// <summary>
        /// Incremented only for parameters without a name and never reset, so numbering continues
        /// across Render calls on the same instance.
        /// </summary>
        private int parameterCounter;
        /// <summary>
        /// Read as an opening character at index 0 and a closing character at index 1 when an
        /// identifier is quoted.
        /// </summary>
        private string idEscapeChars;

        /// <summary>
        /// Supplied by the dialect; its result replaces %TOPOPTION% and may be empty.
        /// </summary>
        private readonly Func<SelectQuery, string> topOptionFunc;
        /// <summary>
        /// Receives this renderer as well, so the dialect's code can render a subquery with the
        /// same escaping and parameter numbering.
        /// </summary>
        private readonly Func<SelectQuery, SqlQueryRenderer, string> renderSelectFunc;
        private string parameterSymbol;

        public string IdEscapeChars { get => this.idEscapeChars; private set => this.idEscapeChars = value; }

        private string GetTopOption(SelectQuery query)
        {
            return this.topOptionFunc(query);
        }

        internal string RenderSelect(SelectQuery query)
        {
            return this.renderSelectFunc(query, this);
        }
        /// <summary>
        /// Copies the dialect-specific settings up front; the dialect reference is kept because
        /// IsSimpleId and UnnamedParameters are read from it on each call.
        /// </summary>
        public SqlQueryRenderer(SqlDialect dialect)
        {
            this.ParameterSymbol = dialect.ParameterChar;
            this.dialect = dialect;
            this.IdEscapeChars = dialect.IdEscapeChars;
            this.topOptionFunc = dialect.GetTopOptionFunc;
            this.renderSelectFunc = dialect.RenderSelectFunc;
        }

        /// <summary>
        /// Each Replace fills one placeholder. A clause method returns an empty string when its
        /// part is absent, which leaves runs of spaces and blank lines for CollapseWhiteSpaces to
        /// remove. For example, with no DISTINCT and no top option the first line becomes 'select
        /// a, b' with three spaces, and ends up as 'select a, b'.
        /// </summary>
        internal string Render(SelectQuery expression)
        {
            return StringExtensions.CollapseWhiteSpaces(this.GetSelectTemplate()
            .Replace("%TOPOPTION%", this.GetTopOption(expression))
            .Replace("%SELECTRESCTRICOPTION%", this.GetDistinctOption(expression))
            .Replace("%SELECTLIST%", this.RenderSelectList(expression))
            .Replace("%FROMCLAUSE%", this.GetFromClause(expression))
            .Replace("%WHERECLAUSE%", this.GetWhereClause(expression))
            .Replace("%GROUPCLAUSE%", this.GetGroupClause(expression))
            .Replace("%HAVINGCLAUSE%", this.GetHavingClause(expression))
            .Replace("%ORDERCLAUSE%", this.GetOrderClause(expression))
            .Trim());
        }

        public string ParameterSymbol { get => this.parameterSymbol; private set => this.parameterSymbol = value; }

        /// <summary>
        /// Placeholder names must match the Replace keys in Render exactly, including the spelling
        /// of %SELECTRESCTRICOPTION%; a placeholder with no matching key would stay in the output
        /// unchanged.
        /// </summary>
        protected string GetSelectTemplate()
        {
            return @"select %SELECTRESCTRICOPTION% %TOPOPTION% %SELECTLIST%
from %FROMCLAUSE%
%WHERECLAUSE%
%GROUPCLAUSE%
%HAVINGCLAUSE%
%ORDERCLAUSE%";
        }

        /// <summary>
        /// Maps each operator node type to a composite format. Unary entries use only {0}; binary
        /// entries use {0} for the left operand and {1} for the right. Looking up a node type that
        /// is not listed here throws KeyNotFoundException in GetExpressionText.
        /// </summary>
        private static readonly Dictionary<ExpressionType, string> ExpressionFormats = new Dictionary<ExpressionType, string>();

        protected virtual string GetDistinctOption(SelectQuery query)
        {
            if (!query.IsDistinct)
            {
                return string.Empty;
            }

            return "DISTINCT";
        }

        protected virtual string ExtraIdentifierChars => "_";

        static SqlQueryRenderer()
        {
            ExpressionFormats.Add(ExpressionType.Not, "not {0}");
            ExpressionFormats.Add(ExpressionType.IsNull, "{0} is null");
            ExpressionFormats.Add(ExpressionType.IsNotNull, "{0} is not null");
            ExpressionFormats.Add(ExpressionType.UnaryMinus, "-{0}");
            ExpressionFormats.Add(ExpressionType.And, "{0} and {1}");
            ExpressionFormats.Add(ExpressionType.Or, "{0} or {1}");
            ExpressionFormats.Add(ExpressionType.Plus, "{0} + {1}");
            ExpressionFormats.Add(ExpressionType.Minus, "{0} - {1}");
            ExpressionFormats.Add(ExpressionType.Multiple, "{0} * {1}");
            ExpressionFormats.Add(ExpressionType.Divide, "{0} / {1}");
            ExpressionFormats.Add(ExpressionType.Remainder, "{0} % {1}");
            ExpressionFormats.Add(ExpressionType.RemainderLiteral, "{0} mod {1}");
            ExpressionFormats.Add(ExpressionType.In, "{0} in {1}");
            ExpressionFormats.Add(ExpressionType.NotIn, "{0} not in {1}");
            ExpressionFormats.Add(ExpressionType.Like, "{0} like {1}");
            ExpressionFormats.Add(ExpressionType.NotLike, "{0} not like {1}");
            ExpressionFormats.Add(ExpressionType.GreaterThan, "{0} > {1}");
            ExpressionFormats.Add(ExpressionType.LessThan, "{0} < {1}");
            ExpressionFormats.Add(ExpressionType.Equal, "{0} = {1}");
            ExpressionFormats.Add(ExpressionType.NotEqual, "{0} <> {1}");
            ExpressionFormats.Add(ExpressionType.GreaterThanOrEqual, "{0} >= {1}");
            ExpressionFormats.Add(ExpressionType.LessThanOrEqual, "{0} <= {1}");
        }

        private bool IsSimpleId(string value)
        {
            return this.dialect.IsSimpleId(value);
        }

        /// <summary>
        /// Identifiers the dialect accepts as simple are left bare, and anything else is quoted.
        /// For example, with escape chars "[]" the name 'order date' becomes '[order date]'.
        /// </summary>
        internal string EscapeIdentifier(string id)
        {
            if (!this.IsSimpleId(id))
            {
                return this.QuoteIdentifier(id);
            }

            return id;
        }

        /// <summary>
        /// Null or empty values come back unchanged. A value that already starts with the opening
        /// escape character is treated as quoted and returned as it is, so escaping twice does not
        /// double the brackets.
        /// </summary>
        private string QuoteIdentifier(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string text = this.IdEscapeChars;
            if (value.StartsWith(text.Substring(0, 1)))
            {
                return value;
            }

            return $"{text[0]}{value}{text[1]}";
        }

        /// <summary>
        /// Columns are joined with ', ' in list order; a null column list yields an empty select
        /// list.
        /// </summary>
        protected string RenderSelectList(SelectQuery query)
        {
            if (query.Columns == null)
            {
                return string.Empty;
            }

            return string.Join(", ", query.Columns.Select(this.SelectColumnText).ToArray());
        }

        /// <summary>
        /// The alias is escaped like any other identifier and appended with 'as', for example
        /// 'sum(x) as total'.
        /// </summary>
        private string RenderColumn(SelectColumn column)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string expressionText = this.GetExpressionText(column.Expression);
            stringBuilder.Append(expressionText);
            if (!string.IsNullOrEmpty(column.Alias))
            {
                stringBuilder.Append(" as ");
                stringBuilder.Append(this.EscapeIdentifier(column.Alias));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The base table comes first, followed by the joins separated by single spaces; with no
        /// From the clause text is empty.
        /// </summary>
        public string GetFromClause(SelectQuery query)
        {
            if (query.From == null)
            {
                return string.Empty;
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(this.RenderTable(query.From.BaseTable));
            if (query.From.Joins != null && query.From.Joins.Count > 0)
            {
                stringBuilder.Append(' ');
                stringBuilder.Append(this.RenderJoins(query.From.Joins));
            }

            return stringBuilder.ToString();
        }

        private string RenderJoins(IEnumerable<JoinClause> joins)
        {
            if (joins == null)
            {
                return string.Empty;
            }

            return string.Join(" ", joins.Select(this.JoinText).ToArray());
        }

        /// <summary>
        /// One keyword is appended for each of the five known JoinType values, and a type matching
        /// none of them gets no keyword. The condition is optional, so a cross join can render as
        /// 'cross join t2' with no 'on'.
        /// </summary>
        private string RenderJoin(JoinClause join)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (join.Type == JoinType.Inner)
            {
                stringBuilder.Append("inner join ");
            }

            if (join.Type == JoinType.Full)
            {
                stringBuilder.Append("full join ");
            }

            if (join.Type == JoinType.Cross)
            {
                stringBuilder.Append("cross join ");
            }

            if (join.Type == JoinType.Left)
            {
                stringBuilder.Append("left join ");
            }

            if (join.Type == JoinType.Right)
            {
                stringBuilder.Append("right join ");
            }

            string value = this.RenderJoinSource(join.Right);
            stringBuilder.Append(value);
            if (join.Condition != null)
            {
                stringBuilder.Append(" on ");
                string expressionText = this.GetExpressionText(join.Condition);
                stringBuilder.Append(expressionText);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A join source may be a table, a subquery rendered through the dialect's select function,
        /// or a nested join rendered recursively; any other element renders as an empty string.
        /// </summary>
        private string RenderJoinSource(QueryElement joinedTable)
        {
            if (joinedTable is TableReference tableReferencedSource)
            {
                return this.RenderTable(tableReferencedSource);
            }

            if (joinedTable is SelectQuery queriedTableReferencedSource)
            {
                return this.RenderSelect(queriedTableReferencedSource);
            }

            if (joinedTable is JoinClause nestedJoinSource)
            {
                return this.RenderJoin(nestedJoinSource);
            }

            return string.Empty;
        }

        /// <summary>
        /// Each part of the qualified name is escaped separately and the parts are joined with
        /// dots. The alias follows after a space without 'as', for example 'dbo.Orders o'.
        /// </summary>
        private string RenderTable(TableReference table)
        {
            string text = string.Join(".", table.QualifiedName.Select(this.TableNamePart).ToArray());
            if (string.IsNullOrEmpty(table.Alias))
            {
                return text;
            }

            return $"{text} {this.EscapeIdentifier(table.Alias)}";
        }

        /// <summary>
        /// The leading and trailing spaces keep the clause apart from its neighbours in the
        /// template, and CollapseWhiteSpaces strips the extras.
        /// </summary>
        public string GetWhereClause(SelectQuery query)
        {
            if (query.Where != null)
            {
                string arg = this.GetExpressionText(query.Where);
                return string.Format(" where {0} ", arg);
            }

            return string.Empty;
        }

        /// <summary>
        /// Renders one expression node recursively and returns an empty string for null. Each case
        /// builds the bare text, and if the node itself is marked IsBracketed the whole result is
        /// then wrapped once in parentheses.
        /// </summary>
        public string GetExpressionText(SqlExpression expression)
        {
            if (expression == null)
            {
                return string.Empty;
            }

            string text = null;
            switch (expression)
            {
                case UnaryExpression unaryExpression:
                    // A binary operand of a unary operator is always bracketed, so Not over 'a =
                    // b' gives 'not (a = b)'.
                    text = string.Format(ExpressionFormats[unaryExpression.NodeType], unaryExpression.Operand is BinaryExpression ? this.RenderBracketed(unaryExpression.Operand) : this.GetExpressionText(unaryExpression.Operand));
                    break;
                case BinaryExpression binaryExpression:
                    // Each side is bracketed only when NeedsBrackets reports that the operand's
                    // operator must be grouped under the parent's operator.
                    text = string.Format(ExpressionFormats[binaryExpression.NodeType], NeedsBrackets(binaryExpression, binaryExpression.Left) ? this.RenderBracketed(binaryExpression.Left) : this.GetExpressionText(binaryExpression.Left), NeedsBrackets(binaryExpression, binaryExpression.Right) ? this.RenderBracketed(binaryExpression.Right) : this.GetExpressionText(binaryExpression.Right));
                    break;
                case BetweenExpression betweenExpression:
                    {
                        bool flag = betweenExpression.NodeType == ExpressionType.NotBetween;
                        // Both bounds always go through RenderBracketed, so 'x between 1 and 10'
                        // renders as 'x between (1) and (10)'.
                        text = $"{this.GetExpressionText(betweenExpression.Expression)} {(flag ? "not between" : "between")} {this.RenderBracketed(betweenExpression.From)} and {this.RenderBracketed(betweenExpression.To)}";
                        break;
                    }

                case FunctionExpression functionExpression:
                    // Nothing is placed between the name and the arguments, so any parentheses
                    // come from the arguments' own text; a TupleExpression renders as '(a, b)'.
                    text = $"{functionExpression.FunctionName}{this.GetExpressionText(functionExpression.Arguments)}";
                    break;
                case LiteralExpression constExpression:
                    text = FormatLiteral(constExpression.Value);
                    break;
                case QualifiedNameExpression idExpression:
                    text = string.Join(".", idExpression.Name.Select(this.ColumnNamePart).ToArray());
                    break;
                case WildcardExpression wildcardExpression:
                    // Owner parts are escaped and '*' is appended, so owner t gives 't.*' and an
                    // empty owner gives just '*'.
                    text = string.Join(".", wildcardExpression.Owner.Select(this.OwnerNamePart).Concat(new string[1] { "*" }).ToArray());
                    break;
                case TupleExpression parameterListExpression:
                    // Null items are skipped rather than rendered as empty slots.
                    text = $"({string.Join(", ", (from item in parameterListExpression.Expressions where item != null select this.ListItemText(item)).ToArray())})";
                    break;
                case ParameterExpression2 parameterExpression:
                    text = this.RenderParameter(parameterExpression);
                    break;
            }

            // Reached when the node is of a type that none of the cases above handle.
            if (text == null)
            {
                throw new InvalidOperationException();
            }

            if (expression.IsBracketed)
            {
                return $"({text})";
            }

            return text;
        }

        /// <summary>
        /// Only binary children are considered. Brackets are needed when ComparePriority of the
        /// parent's node type against the child's node type returns a positive value.
        /// </summary>
        private static bool NeedsBrackets(SqlExpression subject, SqlExpression check)
        {
            return (object)check is BinaryExpression && OperatorPrecedence.ComparePriority(subject.NodeType, check.NodeType) > 0;
        }

        /// <summary>
        /// Always yields bracketed text, unlike GetExpressionText alone, but adds no second pair
        /// when the expression is already marked IsBracketed.
        /// </summary>
        private string RenderBracketed(SqlExpression expression)
        {
            string expressionText = this.GetExpressionText(expression);
            if (!expression.IsBracketed)
            {
                return $"({expressionText})";
            }

            return expressionText;
        }

        private string RenderParameter(ParameterExpression2 parameter)
        {
            if (this.dialect.UnnamedParameters)
            {
                return this.ParameterSymbol;
            }

            return $"{this.ParameterSymbol}{(string.IsNullOrEmpty(parameter.Name) ? ("Parameter" + ++this.parameterCounter) : parameter.Name)}";
        }

        /// <summary>
        /// Non-string values use the invariant culture, so 1.5 renders as '1.5' whatever the
        /// current culture is. Strings are emitted as they are, with no quotes or escaping added
        /// here.
        /// </summary>
        private static string FormatLiteral(object value)
        {
            if (!(value is string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return $"{value}";
        }

        /// <summary>
        /// A null or empty group list produces no clause at all, rather than a dangling 'group by'.
        /// </summary>
        public string GetGroupClause(SelectQuery query)
        {
            if (query.GroupBy != null && query.GroupBy.Count > 0)
            {
                return $" group by {string.Join(", ", query.GroupBy.Select(this.GroupByItemText).ToArray())}";
            }

            return string.Empty;
        }

        public string GetHavingClause(SelectQuery query)
        {
            if (query.Having != null)
            {
                string arg = this.GetExpressionText(query.Having);
                return string.Format(" having {0} ", arg);
            }

            return string.Empty;
        }

        public string GetOrderClause(SelectQuery query)
        {
            if (query.OrderBy != null && query.OrderBy.Count > 0)
            {
                return $" order by {string.Join(", ", query.OrderBy.Select(this.OrderByItemText).ToArray())}";
            }

            return string.Empty;
        }

        /// <summary>
        /// An item whose direction has the underlying value 0 gets no keyword; any other value goes
        /// through GetDirectionKeyword.
        /// </summary>
        private string RenderOrderByItem(OrderByItem item)
        {
            string expressionText = this.GetExpressionText(item.By);
            if (item.Direction != 0)
            {
                string arg = GetDirectionKeyword(item.Direction);
                return $"{expressionText} {arg}";
            }

            return expressionText;
        }

        /// <summary>
        /// Only Ascending and Descending map to keywords; any other direction throws.
        /// </summary>
        private static string GetDirectionKeyword(OrderByDirection direction)
        {
            switch (direction)
            {
                case OrderByDirection.Ascending:
                    return "asc";
                case OrderByDirection.Descending:
                    return "desc";
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// These small wrappers are passed as method groups to Select in the rendering methods
        /// above.
        /// </summary>
        private string SelectColumnText(SelectColumn column)
        {
            return this.RenderColumn(column);
        }

        private string JoinText(JoinClause join)
        {
            return this.RenderJoin(join);
        }

        private string TableNamePart(string part)
        {
            return this.EscapeIdentifier(part);
        }

        private string ColumnNamePart(string part)
        {
            return this.EscapeIdentifier(part);
        }

        private string OwnerNamePart(string owner)
        {
            return this.EscapeIdentifier(owner);
        }

        private string ListItemText(SqlExpression item)
        {
            return this.GetExpressionText(item);
        }

        private string GroupByItemText(SqlExpression item)
        {
            return this.GetExpressionText(item);
        }

        private string OrderByItemText(OrderByItem item)
        {
            return this.RenderOrderByItem(item);
        }
    }
}
