/*
 * Keeps one filter condition for one query column and converts it between SQL expression form and
 * the short text shown in the grid, such as "> 5", which omits the column. The Filter setter
 * splits typed text into conditions, puts the column's MsSql text in front of each, joins them
 * with AND and parses the result. The getter uses FormatFilter to remove the column again.
 * Listeners on the column's Expression and Total re-parse the stored condition against the new
 * column text. InHaving decides whether the condition belongs in HAVING or WHERE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class FilterCell : ObservableBase, IDisposable
    {
        /// <summary>
        /// The cell's own switch. IsEnabled can still read false after it is set to true, because
        /// the getter also requires the column to be enabled and not a wildcard.
        /// </summary>
        private bool _isEnabled = true;

        public FilterCell(QueryFieldViewModel column, SqlExpression expression, Func<bool> isGroupBy)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (isGroupBy == null)
            {
                throw new ArgumentNullException("isGroupBy");
            }

            Column = column;
            _expression = expression;
            _isGroupBy = isGroupBy;
            _subscriptions = Disposables2.From(new IDisposable[]
            {
                ObservableHelper.Listen(column, _ => _.Expression, UpdateExpression),
                ObservableHelper.Listen(column, _ => _.Total, UpdateTotal)
            });
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        [JsonIgnore]
        public QueryFieldViewModel Column { get; private set; }

        private SqlExpression _expression;

        [JsonIgnore]
        public SqlExpression Expresion
        {
            get { return _expression; }
            set
            {
                // Skipping equal values matters because FilterRow turns every change of this
                // property into an IsBlank notification, and each one rebuilds the query's WHERE
                // and HAVING.
                if (Equals(value, _expression))
                {
                    return;
                }

                _expression = value;
                RaisePropertyChanged(() => Expresion);
            }
        }

        private readonly Func<bool> _isGroupBy;
        private readonly IDisposable _subscriptions;

        [JsonIgnore]
        public bool InHaving
        {
            // The checks run in order. An aggregate in the column sends the condition to HAVING
            // even when Total is "Where". Otherwise Total "Where" forces WHERE. Otherwise the
            // shared callback decides, so the condition goes to HAVING when any column is grouped.
            get
            {
                if (ExpressionExtensions2.HasAggregate(Column.Expr))
                {
                    return true;
                }
                if (Column.Total == TotalKind.Where.ToString())
                {
                    return false;
                }
                return _isGroupBy();
            }
        }

        public bool IsEnabled
        {
            get
            {
                if (!_isEnabled || !Column.IsEnabled)
                {
                    return false;
                }
                // A wildcard column cannot take a condition.
                return !(Column.Expr is WildcardExpression);
            }
            set
            {
                // The comparison is against the stored flag, not the getter, so setting true on a
                // disabled column still records the value.
                if (value == _isEnabled) return;
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);

            }
        }

        public string Filter
        {
            get
            {
                // A cell with no condition shows empty text. IsBlank relies on the expression
                // being null.
                if (Expresion == null)
                {
                    return string.Empty;
                }
                return FormatFilter(Expresion);
            }
            set
            {
                value = (value ?? "").Trim();
                // The comparison ignores case, so retyping "LIKE 'a'" as "like 'a'" leaves the
                // parsed expression unchanged.
                if (String.Equals(value, Filter, StringComparison.InvariantCultureIgnoreCase)) return;

                if (string.IsNullOrEmpty(value))
                {
                    Expresion = null;
                    return;
                }
                var columnName = Column.Expr.Format(SqlDialect.MsSql);

                var conditions = new List<string>();
                var con = new StringBuilder();
                // Set to 1 after an OR or BETWEEN, so that the next AND stays inside the current
                // condition. For "between 1 and 5", "between" sets it, and the "and" resets it and
                // is appended, which gives the single condition "between 1 and 5 ".
                int switchBool = 0;

                foreach (var item in value.Split(' '))
                {
                    if (item.ToLower() == "or" || item.ToLower() == "between")
                    {
                        switchBool = 1;
                    }
                    if (item.ToLower() == "and")
                    {
                        // An AND seen while no OR or BETWEEN is pending starts a new condition. An AND right
                        // after an OR is kept in the text, so "> 1 or < 5 and > 2" stays one
                        // condition.
                        if (switchBool == 0)
                        {
                            conditions.Add(con.ToString());
                            con.Length = 0;
                            continue;
                        }
                        if (switchBool == 1)
                        {
                            switchBool = 0;
                        }
                    }

                    con.Append(item + " ");
                }

                // Only an AND closes a piece inside the loop, so the last piece is added here.
                conditions.Add(con.ToString());

                // Each condition is prefixed with the column, so "> 5 and < 9" on column X becomes
                // "X > 5 AND X < 9". This is joined with AND and handed to the parser as one
                // string.
                var conditionFilters = from s in conditions
                                       select columnName + " " + s;

                string conditonsString = string.Join(" AND ", conditionFilters);

                // The text is parsed in the same MsSql dialect that was used to format the column
                // name.
                Expresion = SqlExpression.Parse(conditonsString, SqlDialect.MsSql);
            }
        }

        /// <summary>
        /// Re-anchors the existing condition on the column's new expression. Filter still reads the
        /// old expression, for example "&gt; 5", and this text is put after the new column text and
        /// parsed again. A wildcard column clears the condition instead.
        /// </summary>
        private void UpdateExpression()
        {
            if (Expresion == null)
            {
                return;
            }
            Expresion = ExpressionExtensions2.HasWildcard(Column.Expr)
                ? null
                : SqlExpression.Parse(
                    Column.Expr.Format(SqlDialect.MsSql) + " " + Filter,
                    SqlDialect.MsSql);

        }

        private void UpdateTotal()
        {
            UpdateExpression();
            // A Total change can move the condition between WHERE and HAVING, so InHaving is
            // announced even when the expression itself does not change.
            RaisePropertyChanged(() => InHaving);
        }

        /// <summary>
        /// Returns the condition without its column. For column &gt; 5 it gives "&gt; 5", for IS
        /// NULL it gives "Is NULL", and for a between of 1 and 5 it gives "BETWEEN 1 AND 5". Node
        /// types not in Operators are formatted whole, column included.
        /// </summary>
        internal static string FormatFilter(SqlExpression expression)
        {
            string op;
            var binary = expression as BinaryExpression;
            if (binary != null && Operators.TryGetValue(binary.NodeType, out op))
            {
                return op + binary.Right.Format(SqlDialect.MsSql);
            }
            if (expression is UnaryExpression2 && Operators.TryGetValue(expression.NodeType, out op))
            {
                return op;
            }
            var between = expression as BetweenExpression;
            if (between != null)
            {
                return string.Format(
                    Operators[expression.NodeType],
                    between.From.Format(SqlDialect.MsSql),
                    between.To.Format(SqlDialect.MsSql)
                    );
            }

            return expression.Format(SqlDialect.MsSql);
        }

        /// <summary>
        /// The reader in FilterCollection2 uses this to decide which nodes can become cells.
        /// </summary>
        internal static bool IsFilter(ExpressionType type)
        {
            return Operators.ContainsKey(type);
        }

        /// <summary>
        /// The comparison entries end in a space because FormatFilter appends the right operand
        /// directly. The two between entries are format templates that take From and To.
        /// </summary>
        private static readonly IDictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
		{
			{ ExpressionType.IsNull, "Is NULL" },
			{ ExpressionType.IsNotNull, "Is not NULL" },
			{ ExpressionType.In, "IN" },
			{ ExpressionType.NotIn, "NOT IN" },
			{ ExpressionType.Like, "Like" },
			{ ExpressionType.NotLike, "NOT Like" },
			{ ExpressionType.GreaterThan, "> " },
			{ ExpressionType.LessThan, "< " },
			{ ExpressionType.Equal, "= " },
			{ ExpressionType.NotEqual, "<> " },
			{ ExpressionType.GreaterThanOrEqual, ">= " },
			{ ExpressionType.LessThanOrEqual, "<= " },
			{ ExpressionType.Between, "BETWEEN {0} AND {1}" },
            { ExpressionType.NotBetween, "NOT BETWEEN {0} AND {1}" }
        };

    }
}
