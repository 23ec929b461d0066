/*
 * Backs one field row of a query designer, wrapping one SelectColumn of a SelectQuery and schema
 * that other rows share. Edits to the row's expression, table, alias, total and sort become
 * changes to the query's Columns, GroupBy and OrderBy lists. Those entries are found by equality
 * with the current Expr, so any change of Expr must first rewrite the matching GroupBy and OrderBy
 * entries or they are lost to this row. After edits the row raises property notifications and the
 * ModelChanged event. The owning editor model is optional; it supplies relation aliases and the
 * sibling rows that grouping updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Resources;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	/// <summary>
	/// QueryFieldViewModel
	/// </summary>
	internal sealed class QueryFieldViewModel : ObservableBase, IModelNotifier
	{
		/// <summary>
		/// Maps each aggregate name to its TotalKind, matched case-insensitively, so a function
		/// written as "sum" still counts as the Sum aggregate.
		/// </summary>
		private static readonly IDictionary<string, TotalKind> Aggregates = new[]
				{TotalKind.Count, TotalKind.Avg, TotalKind.Sum, TotalKind.Min, TotalKind.Max, TotalKind.StDev, TotalKind.Var}
				.ToDictionary(x => x.ToString(), x => x, StringComparer.OrdinalIgnoreCase);

		private SelectColumn _projection;

		public QueryFieldViewModel(SelectQuery query, DataSchema schema, SelectColumn projection, int index, QueryEditorModel owner)
		{
			if (query == null)
				throw new ArgumentNullException(@"query");
			if (schema == null)
				throw new ArgumentNullException(@"schema");
			_owner = owner;
			Query = query;
			Schema = schema;
			_projection = projection;
			_index = index;
			// Needs Schema to be set already, because the identifier lists are built from its
			// tables.
			CreateIdWithSpaceList();
		}
		private List<string> _schemaWithSpaceList;
		private List<string> _tableWithSpaceList;
		private List<string> _columnWithSpaceList;
	
		public QueryFieldViewModel(SelectQuery query, DataSchema schema, SelectColumn projection)
			: this(query, schema, projection, 0, null)
		{
		}

		/// <summary>
		/// May be null when the three-argument constructor is used; alias rewriting is then
		/// skipped.
		/// </summary>
		private readonly QueryEditorModel _owner;
		/// <summary>
		/// Preferred position in Query.Columns when Output is turned back on.
		/// </summary>
		private readonly int _index;

		/// <summary>
		/// Query
		/// </summary>
		[JsonIgnore]
		public SelectQuery Query { get; private set; }

		/// <summary>
		/// Schema
		/// </summary>
		[JsonIgnore]
		public DataSchema Schema { get; private set; }

		/// <summary>
		/// Projection
		/// </summary>
		[JsonIgnore]
		public SelectColumn Projection
		{
			get => _projection;
			set
			{
				if (value == _projection)
					return;
				// ReSharper disable ExplicitCallerInfoArgument
				_projection = value;
				RaisePropertyChanged(() => Expression);
				// ReSharper restore ExplicitCallerInfoArgument
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// IsEnabled
		/// </summary>
		public bool IsEnabled => Projection != null;

		[JsonIgnore]
		public SqlExpression Expr
		{
			get => Projection?.Expression;
			set
			{
				// GroupBy and OrderBy entries are found by comparing with the old Expr, so they
				// are looked up before the projection changes.
				var groupByIndex = GroupByIndex();
				if (groupByIndex >= 0)
				{
					var oldExpr = Expr;
					var count = Query.Columns.Count(x => Equals(x.Expression, oldExpr));
					// When another column shares the old expression, the old group entry is kept
					// for it and the new expression is appended. For example, with two columns
					// both on Price, editing one adds a second group entry rather than replacing
					// the first.
					if (count > 1)
					{
						Query.GroupBy.Add(value);
					}
					else
					{
						Query.GroupBy[groupByIndex] = value;
					}
				}
				// update orderby
				var orderByIndex = OrderByIndex();
				if (orderByIndex >= 0)
				{
					var query = Query.OrderBy[orderByIndex];
					Query.OrderBy[orderByIndex] = new OrderByClause(value, query.Direction);
				}
				// update projection
				Projection.Expression = value;
				// A wildcard cannot carry an alias or a sort, so both are cleared.
				if (value is WildcardExpression)
				{
					Alias = null;
					SortKind = OrderByDirection.Unsorted.ToString();
				}
				// ReSharper disable ExplicitCallerInfoArgument
				RaisePropertyChanged(() => Expression);
				// ReSharper restore ExplicitCallerInfoArgument
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// Output
		/// </summary>
		public bool Output
		{
			get => Query.Columns.Any(c => c == Projection);
			set
			{
				var index = Query.Columns.IndexOf(Projection);
				switch (value)
				{
					case true when index >= 0:
						return;
					case true:
						// Clamps the remembered position to the list's end; with _index 5 and
						// three columns the projection is inserted at 3.
						index = Math.Min(_index, Query.Columns.Count);
						Query.Columns.Insert(index, Projection);
						break;
					default:
						Query.Columns.RemoveAt(index);
						break;
				}
				// ReSharper disable once ExplicitCallerInfoArgument
				RaisePropertyChanged(() => Output);
			}
		}

		/// <summary>
		/// Find table by full name: schema/table or alias
		/// </summary>
		private Table FindTable(string[] qName)
		{
			if (qName == null || qName.Length == 0 || qName[qName.Length - 1] == null)
				return null;
			// A single name part is first tried as a table alias from the query, then resolved to
			// that table's real name.
			if (qName.Length == 1)
			{
				var query = Query.Tables().FirstOrDefault(t => t.Alias == qName[0]);
				if (query != null)
				{
					return Schema.FindTableByQName(new[] { query.TableName });
				}
			}
			return Schema.FindTableByQName(qName);
		}

		private IEnumerable<string> TableFields(Table table, string alias)
		{
			// The prefix is the alias if given, otherwise "schema/name", or just the name when
			// there is no schema. Union also removes duplicate entries.
			var tableName = string.IsNullOrEmpty(alias) ? (string.IsNullOrEmpty(table.Name.Schema) ? table.Name.Name : (table.Name.Schema + "/" + table.Name.Name)) : alias;
			return new[] { tableName + ".*" }.Union(table.Columns.Select(c => tableName + "/" + c.Name)).ToArray();
		}

		/// <summary>
		/// Fields
		/// </summary>
		public string[] Fields
		{
			get
			{
				if (Projection == null)
					return new string[0];
				// When a table is resolved, only its fields are offered. Otherwise "*" is offered
				// plus the fields of every schema table.
				var expression = Table;
				var table = FindTable(TableQName);
				if (table != null)
				{
					return TableFields(table, expression).ToArray();
				}
				return new[] { "*" }.Union(Schema.Tables.SelectMany(t => TableFields(t, null))).ToArray();
			}
		}

		/// <summary>
		/// Expression
		/// </summary>
		public string Expression
		{
			get => FormatExpression(Expr);
			set
			{
				// Blank or whitespace-only text is rejected with an ArgumentException, and Expr
				// stays unchanged.
				value = value ?? "";
				if (string.IsNullOrEmpty(value.Trim()))
					throw new ArgumentException(VQDResources.ExpressionIsEmpty);
				// Captured before Expr changes, since Total is derived from Expr.
				var oldTotal = Total;
				var expr = SqlExpression.Parse(QuoteExprWithWhitespaces(value), SqlDialect.MsSql);
				var tableName = TableQName;
				expr.IsBracketed = expr is UnaryExpression2 || expr is BinaryExpression || expr is BetweenExpression || expr is FunctionExpression;
				UpdateExprWithTableName(expr, tableName);
				Expr = expr;
				// Keeps the previous aggregate when plain text is typed. If Total was "Sum" and
				// the user enters Price, the expression is wrapped back into Sum(Price).
				if (!Expr.HasAggregate() && !(Expr is WildcardExpression))
				{
					SetTotal(oldTotal);
				}
				if (Expr is WildcardExpression)
				{
					// A wildcard cannot be grouped, so a GroupBy total falls back to Expression.
					if (Total == (TotalKind.GroupBy).ToString() || Total == (TotalKind.Where).ToString())
					{
						SetTotal((TotalKind.Expression).ToString());
					}
				}
			}
		}

		private void UpdateExprWithTableName(SqlExpression expr, string[] tableName)
		{
			if (tableName == null || tableName.Length == 0)
			{
				return;
			}
			switch (expr)
			{
				// Only unqualified column names are prefixed, and binary operands are walked
				// recursively. With table ["dbo","Orders"], Id becomes dbo.Orders.Id.
				case ColumnReference identifier when identifier.Name.Length == 1:
					identifier.Name = tableName.Union(identifier.Name).ToArray();
					return;
				case BinaryExpression op:
					UpdateExprWithTableName(op.Left, tableName);
					UpdateExprWithTableName(op.Right, tableName);
					break;
			}
		}

		internal string QuoteExprWithWhitespaces(string expr)
		{
			void ReplaceIdentifier(List<string> list)
			{
				// Longest names are tried first so that a shorter name inside a longer one is not
				// bracketed alone. At most one name per list is bracketed, and every occurrence of
				// it is replaced.
				foreach (var s in list.OrderByDescending(i => i.Length))
				{
					if (!expr.Contains(s))
						continue;
					expr = expr.Replace(s, $"[{s}]");
					break;
				}
			}
			ReplaceIdentifier(_schemaWithSpaceList);
			ReplaceIdentifier(_tableWithSpaceList);
			ReplaceIdentifier(_columnWithSpaceList);
			if (_owner != null)
			{
				_owner.Relations.Where(r => !string.IsNullOrEmpty(r.Alias)).Select(r => r.Alias).ForEach
					(alias => expr = CheckAndProcessAlias(expr, alias));
			}
			return expr;
		}

		internal string CheckAndProcessAlias(string expr, string alias)
		{
			if (expr.StartsWith(alias + "."))
			{
				// An expression beginning with "alias." has that prefix rewritten to "${alias}",
				// followed by the rest of the text after the dot.
				expr = "${" + alias + @"}" + expr.Substring(alias.Length + 1, expr.Length - alias.Length - 1);
			}
			return expr;
		}

		private void CreateIdWithSpaceList()
		{
			_schemaWithSpaceList = Schema.Tables.Where(t => t.Name.Schema != null && t.Name.Schema.Contains(" ")).Select(t => t.Name.Schema).ToList();
			_tableWithSpaceList = Schema.Tables.Where(t => t.Name.Name.Contains(" ")).Select(t => t.Name.Name).Distinct().ToList();
			// Column names with hyphens are collected as well as those with spaces, since both
			// need brackets to parse.
			_columnWithSpaceList = Schema.Tables.SelectMany(t => t.Columns).Where(c => c.Name.Contains(" ") || c.Name.Contains("-")).Select(c => c.Name).Distinct().ToList();
		}

		/// <summary>
		/// FormatExpression
		/// </summary>
		private string FormatExpression(SqlExpression expr)
		{
			if (Projection == null)
				return string.Empty;
			switch (expr)
			{
				case ColumnReference identifier:
					// Shows only the last part of a qualified name, so dbo.Orders.Id displays as
					// Id.
					return identifier.Name[identifier.Name.Length - 1];
				case WildcardExpression _:
					return "*";
				case FunctionExpression fun when IsAggregateFunction(fun):
					// An aggregate shows its first argument, so Sum(Price) displays as Price; the
					// aggregate itself appears in Total.
					return FormatExpression(((ArgumentList)fun.Arguments).Expressions[0]);
				case FunctionExpression fun:
					return fun.Format(SqlDialect.MsSql);
				default:
					return expr.Format(SqlDialect.MsSql);
			}
		}

		/// <summary>
		/// Current table name
		/// </summary>
		public string Table
		{
			get
			{
				var name = TableQName;
				return name != null ? string.Join(".", name) : null;
			}
			set
			{
				if (Table == value)
					return;

				// An empty value gives a column reference without a name. Text that does not parse
				// to a column reference leaves the field unchanged.
				var expr = string.IsNullOrEmpty(value)
					? new ColumnReference()
					: SqlExpression.Parse(value, SqlDialect.MsSql) as ColumnReference;

				if (expr == null)
					return;
				// Replaces the whole field with a wildcard owned by the chosen table.
				Expr = new WildcardExpression(expr.Name);
				RaisePropertyChanged(() => Table);
			}
		}

		private string[] TableQName
		{
			get
			{
				// Resolves in order: the expression's own table, then the table of a
				// single-argument function's argument, then the FROM base table by alias or
				// qualified name.
				var name = Expr.ResolveTableName();
				if (name != null)
					return name;
				if (Expr is FunctionExpression fun)
				{
					var args = ((ArgumentList)fun.Arguments).Expressions;
					if (args.Count == 1 && args[0].ResolveTableName() is string[] qname1)
					{
						return qname1;
					}
				}
				return Query?.From?.BaseTable != null && IsEnabled
					? (!string.IsNullOrEmpty(Query.From.BaseTable.Alias) ? new[] { Query.From.BaseTable.Alias } : Query.From.BaseTable.QualifiedName)
					: null;
			}
		}

		/// <summary>
		/// Tables
		/// </summary>
		public string[] Tables
		{
			get
			{
				if (Query.From.BaseTable == null)
					return new string[0];
				// Uses the base table's alias or name, plus each join side that is a table
				// reference, with duplicates removed.
				return new[] { Query.From.BaseTable.Alias ?? Query.From.BaseTable.Name }
					.Union(Query.From.Joins.SelectMany(j => new[] { j.Left, j.Right })
						.OfType<TableReference>()
						.Select(r => r.Alias ?? r.Name))
					.Distinct().ToArray();
			}
		}

		/// <summary>
		/// Alias
		/// </summary>
		public string Alias
		{
			get => Projection?.Alias ?? string.Empty;
			set
			{
				// Whitespace-only input clears the alias.
				value = (value ?? "").Trim();
				if (value.Length == 0)
					value = null;

				if (value == Alias)
					return;

				AliasValidator.Validate(value);
				if (!string.IsNullOrEmpty(value))
				{
					// Aliases must differ from those of other columns ignoring case; a clash
					// throws ArgumentException.
					if (Query.Columns.Any(p => p != Projection && string.Equals(p.Alias, value, StringComparison.InvariantCultureIgnoreCase)))
					{
						throw new ArgumentException(
							string.Format(VQDResources.AliasIsBusy, value));
					}
				}
				Projection.Alias = value;
				// ReSharper disable once ExplicitCallerInfoArgument
				RaisePropertyChanged(() => Alias);
			}
		}

		/// <summary>
		/// AliasEnabled
		/// </summary>
		public bool AliasEnabled => !(Expr is WildcardExpression) && Output;

		/// <summary>
		/// IsGroupBy
		/// </summary>
		[JsonIgnore]
		public bool IsGroupBy => GroupByIndex() >= 0;

		/// <summary>
		/// Total
		/// </summary>
		public string Total
		{
			// A grouped field reports GroupBy even if its expression is an aggregate call.
			get => IsGroupBy
				? TotalKind.GroupBy.ToString()
				: Expr is FunctionExpression fun && Aggregates.TryGetValue(fun.FunctionName, out var tot)
					? tot.ToString()
					: TotalKind.Expression.ToString();
			set
			{
				if (Total == value)
					return;
				SetTotal(value);
			}
		}

		private static bool IsAggregateFunction(FunctionExpression fun)
		{
			return Aggregates.ContainsKey(fun.FunctionName);
		}

		private void SetTotal(string value)
		{
			var oldItem = Total;
			if (oldItem == (TotalKind.GroupBy).ToString())
			{
				int groupByIndex;
				// Loops because the same expression can appear more than once in GroupBy.
				while ((groupByIndex = GroupByIndex()) >= 0)
				{
					Query.GroupBy.RemoveAt(groupByIndex);
				}
			}

			if (Aggregates.TryGetValue(value, out _))
			{
				UpdateOrderBy(value);
				// An existing aggregate is renamed in place; anything else is wrapped in a new
				// call. Setting Count on a wildcard clears the wildcard's owner, so a table
				// wildcard becomes a bare "*" inside Count.
				if (Expr is FunctionExpression fun && IsAggregateFunction(fun))
				{
					fun.FunctionName = value;
				}
				else
				{
					if (string.Equals(value, TotalKind.Count.ToString(), StringComparison.OrdinalIgnoreCase) &&
						Expr.NodeType == ExpressionType.Wildcard)
						((WildcardExpression)Expr).Owner = new string[0];
					Expr = new FunctionExpression(value, new ArgumentList(Expr));
				}
			}
			else
			{
				UpdateOrderBy(string.Empty);
				if (Expr is FunctionExpression fun && IsAggregateFunction(fun))
				{
					// Unwraps the aggregate back to its first argument, so Sum(Price) becomes
					// Price.
					Expr = ((ArgumentList)fun.Arguments).Expressions[0];
				}

				if (value == (TotalKind.GroupBy).ToString() && Expr != null)
				{
					// By this point this field's own group entries are removed and any aggregate
					// is unwrapped, so its Total reads Expression and it is added to GroupBy along
					// with the other plain-expression columns.
					UpdateColumnsTotalToGroupBy();
				}
			}

			// ReSharper disable once ExplicitCallerInfoArgument
			RaisePropertyChanged(() => Total);
			RaiseModelChanged();
		}

		private void UpdateOrderBy(string aggregatevalue)
		{
			var orderByIndex = OrderByIndex();
			if (orderByIndex < 0 || orderByIndex >= Query.OrderBy.Count)
				return;
			// Only an aggregate ORDER BY entry is adjusted; it is renamed, or unwrapped when the
			// new total is not an aggregate.
			if (!(Query.OrderBy[orderByIndex].By is FunctionExpression fun) || !IsAggregateFunction(fun))
				return;
			if (string.IsNullOrEmpty(aggregatevalue))
			{
				Query.OrderBy[orderByIndex].By = ((ArgumentList)fun.Arguments).Expressions[0];
				return;
			}
			fun.FunctionName = aggregatevalue;
		}

		private void UpdateColumnsTotalToGroupBy()
		{
			Action<QueryFieldViewModel> addToGroupBy = column =>
			{
				if (string.Equals(column.Total, TotalKind.Expression.ToString()))
				{
					// Disabled rows and wildcards are skipped because neither can be grouped.
					if (!column.IsEnabled || column.Expr is WildcardExpression)
						return;
					Query.GroupBy.Add(column.Expr);
				}
			};
			foreach (var column in _owner.Columns)
			{
				addToGroupBy(column);
			}

			foreach (var filter in _owner.Filters.SelectMany(filter => filter.Cells))
			{
				addToGroupBy(filter.Column);
			}
		}
		/// <summary>
		/// Totals
		/// </summary>
		public string[] Totals
		{
			get
			{
				var res = new List<string>();
				res.Add(StringResolver.GetString(25900));
				// A wildcard can only be counted, so only Count is offered after the first entry.
				if (Expr.HasWildcard())
				{
					res.Add(TotalKind.Count.ToString());
					return res.ToArray();
				}
				res.Add((TotalKind.GroupBy).ToString());
				return res.Union(Aggregates.Keys).ToArray();
			}
		}

		/// <summary>
		/// SortEnabled
		/// </summary>
		public bool SortEnabled => IsEnabled && !(Expr is WildcardExpression);

		/// <summary>
		/// SortKind
		/// </summary>
		public string SortKind
		{
			get
			{
				var index = OrderByIndex();
				if (index < 0)
					return (OrderByDirection.Unsorted).ToString();
				return Query.OrderBy[index].Direction.ToString();
			}
			set
			{
				if (string.Equals(value, SortKind, StringComparison.OrdinalIgnoreCase))
					return;
				var index = OrderByIndex();
				switch (string.Equals(value, (OrderByDirection.Unsorted).ToString(), StringComparison.OrdinalIgnoreCase))
				{
					case true:
						Query.OrderBy.RemoveAt(index);
						break;
					default:
						OrderByDirection direction;
						// Parsing ignores case; a name that is not a direction throws from
						// Enum.Parse.
						direction = (OrderByDirection)Enum.Parse(typeof(OrderByDirection), value, true);
						switch (index >= 0)
						{
							case true:
								Query.OrderBy[index].Direction = direction;
								break;
							default:
								// A new sort entry goes to the end of ORDER BY.
								Query.OrderBy.Add(new OrderByClause(Expr, direction));
								break;
						}
						break;
				}
				// ReSharper disable once ExplicitCallerInfoArgument
				RaisePropertyChanged(() => SortKind);
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// SortKindLocalizedLabel
		/// </summary>
		public string SortKindLocalizedLabel
		{
			get
			{
				switch (SortKind)
				{
					case "Unsorted":
						return VQDResources.QueryField_SortUnsorted;
					case "Asc":
						return VQDResources.QueryField_SortAsc;
					case var kind when kind == StringResolver.GetString(25826):
						return VQDResources.QueryField_SortAsc;
					case "Desc":
						return VQDResources.QueryField_SortDesc;
					default:
						// Any direction name not matched above is shown as it stands.
						return SortKind;
				}
			}
		}

		/// <summary>
		/// SortOrder
		/// </summary>
		public int SortOrder
		{
			get
			{
				var i = OrderByIndex();
				// Positions are 1-based for display, and 0 means the field is not sorted.
				return i >= 0 ? i + 1 : 0;
			}
			set
			{
				var res = OrderByIndex();
				// MaxSortOrder allows one past the current count, so a new entry can go last.
				if (value < 0 || value > MaxSortOrder)
					throw new ArgumentOutOfRangeException(@"value");
				if (res < 0)
				{
					if (value == 0)
						return;
					var orderByCount = Query.OrderBy.Count;
					var item = new OrderByClause(Expr, OrderByDirection.Ascending);
					if (orderByCount == 0 || value > orderByCount)
					{
						Query.OrderBy.Add(item);
					}
					else
					{
						// With three entries, a value of 2 inserts at index 1, and the later
						// entries move down.
						Query.OrderBy.Insert(value - 1, item);
					}
				}
				else
				{
					if (value == 0)
					{
						Query.OrderBy.RemoveAt(res);
					}
					else
					{
						var old = Query.OrderBy[res];
						var index = value - 1;
						// The entry is removed before it is reinserted, so the list is one
						// shorter. A position past the end then moves the entry to the end.
						Query.OrderBy.RemoveAt(res);
						if (index > Query.OrderBy.Count)
							index = Query.OrderBy.Count;
						Query.OrderBy.Insert(index, old);
					}
				}

				// ReSharper disable once ExplicitCallerInfoArgument
				RaisePropertyChanged(() => SortOrder);
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// MaxSortOrder
		/// </summary>
		public int MaxSortOrder => Query.OrderBy.Count + 1;

		/// <summary>
		/// Finds only the first entry equal to Expr; an aggregate in ORDER BY must match the full
		/// call.
		/// </summary>
		private int OrderByIndex()
		{
			return Query.OrderBy.FindIndex(x => Equals(x.By, Expr));
		}

		private int GroupByIndex()
		{
			return Query.GroupBy.FindIndex(x => Equals(x, Expr));
		}

		private int QueryColumnIndex()
		{
			return Query.Columns.FindIndex(x => Equals(x, Projection));
		}

		/// <summary>
		/// Removes the first matching group and sort entries and then the projection itself, so
		/// nothing in the query still refers to this field.
		/// </summary>
		public void Remove()
		{
			var groupByIndex = GroupByIndex();
			if (groupByIndex >= 0)
				Query.GroupBy.RemoveAt(groupByIndex);
			var orderByIndex = OrderByIndex();
			if (orderByIndex >= 0)
				Query.OrderBy.RemoveAt(orderByIndex);
			var index = QueryColumnIndex();
			if (index >= 0)
				Query.Columns.RemoveAt(index);
		}
		/// <summary>
		/// Raised after edits to the expression, total or sort order, but not after alias or output
		/// changes.
		/// </summary>
		public event Action ModelChanged;
		private void RaiseModelChanged()
		{
			ModelChanged?.Invoke();
		}
	}
}
