/*
 * Presents one projection (select column) of a SelectQuery as editable, mostly string-typed
 * properties: expression text, table, alias, total, sort direction, sort position and output flag.
 * Setters edit the query's Columns, GroupBy and OrderBy lists directly. GroupBy and OrderBy
 * entries belong to this field only by being Equal to its current Expr, so the expression setters
 * rewrite those entries before the projection's expression changes. Typed text is bracketed using
 * space- or dot-containing schema names gathered at construction, then parsed as MsSql. Most
 * setters raise property-change notifications and the ModelChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
	internal sealed class QueryField : ObservableObject, IModelNotifier
	{
		/// <summary>
		/// Null when built through the three-argument constructor; then alias bracketing is skipped
		/// and UpdateMainTableGroupBy handles this field alone.
		/// </summary>
		private readonly QueryDesignerViewModel relationsViewModel;
		private SelectColumn selectedColumnViewModel;
		/// <summary>
		/// Preferred position in Query.Columns when Output re-inserts the projection.
		/// </summary>
		private readonly int index;
		/// <summary>
		/// Schema names containing spaces; allTables holds table names with spaces, allColumns
		/// holds column names with a space or dot. Filled once by InitColumns, so later schema
		/// edits are not seen.
		/// </summary>
		private List<string> allObjects;
		private List<string> allTables;
		private List<string> allColumns;
		private SelectQuery query;
		private DataSchema schema;
		private Action modelChanged;

		public QueryField(SelectQuery query, DataSchema schema, SelectColumn projection, int index, QueryDesignerViewModel owner)
		{
			if (query == null) throw new ArgumentNullException(nameof(query));
			if (schema == null) throw new ArgumentNullException(nameof(schema));

			relationsViewModel = owner;
			Query = query;
			Schema = schema;
			selectedColumnViewModel = projection;
			this.index = index;

			// Schema must be assigned before this call, because InitColumns reads it.
			InitColumns();
		}
		/// <summary>
		/// Uses index 0 and no owner, so turning Output on inserts the projection at the front.
		/// </summary>
		public QueryField(SelectQuery query, DataSchema schema, SelectColumn projection)
			: this(query, schema, projection, 0, null)
		{
		}

		[SerializationIgnore]
		public SelectQuery Query
		{
			get { return query; }
			private set { query = value; }
		}

		[SerializationIgnore]
		public DataSchema Schema
		{
			get { return schema; }
			private set { schema = value; }
		}

		[SerializationIgnore]
		public SelectColumn Projection
		{
			get { return selectedColumnViewModel; }
			set
			{
				// Reference comparison; assigning the same SelectColumn raises nothing.
				if (value == selectedColumnViewModel)
					return;
				selectedColumnViewModel = value;
				RaisePropertyChangedFor(() => Expression);
				RaiseModelChanged();
			}
		}

		public bool IsEnabled
		{
			get { return Projection != null; }
		}

		[SerializationIgnore]
		public SqlExpression Expr
		{
			get { return Projection?.Expression; }
			set
			{
				// Order matters here: GetGroupByIndex and GetSortIndex match on the old Expr, so
				// both lists are rewritten before Projection.Expression changes. If another column
				// shares the old expression, its group-by entry is kept and the new expression is
				// appended instead.
				int ordinal = GetGroupByIndex();
				if (ordinal >= 0)
				{
					var oldExpr = Expr;
					if (Query.Columns.Count(x => Equals(x.Expression, oldExpr)) > 1)
					{
						Query.GroupBy.Add(value);
					}
					else
						Query.GroupBy[ordinal] = value;
				}
				int ordinalOrderBy = GetSortIndex();
				if (ordinalOrderBy >= 0)
				{
					OrderByItem orderByColumn = Query.OrderBy[ordinalOrderBy];
					Query.OrderBy[ordinalOrderBy] = new OrderByItem(value, orderByColumn.Direction);
				}
				Projection.Expression = value;

				// A wildcard takes no alias or sort; the order-by entry rewritten above now
				// matches the new expression and SortKind removes it.
				if (value is WildcardExpression)
				{
					Alias = null;
					SortKind = "Unsorted";
				}

				RaisePropertyChangedFor(() => Expression);
				RaiseModelChanged();
			}
		}

		public bool Output
		{
			// Reference match on the projection, not on its expression.
			get { return Query.Columns.Any(c => c == Projection); }
			set
			{
				int ordinal = Query.Columns.IndexOf(Projection);
				if (value)
				{
					if (ordinal >= 0)
						return;
				}
				if (value)
				{
					// Clamped so Insert stays in range: with index 5 and 3 columns, the projection
					// goes to position 3, the end.
					ordinal = Math.Min(index, Query.Columns.Count);
					Query.Columns.Insert(ordinal, Projection);
				}
				else
				{
					Query.Columns.RemoveAt(ordinal);
				}
				RaisePropertyChangedFor(() => Output);
			}
		}

		/// <summary>
		/// A single-part name is first tried as an alias of a table in the query and mapped to that
		/// table's real name; any other name is looked up as a qualified name.
		/// </summary>
		private Table ResolveTable(string[] qName)
		{
			if (qName == null || qName.Length == 0 || qName[qName.Length - 1] == null)
				return null;

			if (qName.Length == 1)
			{
				var matchTable = QueryTableExtractor.Tables(Query).FirstOrDefault(t => t.Alias == qName[0]);
				if (matchTable != null)
					return SchemaTableExtensions.FindTableByQualifiedName(Schema, new[] { matchTable.TableName });
			}
			return SchemaTableExtensions.FindTableByQualifiedName(Schema, qName);
		}

		private IEnumerable<string> TableFields(Table table, string alias)
		{
			// Prefix is the alias if given, else "schema.name" or just "name". For table
			// dbo.Orders with columns Id and Total and no alias: "dbo.Orders.*", "dbo.Orders.Id",
			// "dbo.Orders.Total".
			var tableName = string.IsNullOrEmpty(alias)
							? string.IsNullOrEmpty(table.Name.Schema) ? table.Name.Name : table.Name.Schema + "." + table.Name.Name
							: alias;
			return new[] { tableName + ".*" }.Union(from c in table.Columns
			                                        select tableName + "." + c.Name).ToArray();
		}

		/// <summary>
		/// Choices for the field picker: only the resolved table's fields when a table is known,
		/// otherwise "*" followed by the fields of every schema table.
		/// </summary>
		public string[] Fields
		{
			get
			{
				if (Projection == null)
					return new string[0];
				// Table joins the parts of TableRef with dots, so the label matches the text shown
				// in the table column.
				string alias = Table;
				Table mtable = ResolveTable(TableRef);
				if (mtable != null)
				{
					return TableFields(mtable, alias).ToArray();
				}
				return new[]
				{
					"*"
				}.Union(from t in Schema.Tables
				        from f in TableFields(t, null)
				        select f).ToArray();
			}
		}

		public string Expression
		{
			get { return Format(Expr); }
			set
			{
				if (string.IsNullOrEmpty((value ?? "").Trim()))
					throw new ArgumentException(VQDResources.ExpressionIsEmpty);
				// Table reference and total are taken from the current Expr before the new
				// expression replaces it.
				var tableRef = TableRef;
				string prevTotal = Total;
				var expr = SqlExpression.Parse(QualifyExpression(value), SqlDialect.MsSql);
				// Compound expressions are marked bracketed.
				expr.IsBracketed = expr is UnaryExpression || expr is BinaryExpression || expr is BetweenExpression || expr is FunctionExpression;
				// A bare column name gets the previous table prefix, e.g. ["o"] plus "Price" gives
				// o.Price.
				UpdateTableName(expr, tableRef);
				Expr = expr;
				// Reapplies the previous total to the new expression: with total Sum, typing
				// "Price" is wrapped again as Sum(Price).
				if (!ExpressionExtensions.HasAggregate(Expr) && !(Expr is WildcardExpression))
				{
					SetTotal(prevTotal);
				}
				// A wildcard cannot be grouped, so it falls back to Expression.
				if (Expr is WildcardExpression && (Total == TotalKind.GroupBy.ToString() || Total == TotalKind.Where.ToString()))
				{
					SetTotal(TotalKind.Expression.ToString());
				}
			}
		}

		/// <summary>
		/// Walks only qualified names and binary expressions, prefixing single-part names; names
		/// inside functions are left unchanged.
		/// </summary>
		private void UpdateTableName(SqlExpression expr, string[] tableName)
		{
			if (tableName == null || tableName.Length == 0)
				return;
			var agr = expr as QualifiedNameExpression;
			if (agr != null)
			{
				if (agr.Name.Length == 1)
				{
					agr.Name = tableName.Union(agr.Name).ToArray();
				}
			}
			else if (expr is BinaryExpression)
			{
				var bexpr = (BinaryExpression)expr;
				UpdateTableName(bexpr.Left, tableName);
				UpdateTableName(bexpr.Right, tableName);
			}
		}

		/// <summary>
		/// For each name list, longest first, the first name found in the text has every occurrence
		/// wrapped in brackets, and the lambda returns, so at most one name per list is bracketed.
		/// With "Unit Price" listed, "Unit Price * 2" becomes "[Unit Price] * 2".
		/// </summary>
		internal string QualifyExpression(string expr)
		{
			Action<List<string>> bracketKnownNames = list =>
			{
				foreach (string txt in list.OrderByDescending(i => i.Length))
				{
					if (expr.Contains(txt))
					{
						expr = expr.Replace(txt, "[" + txt + "]");
						return;
					}
				}
			};
			bracketKnownNames(allObjects);
			bracketKnownNames(allTables);
			bracketKnownNames(allColumns);
			// Each non-empty relation alias then gets a bracketed prefix.
			if (relationsViewModel != null)
				EnumerableExtensions.ForEach(relationsViewModel.Relations.Where(r => !string.IsNullOrEmpty(r.Alias)).Select(r => r.Alias), item => expr = ReplaceAliasPrefix(expr, item));
			return expr;
		}

		internal string ReplaceAliasPrefix(string expr, string alias)
		{
			// Applies only when the text starts with "alias.": alias "o" turns "o.Id" into
			// "[o].Id".
			if (expr.StartsWith(alias + "."))
			{
				expr = "[" + alias + "]." + expr.Substring(alias.Length + 1, expr.Length - alias.Length - 1);
			}
			return expr;
		}

		private void InitColumns()
		{
			allObjects = Schema.Tables.Where(t => t.Name.Schema != null && t.Name.Schema.Contains(" ")).Select(t => t.Name.Schema).ToList();
			allTables = Schema.Tables.Where(t => t.Name.Name.Contains(" ")).Select(t => t.Name.Name).Distinct().ToList();
			allColumns = Schema.Tables.SelectMany(t => t.Columns).Where(c => c.Name.Contains(" ") || c.Name.Contains(".")).Select(c => c.Name).Distinct().ToList();
		}

		/// <summary>
		/// Display text: the last part of a qualified name, "*" for a wildcard, the argument of an
		/// aggregate (formatted recursively, since Total shows the aggregate), else MsSql text.
		/// Sum(o.Price) shows as "Price".
		/// </summary>
		private string Format(SqlExpression expr)
		{
			if (Projection == null)
				return string.Empty;
			var cref = expr as QualifiedNameExpression;
			if (cref != null)
			{
				return cref.Name[cref.Name.Length - 1];
			}
			if (expr is WildcardExpression)
				return "*";
			var fun = expr as FunctionExpression;
			if (fun == null)
				return expr.Format(SqlDialect.MsSql);
			return IsAggregate(fun) ? Format(((TupleExpression)fun.Arguments).Expressions[0]) : fun.Format(SqlDialect.MsSql);
		}

		public string Table
		{
			get
			{
				var tableRef = TableRef;
				return tableRef != null ? string.Join(".", tableRef) : null;
			}
			// Choosing a table replaces the expression with that table's wildcard, e.g. "o.*".
			// Text that does not parse to a qualified name is ignored.
			set
			{
				if (Table == value)
					return;
				var tableRef = string.IsNullOrEmpty(value) ? new QualifiedNameExpression() : SqlExpression.Parse(value, SqlDialect.MsSql) as QualifiedNameExpression;
				if (tableRef == null)
					return;
				Expr = new WildcardExpression(tableRef.Name);
				RaisePropertyChangedFor(() => Table);
			}
		}

		/// <summary>
		/// Resolution order: the expression's own table, then the table of a one-argument
		/// function's argument, then the query's base table (alias preferred) when the field is
		/// enabled, else null.
		/// </summary>
		private string[] TableRef
		{
			get
			{
				string[] tableName = ExpressionExtensions.ResolveTableName(Expr);
				if (tableName != null)
					return tableName;
				var fref = Expr as FunctionExpression;
				if (fref != null)
				{
					var el = ((TupleExpression)fref.Arguments).Expressions;
					if (el.Count == 1)
					{
						if ((tableName = ExpressionExtensions.ResolveTableName(el[0])) != null)
							return tableName;
					}
				}
				if (Query != null && Query.From != null && Query.From.BaseTable != null && IsEnabled)
				{
					if (!string.IsNullOrEmpty(Query.From.BaseTable.Alias))
					{
						return new string[] { Query.From.BaseTable.Alias };
					}
					return Query.From.BaseTable.QualifiedName;
				}
				return null;
			}
		}

		/// <summary>
		/// Base table plus every table reference on either side of each join, each named by alias
		/// if present, duplicates dropped.
		/// </summary>
		public string[] Tables
		{
			get
			{
				if (Query.From.BaseTable == null)
					return new string[0];
				return new[] { Query.From.BaseTable.Alias ?? Query.From.BaseTable.Name }.Union(from j in Query.From.Joins
				                                                                                from e in new QueryElement[] { j.Left, j.Right }.OfType<TableReference>()
				                                                                                select e.Alias ?? e.Name).Distinct().ToArray();
			}
		}

		public string Alias
		{
			get { return Projection?.Alias ?? string.Empty; }
			set
			{
				// Whitespace-only input becomes null, which clears the alias.
				value = value ?? "";
				value = value.Trim();
				if (value.Length == 0)
					value = null;
				if (value == Alias)
					return;
				AliasValidator.Validate(value);
				// Alias must be unique among the other columns, compared case-insensitively.
				if (!string.IsNullOrEmpty(value) &&
				    Query.Columns.Any(p => p != Projection && string.Equals(p.Alias, value, StringComparison.InvariantCultureIgnoreCase)))
					throw new ArgumentException(string.Format(VQDResources.AliasIsBusy, value));
				Projection.Alias = value;
				RaisePropertyChanged(nameof(Alias));
			}
		}

		public bool AliasEnabled
		{
			// Only a listed, non-wildcard column can take an alias.
			get { return !(Expr is WildcardExpression) && Output; }
		}

		/// <summary>
		/// Case-insensitive map from aggregate names to kinds, used to recognise aggregate function
		/// calls and to check Total values.
		/// </summary>
		private static readonly IDictionary<string, TotalKind> Aggregates = new[]
		                                                                    {
			                                                                    TotalKind.Count,
			                                                                    TotalKind.Avg,
			                                                                    TotalKind.Sum,
			                                                                    TotalKind.Min,
			                                                                    TotalKind.Max,
			                                                                    TotalKind.StDev,
			                                                                    TotalKind.Var
		                                                                    }.ToDictionary(x => x.ToString(), x => x, StringComparer.OrdinalIgnoreCase);

		[SerializationIgnore]
		public bool IsGroupBy
		{
			get { return GetGroupByIndex() >= 0; }
		}

		public string Total
		{
			get
			{
				// Precedence: membership in GroupBy, then an aggregate function, otherwise
				// Expression. Returning kind.ToString() normalises the function name's casing.
				if (IsGroupBy)
				{
					return TotalKind.GroupBy.ToString();
				}
				{
					TotalKind kind;
					var agr = Expr as FunctionExpression;
					if (agr != null && Aggregates.TryGetValue(agr.FunctionName, out kind))
						return kind.ToString();
				}
				return TotalKind.Expression.ToString();
			}
			set
			{
				if (Total == value)
					return;
				SetTotal(value);
			}
		}

		private static bool IsAggregate(FunctionExpression fun)
		{
			return Aggregates.ContainsKey(fun.FunctionName);
		}

		private void SetTotal(string value)
		{
			// Leaving GroupBy first removes this field's group-by entry.
			if (Total == TotalKind.GroupBy.ToString())
			{
				if (GetGroupByIndex() >= 0)
					Query.GroupBy.RemoveAt(GetGroupByIndex());
			}
			TotalKind agrValue;
			if (Aggregates.TryGetValue(value, out agrValue))
			{
				// ORDER BY is adjusted while Expr still matches its entry.
				UpdateGroupBy(value);
				var fun = Expr as FunctionExpression;
				if (fun != null && IsAggregate(fun))
				{
					fun.FunctionName = value;
				}
				else
				{
					// For Count over a wildcard, the table owner is cleared so the wrapped
					// argument is an unqualified wildcard.
					if (string.Equals(value, TotalKind.Count.ToString(), StringComparison.OrdinalIgnoreCase) && Expr.NodeType == ExpressionType.Wildcard)
					{
						((WildcardExpression)Expr).Owner = new string[0];
					}
					// The Expr setter moves any matching group-by and order-by entries to the new
					// function.
					Expr = new FunctionExpression(value, new TupleExpression(Expr));
				}
			}
			else
			{
				UpdateGroupBy(string.Empty);
				var fun = Expr as FunctionExpression;
				if (fun != null && IsAggregate(fun))
				{
					// Unwraps the aggregate back to its argument.
					Expr = ((TupleExpression)fun.Arguments).Expressions[0];
				}
				if (value == TotalKind.GroupBy.ToString())
				{
					if (Expr != null)
					{
						UpdateMainTableGroupBy();
					}
				}
			}
			RaisePropertyChangedFor(() => Total);
			RaiseModelChanged();
		}

		/// <summary>
		/// Despite its name, edits ORDER BY: a sorted aggregate is renamed, or with an empty value
		/// unwrapped to its argument.
		/// </summary>
		private void UpdateGroupBy(string aggregatevalue)
		{
			var ordinalOrderBy = GetSortIndex();
			if (ordinalOrderBy >= 0)
			{
				if (ordinalOrderBy < Query.OrderBy.Count)
				{
					var fun = Query.OrderBy[ordinalOrderBy].By as FunctionExpression;
					if (fun != null && IsAggregate(fun))
					{
						if (string.IsNullOrEmpty(aggregatevalue))
						{
							Query.OrderBy[ordinalOrderBy].By = ((TupleExpression)fun.Arguments).Expressions[0];
							return;
						}
						fun.FunctionName = aggregatevalue;
					}
				}
			}
		}

		/// <summary>
		/// Turning one field into GroupBy adds every enabled, non-wildcard field whose total is
		/// Expression to GROUP BY. With an owner this covers its columns and its filter cells'
		/// columns; this field is among them, since its entry was removed and its aggregate
		/// unwrapped.
		/// </summary>
		private void UpdateMainTableGroupBy()
		{
			Action<QueryField> addOutputColumnToGroupByList = column =>
			                                                  {
			                                                      if (string.Equals(column.Total, TotalKind.Expression.ToString()))
			                                                      {
				                                                      if (column.IsEnabled)
				                                                      {
					                                                      if (!(column.Expr is WildcardExpression))
					                                                      {
						                                                      Query.GroupBy.Add(column.Expr);
					                                                      }
				                                                      }
			                                                      }
			                                                  };

			if (relationsViewModel == null)
			{
				addOutputColumnToGroupByList(this);
				return;
			}

			foreach (QueryField column in relationsViewModel.Columns)
			{
				addOutputColumnToGroupByList(column);
			}

			foreach (QueryField column in relationsViewModel.Filters.SelectMany(filter => filter.Cells).Select(c => c.Column))
			{
				addOutputColumnToGroupByList(column);
			}
		}

		/// <summary>
		/// A wildcard offers only Expression and Count; other expressions offer Expression, GroupBy
		/// and every aggregate name.
		/// </summary>
		public string[] Totals
		{
			get
			{
				var list = new List<string> { TotalKind.Expression.ToString() };
				if (ExpressionExtensions.HasWildcard(Expr))
				{
					list.Add(TotalKind.Count.ToString());
					return list.ToArray();
				}
				list.Add(TotalKind.GroupBy.ToString());
				return list.Union(Aggregates.Keys).ToArray();
			}
		}

		public bool SortEnabled
		{
			get { return IsEnabled && !(Expr is WildcardExpression); }
		}

		public string SortKind
		{
			get
			{
				// "Unsorted" when no ORDER BY entry matches, otherwise the direction name.
				int ordinal = GetSortIndex();
				if (ordinal < 0)
					return "Unsorted";
				var fieldByIndex = Query.OrderBy[ordinal];
				return fieldByIndex.Direction.ToString();
			}
			set
			{
				if (string.Equals(value, SortKind, StringComparison.OrdinalIgnoreCase))
					return;
				int ordinal = GetSortIndex();
				if (string.Equals(value, "unsorted", StringComparison.OrdinalIgnoreCase))
				{
					Query.OrderBy.RemoveAt(ordinal);
					RaisePropertyChanged(nameof(SortKind));
					RaiseModelChanged();
					return;
				}
				// Enum.Parse ignores case but throws on text that names no direction; a field not
				// yet sorted is appended as the last sort key.
				OrderByDirection orderByDirection = (OrderByDirection)Enum.Parse(typeof(OrderByDirection), value, true);

				if (ordinal >= 0)
					Query.OrderBy[ordinal].Direction = orderByDirection;
				else
					Query.OrderBy.Add(new OrderByItem(Expr, orderByDirection));

				RaisePropertyChangedFor(() => SortKind);
				RaiseModelChanged();
			}
		}

		public string SortKindLocalizedLabel
		{
			get
			{
				switch (SortKind)
				{
					case "Unsorted":
						return VQDResources.QueryField_SortUnsorted;
					// The None direction falls through to the ascending label; unknown values show
					// as raw text.
					case "None":
						break;
					case "Ascending":
						return VQDResources.QueryField_SortAsc;
					case "Descending":
						return VQDResources.QueryField_SortDesc;
					default:
						return SortKind;
				}

				return VQDResources.QueryField_SortAsc;
			}
		}

		public int SortOrder
		{
			// 1-based position in ORDER BY; 0 means not sorted.
			get
			{
				int ordinal = GetSortIndex();
				if (ordinal < 0)
					return 0;
				return ordinal + 1;
			}
			set
			{
				if (value < 0 || value > MaxSortOrder)
				{
					throw new ArgumentOutOfRangeException("Sort Order");
				}
				var ordinal = GetSortIndex();
				// Not yet sorted: 0 does nothing. With 2 entries, value 1 inserts at the front and
				// value 3 appends.
				if (ordinal < 0)
				{
					if (value == 0)
						return;
					var count = Query.OrderBy.Count;
					var orderByColumn = new OrderByItem(Expr, OrderByDirection.Ascending);
					if (count == 0 || value > count)
						Query.OrderBy.Add(orderByColumn);
					else
						Query.OrderBy.Insert(value - 1, orderByColumn);
				}
				else
				{
					if (value == 0)
					{
						Query.OrderBy.RemoveAt(ordinal);
					}
					else
					{
						OrderByItem orderByColumn = Query.OrderBy[ordinal];
						// An existing entry can only move within the current list, so MaxSortOrder
						// itself throws here.
						int index = value - 1;
						if (index >= Query.OrderBy.Count)
							throw new ArgumentOutOfRangeException("Sort Order");
						Query.OrderBy.RemoveAt(ordinal);
						Query.OrderBy.Insert(index, orderByColumn);
					}
				}
				RaisePropertyChangedFor(() => SortOrder);
				RaiseModelChanged();
			}
		}

		public int MaxSortOrder
		{
			// One past the end, so a field not yet sorted can be appended as the last key.
			get
			{
				var count = Query.OrderBy.Count;
				return count + 1;
			}
		}

		/// <summary>
		/// First ORDER BY entry whose expression Equals Expr; GetGroupByIndex matches the same way.
		/// </summary>
		private int GetSortIndex()
		{
			return Query.OrderBy.FindIndex(x => Equals(x.By, Expr));
		}

		private int GetGroupByIndex()
		{
			return Query.GroupBy.FindIndex(x => Equals(x, Expr));
		}

		private int GetOrdinalByExpression()
		{
			return Query.Columns.FindIndex(x => Equals(x, Projection));
		}

		/// <summary>
		/// Removes the first matching group-by, order-by and column entry. Raises no notification.
		/// </summary>
		public void Remove()
		{
			int ordinal = GetGroupByIndex();

			if (ordinal >= 0)
			{
				Query.GroupBy.RemoveAt(ordinal);
			}

			ordinal = GetSortIndex();
			if (ordinal >= 0)
			{
				Query.OrderBy.RemoveAt(ordinal);
			}

			ordinal = GetOrdinalByExpression();
			if (ordinal >= 0)
			{
				Query.Columns.RemoveAt(ordinal);
			}
		}

		public event Action ModelChanged
		{
			// Lock-free subscribe: combine with a snapshot and retry the CompareExchange if
			// another thread swapped the delegate meanwhile. Remove works the same way.
			add
			{
				Action handler = modelChanged;
				Action newHandler;
				do
				{
					newHandler = handler;
					Action occurrence = (Action)Delegate.Combine(newHandler, value);
					handler = Interlocked.CompareExchange(ref modelChanged, occurrence, newHandler);
				} while (handler != newHandler);
			}
			remove
			{
				Action handler = modelChanged;
				Action newHandler;
				do
				{
					newHandler = handler;
					Action occurrence = (Action)Delegate.Remove(newHandler, value);
					handler = Interlocked.CompareExchange(ref modelChanged, occurrence, newHandler);
				} while (handler != newHandler);
			}
		}

		private void RaiseModelChanged()
		{
			modelChanged?.Invoke();
		}
	}
}
