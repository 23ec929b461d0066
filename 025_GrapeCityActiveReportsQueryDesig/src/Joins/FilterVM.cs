/*
 * Keeps a grid of filter conditions in step with the WHERE and HAVING clauses of a SelectQuery.
 * FilterRowCollection first splits the query's existing conditions into rows of FilterCells, with
 * one cell per column in every row. After that, each change in a row's blankness rebuilds Where
 * and Having from the grid: the conditions in one column are or-ed across rows, and the columns
 * are and-ed together. Each FilterCell decides whether its condition belongs in Where or Having,
 * and rebuilds it when its column's expression or total changes.
 */
using System;

using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
	/// <summary>
	/// Holds one column's condition within a row. Expresion is the whole condition including the
	/// column, such as Price &gt; 5, while Filter shows only the part after the column, such as
	/// &gt; 5.
	/// </summary>
	internal sealed class FilterCell : ObservableObject, IDisposable
	{
		private SqlExpression expr;
		/// <summary>
		/// Shared with the owning row; returns true when any column of the query groups.
		/// </summary>
		private readonly Func<bool> isGroupBy;
		private readonly IDisposable subs;
		private bool enabled = true;
		private QueryField column;

		public FilterCell(QueryField column, SqlExpression expression, Func<bool> isGroupBy)
		{
			if (column == null)
				throw new ArgumentNullException("column");
			if (isGroupBy == null)
				throw new ArgumentNullException("isGroupBy");

			Column = column;
			expr = expression;
			this.isGroupBy = isGroupBy;

			// These subscriptions keep the condition attached to the column as it is edited, so
			// Dispose must be called to detach them.
			subs = DisposableCollection.From(
				column.Listen(c => c.Expression, UpdateFilterOnColumnExprChange),
				column.Listen(c => c.Total, UpdateFilterOnAggregateFunctionChange)
				);
		}

		public void Dispose()
		{
			subs.Dispose();
		}

		[SerializationIgnore]
		public QueryField Column
		{
			get { return column; }
			private set { column = value; }
		}

		[SerializationIgnore]
		public SqlExpression Expresion
		{
			get { return expr; }
			set
			{
				// Skipping equal values avoids a change notification, which the row would
				// otherwise turn into a full filter rebuild.
				if (Equals(value, expr))
					return;
				expr = value;
				RaisePropertyChangedFor(() => Expresion);
			}
		}

		[SerializationIgnore]
		public bool InHaving
		{
			// An aggregate column always filters in HAVING, and a total set to Where forces WHERE.
			// Otherwise the condition goes to HAVING whenever any column groups.
			get
			{
				if (ExpressionExtensions.HasAggregate(Column.Expr))
					return true;
				if (Column.Total == GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels.TotalKind.Where.ToString())
					return false;
				return isGroupBy();
			}
		}

		public bool IsEnabled
		{
			// A disabled column, or one whose expression is a wildcard, cannot carry a filter.
			get { return enabled && Column.IsEnabled && !(Column.Expr is WildcardExpression); }
			set
			{
				if (value == enabled)
					return;
				enabled = value;
				RaisePropertyChangedFor(() => IsEnabled);
			}
		}

		public string Filter
		{
			get { return Expresion == null ? string.Empty : FormatFilter(Expresion); }
			set
			{
				// The text is trimmed and then compared to the current text ignoring case, so
				// typing the same condition again does not reparse it.
				value = (value ?? "").Trim();
				if (string.Equals(value, Filter, StringComparison.InvariantCultureIgnoreCase))
					return;
				if (string.IsNullOrEmpty(value))
				{
					Expresion = null;
					return;
				}

				// The column text is put in front of each and-ed part. Trace for "> 5 and < 10" on
				// Price: the words >, 5, and, <, 10 give the parts "> 5 " and "< 10 ", which join
				// as "Price > 5  and Price < 10 " before parsing.
				string columnName = Column.Expr.Format(SqlDialect.MsSql);
				List<string> ands = new List<string>();
				StringBuilder builder = new StringBuilder();
				// Set by "between" so that the next "and" stays inside the between part instead of
				// splitting it; for example, "between 1 and 5" stays one part.
				int initial = 0;
				foreach (string part in value.Split(' '))
				{
					if (part.ToLower() == "between")
						initial = 1;
					if (part.ToLower() == "and")
					{
						if (initial == 0)
						{
							ands.Add(builder.ToString());
							builder.Length = 0;
							continue;
						}
						else if (initial == 1)
							initial = 0;

					}
					builder.Append(part + " ");
				}

				ands.Add(builder.ToString());

				string[] names = ands.Select(s => columnName + " " + s).ToArray();

				string joint = string.Join(" and ", names);
				Expresion = SqlExpression.Parse(joint, SqlDialect.MsSql);
			}
		}

		private void UpdateFilterOnColumnExprChange()
		{
			// Only an existing condition is carried over to the new column expression.
			if (Expresion == null)
				return;

			// Filter still formats the old condition, so only its operator part is put after the
			// new column text; a column with a wildcard drops the condition instead.
			Expresion = ExpressionExtensions.HasWildcard(Column.Expr) ? null :
				SqlExpression.Parse(Column.Expr.Format(SqlDialect.MsSql) + " " + Filter, GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.SqlDialect.MsSql);
		}

		private void UpdateFilterOnAggregateFunctionChange()
		{
			UpdateFilterOnColumnExprChange();
			// A total change can move the cell between Where and Having, so InHaving is announced
			// as well.
			RaisePropertyChangedFor(() => InHaving);
		}

		static internal string FormatFilter(SqlExpression expression)
		{
			// Returns the condition without its column operand. A binary condition gives its
			// operator and right side, a unary one gives only its operator, a between fills the
			// format with its bounds, and anything else is formatted whole.
			BinaryExpression binExpr = expression as BinaryExpression;
			string opName;
			if (binExpr != null && Operators.TryGetValue(binExpr.NodeType, out opName))
			{
				return opName + binExpr.Right.Format(SqlDialect.MsSql);
			}

			if (expression is UnaryExpression && Operators.TryGetValue(expression.NodeType, out opName))
				return opName;

			BetweenExpression betweenExpression = expression as BetweenExpression;
			if (betweenExpression != null)
				return string.Format(Operators[expression.NodeType], betweenExpression.From.Format(SqlDialect.MsSql), betweenExpression.To.Format(SqlDialect.MsSql));

			return expression.Format(SqlDialect.MsSql);
		}

		static internal bool IsOperator(ExpressionType type)
		{
			return Operators.ContainsKey(type);
		}

		/// <summary>
		/// Lists the operator text for each node type a cell can show. The between entries are
		/// format strings with slots for the lower and upper bound. IsOperator uses this table to
		/// decide which conditions can go into a cell.
		/// </summary>
		static private readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
		{
			{ExpressionType.IsNull, "is null"},
			{ExpressionType.IsNotNull, "is not null"},
			{ExpressionType.In, "in "},
			{ExpressionType.NotIn, "not in "},
			{ExpressionType.Like, "like "},
			{ExpressionType.NotLike, "not like "},
			{ExpressionType.GreaterThan, "> "},
			{ExpressionType.LessThan, "< "},
			{ExpressionType.Equal, "= "},
			{ExpressionType.NotEqual, "<> "},
			{ExpressionType.GreaterThanOrEqual, ">= "},
			{ExpressionType.LessThanOrEqual, "<= "},
			{ExpressionType.Between, "between {0} and {1}"},
			{ExpressionType.NotBetween, "not between {0} and {1}"},
		};
	}

	/// <summary>
	/// Holds one row of cells, one per column of the shared collection. The Added and Removed
	/// handlers keep the cells matched to the columns.
	/// </summary>
	internal sealed class FilterRow : ObservableObject, IDisposable
	{
		private readonly IDisposable subs;
		private readonly Func<bool> isGroupBy;
		private string label;
		private ObservableList<FilterCell> cells;

		public FilterRow(string label, ColumnCollection columns)
		{
			if (columns == null)
				throw new ArgumentNullException("columns");
			Label = label;

			Cells = new ObservableList<FilterCell>();
			// Evaluated on each call, so every cell sees the current grouping state of all
			// columns.
			isGroupBy =
				() => columns.Any(c => c.IsGroupBy);
			foreach (QueryField column in columns)
				AddCell(column);
			columns.Added += c => AddCell(c);
			columns.Removed += c => RemoveCell(c);

			// Each cell's Expresion and InHaving changes are turned into an IsBlank notification,
			// which FilterRowCollection listens to; the second delegate disposes a cell.
			subs = Cells.ObserveList(
				(cell, i) => DisposableCollection.From(
					cell.Listen(c => c.Expresion, cell_ => OnExpressionChange(cell_)),
					cell.Listen(c => c.InHaving, cell_ => OnExpressionChange(cell_))
				),
				cell => cell.Dispose()
			);
		}

		public void Dispose()
		{
			subs.Dispose();
			foreach (FilterCell cell in Cells)
				cell.Dispose();
		}

		[SerializationIgnore]
		public bool IsBlank
		{
			get
			{
				// Also true for a row with no cells.
				return Cells.All(c => c.Expresion == null);
			}
		}

		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public ObservableList<FilterCell> Cells
		{
			get { return cells; }
			private set { cells = value; }
		}

		private void AddCell(QueryField column)
		{
			if (column == null)
				throw new ArgumentNullException("column");

			Cells.Add(new FilterCell(column, null, isGroupBy));
		}

		private void RemoveCell(QueryField column)
		{
			if (column == null)
				throw new ArgumentNullException("column");

			// Removing the only filled cell can blank the row, so IsBlank is announced.
			CollectionExtensions.Remove(Cells, c => c.Column == column);
			RaisePropertyChangedFor(() => IsBlank);
		}

		private void OnExpressionChange(FilterCell cell)
		{
			RaisePropertyChangedFor(() => IsBlank);
		}
	}

	/// <summary>
	/// Presents the filter rows as a list and writes the grid back to the query's Where and Having.
	/// </summary>
	internal sealed class FilterRowCollection : ObservableObject, IItemCollection<FilterRow>, IDisposable
	{
		private readonly SelectQuery query;
		private readonly ColumnCollection columns;
		private readonly IDisposable subs;
		private ObservableList<FilterRow> rows;

		public FilterRowCollection(SelectQuery query, ColumnCollection columns)
		{
			if (query == null)
				throw new ArgumentNullException("query");
			if (columns == null)
				throw new ArgumentNullException("columns");

			this.query = query;
			this.columns = columns;

			Rows = new ObservableList<FilterRow>();
			// The query is split into rows before Rows is observed. An empty row is then added
			// after those rows to take new input.
			ReceiveQuery(query, columns);

			AddRow();
			UpdateRowNames();

			subs = Rows.ObserveList(OnRowInsert);

			columns.Added += OnColumnAdd;
		}

		public void Dispose()
		{
			subs.Dispose();
		}

		[SerializationIgnore]
		public ObservableList<FilterRow> Rows
		{
			get { return rows; }
			private set { rows = value; }
		}

		public IEnumerator<FilterRow> GetEnumerator()
		{
			return Rows.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count
		{
			get { return Rows.Count; }
		}

		public FilterRow this[int index]
		{
			get { return Rows[index]; }
		}

		private class FilterContext
		{
			/// <summary>
			/// Counts the conditions placed in each column, which is also the row index where that
			/// column's next condition goes.
			/// </summary>
			public readonly IDictionary<QueryField, int> ColFilters = new Dictionary<QueryField, int>();
			private readonly IDictionary<SqlExpression, IList<QueryField>> map = new Dictionary<SqlExpression, IList<QueryField>>();
			/// <summary>
			/// Set when a NOT was rewritten, so that Where and Having are rebuilt from the cells
			/// after the query has been split.
			/// </summary>
			public bool UpdateFilters;

			public FilterContext(IEnumerable<QueryField> columns)
			{
				foreach (QueryField column in columns)
					Register(column);
			}

			public void Register(QueryField column)
			{
				ColFilters[column] = 0;
				if (column.Expr != null)
				{
					IList<QueryField> list;
					if (!map.TryGetValue(column.Expr, out list))
					{
						list = new List<QueryField>();
						map[column.Expr] = list;
					}
					list.Add(column);
				}
			}

			/// <summary>
			/// When free is false, returns the first column with this expression; when free is
			/// true, returns the first of those columns that has no condition yet. Returns null
			/// when nothing matches.
			/// </summary>
			public QueryField FindColumn(SqlExpression expression, bool free)
			{
				IList<QueryField> cols;
				if (map.TryGetValue(expression, out cols))
				{
					if (!free)
						return cols.FirstOrDefault();
					// else return first unused column
					return cols.FirstOrDefault(c => ColFilters[c] == 0);
				}
				return null;
			}
		}

		private void ReceiveQuery(SelectQuery query, IEnumerable<QueryField> columns)
		{
			FilterContext ctx = new FilterContext(columns);
			// Both clauses start with And as the parent, so their top-level conditions are treated
			// as and-ed.
			DecomposeFilter(ctx, query.Where, ExpressionType.And);
			DecomposeFilter(ctx, query.Having, ExpressionType.And);

			if (ctx.UpdateFilters)
				GenerateFilters();
		}

		private void DecomposeFilter(FilterContext ctx, SqlExpression filter, ExpressionType parentType)
		{
			if (filter == null)
				return;
			// The children of an And or an Or are given that node type as their parent. For
			// example, in (A or B) and C, A and B get Or while C gets And.
			if (filter.NodeType == ExpressionType.And || filter.NodeType == ExpressionType.Or)
			{
				BinaryExpression binExpr = (BinaryExpression)filter;
				DecomposeFilter(ctx, binExpr.Left, filter.NodeType);
				DecomposeFilter(ctx, binExpr.Right, filter.NodeType);
				return;
			}
			if (filter.NodeType == ExpressionType.Not)
			{
				// update filters is instrumental for exclusive row generation
				// when user selects from combo boxes, it is wanted, but when there is query from another proc
				// indices doesn't matter, so we update/overwrite them after query receival
				UnaryExpression notExpr = (UnaryExpression)filter;
				ctx.UpdateFilters = true;
				// The negation is removed by inverting the operand, which is then split with the
				// same parent.
				SqlExpression expression = ExpressionExtensions.InvertCondition(notExpr.Operand);
				DecomposeFilter(ctx, expression, parentType);
				return;
			}
			if (filter is BinaryExpression && FilterCell.IsOperator(filter.NodeType))
			{
				BinaryExpression binExpr = (BinaryExpression)filter;
				DecomposeIndividualCondition(ctx, binExpr.Left, filter, parentType);
				return;
			}
			if (filter is UnaryExpression && FilterCell.IsOperator(filter.NodeType))
			{
				UnaryExpression unaryExpr = (UnaryExpression)filter;
				DecomposeIndividualCondition(ctx, unaryExpr.Operand, filter, parentType);
				return;
			}
			if (filter is BetweenExpression)
			{
				BetweenExpression between = (BetweenExpression)filter;
				DecomposeIndividualCondition(ctx, between.Expression, filter, parentType);
				return;
			}
			// Anything else, such as a bare column, is not a condition and is rejected.
			throw new InvalidOperationException(Resources.CommonResources.ExpressionOfNonBooleanType);
		}

		// algorithm:
		// foreach and-ed condition:
		// - find column: 
		// - if exists and parent is And, find column that is not used yet. If found, add here, else to next row
		// - if exists and parent is Or: find first unused column, if exists, add there, else in next row
		// - if doesn't exists, add column and condition in a new row
		private void DecomposeIndividualCondition(FilterContext ctx, SqlExpression colExpr, SqlExpression expression, ExpressionType parentType)
		{
			// Trace for Price = 1 or Price = 2: the first condition goes to Price in row 0 and the
			// second to Price in row 1. Trace for Price > 5 and Price < 10: the second condition
			// finds no free Price column, so a new Price column is added and the condition goes
			// into row 0.
			QueryField col = ctx.FindColumn(colExpr, parentType == ExpressionType.And);
			if (col == null)
				col = AddAndRegister(ctx, colExpr);
			else if (parentType == ExpressionType.And && ctx.ColFilters[col] > 0)
				col = AddAndRegister(ctx, colExpr);
			FilterRow row;
			// A column's condition count picks its row, and a row is added when the count reaches
			// the number of rows.
			if (Rows.Count == 0 || ctx.ColFilters[col] >= Rows.Count)
				row = AddRow();
			else
				row = Rows[ctx.ColFilters[col]];
			// The row already has a cell for the new column, because the row's Added handler adds
			// one.
			int index = row.Cells.FindIndex(c => c.Column == col);
			row.Cells[index].Expresion = expression;
			ctx.ColFilters[col]++;
		}

		private QueryField AddAndRegister(FilterContext ctx, SqlExpression expression)
		{
			QueryField column = columns.AddColumn(expression);
			if (ctx != null)
				ctx.Register(column);
			return column;
		}

		private FilterRow AddRow()
		{
			FilterRow row = new FilterRow(Rows.Count == 0 ? Resources.VQDResources.LabelWhereFilter : Resources.VQDResources.LabelOrFilter, columns);
			Rows.Add(row);
			return row;
		}

		private void UpdateRowNames()
		{
			// Relabels the rows and disables each cell whose cell above in the same column is
			// empty. As a result, a column's or-ed conditions fill the rows from the top down.
			for (int i = 0; i < Rows.Count; i++)
			{
				FilterRow row = Rows[i];
				row.Label = i == 0 ? Resources.VQDResources.LabelWhereFilter : Resources.VQDResources.LabelOrFilter;
				for (int j = 0; j < row.Cells.Count; j++)
				{
					FilterCell cell = row.Cells[j];
					cell.IsEnabled = true;
					if (i > 0 && IndexValid(Rows[i - 1].Cells, j) && Rows[i - 1].Cells[j].Expresion == null)
					{
						cell.IsEnabled = false;
					}
				}
			}
		}

		private bool IndexValid(ObservableList<FilterCell> cells, int index)
		{
			return index >= 0 && index < cells.Count;
		}

		private void GenerateFilters()
		{
			if (Count == 0)
				return;
			// The column count is taken from the first row. Example: Price holds > 5 and < 1 in
			// two rows and Qty holds = 3 in row 0, which gives Where (Price > 5 or Price < 1) and
			// Qty = 3.
			int columns = Rows[0].Cells.Count;

			query.Where = ExpressionExtensions.And(Enumerable.Range(0, columns).Select(CreateAndFilterFromColumn));
			query.Having = ExpressionExtensions.And(Enumerable.Range(0, columns).Select(CreateHavingFromColumn));
		}

		private SqlExpression CreateFilterFromColumn(int column, bool having)
		{
			return ExpressionExtensions.Or(
				Rows
				.Select(
					row =>
					{
						// Rows that have no cell at this index are skipped.
						if (!IndexValid(row.Cells, column))
							return null;
						return row.Cells[column];
					}
				)
				.Where(cell => cell != null && cell.Expresion != null && cell.InHaving == having)
				.Select(cell => cell.Expresion)
			);
		}

		// recalc and update on empty row first insertion, 
		// when leading row is emptied out and removed, or there are no filters left, update all (work around rows)
		// listening to blankness of each row is enough 
		private IDisposable OnRowInsert(FilterRow row, int i)
		{
			// Each change rebuilds the query. When the last row gets a condition, an empty row is
			// added after it; when any other row becomes blank, it is removed.
			return row.Listen(x => x.IsBlank, r =>
				{
					GenerateFilters();
					bool leading = row == Rows[Rows.Count - 1];
					bool blank = r.IsBlank;
					if (leading && !blank)
						AddRow();
					if (!leading && blank)
						Rows.Remove(r);
					UpdateRowNames();
					RaisePropertyChangedFor(() => Rows);
				}
			);
		}

		private void OnColumnAdd(QueryField a)
		{
			// The new column's cells need their enabled state set from the cells above them.
			UpdateRowNames();
		}

		private SqlExpression CreateAndFilterFromColumn(int column)
		{
			return CreateFilterFromColumn(column, false);
		}

		private SqlExpression CreateHavingFromColumn(int column)
		{
			return CreateFilterFromColumn(column, true);
		}
	}
}
