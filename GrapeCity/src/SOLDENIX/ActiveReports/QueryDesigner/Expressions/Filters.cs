/*
 * Presents a query's WHERE and HAVING as a grid. Each FilterRow holds one FilterCell per
 * projection column, the first row is labelled as the where row and the later rows as or rows.
 * FilterCollection2 reads the query's existing filters into cells, then appends a blank row. Any
 * cell change reaches it as a row's IsBlank notification. It then rewrites the query as the AND,
 * over columns, of the OR of that column's cells down the rows. It also keeps exactly one trailing
 * blank row and disables cells whose cell above in the same column is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class FilterRow: ObservableBase, IDisposable
	{
		private readonly IDisposable _subscriptions;
		private readonly Func<bool> _isGroupBy;

		public FilterRow(string label, ProjectionList columns)
		{
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}
			Label = label;
			Cells = new ObservableList<FilterCell>();
			// Evaluated on each call against the current columns, and shared by every cell in the
			// row.
			var isGroupBy = new Func<bool>(() => columns.Any(c => c.IsGroupBy));
			_isGroupBy = isGroupBy;
			foreach (var c in columns)
			{
				AddCell(c);
			}
			columns.Added += c => AddCell(c);
			columns.Removed += c => RemoveCell(c);
			// Each cell's Expresion and InHaving changes are forwarded as IsBlank, which is the
			// only signal FilterCollection2 uses to rebuild WHERE and HAVING. An InHaving change
			// therefore moves a condition between the two clauses. A callback that disposes a cell
			// is also passed.
			_subscriptions = ObservableHelper.ObserveList(Cells, (cell, i) => Disposables2.From(new IDisposable[]
			{
				ObservableHelper.Listen(cell, _ => _.Expresion, OnCellFilterChanged),
				ObservableHelper.Listen(cell, _ => _.InHaving, OnCellFilterChanged)
			}), cell => cell.Dispose());
		}

		public void Dispose()
		{
			_subscriptions.Dispose();
			foreach (var cell in Cells)
			{
				cell.Dispose();
			}
		}
        [JsonIgnore]
		public bool IsBlank
		{
            // Also true for a row with no cells.
            get { return Cells.All(c => c.Expresion == null); }
		}
        public string Label { get; set; }
        public ObservableList<FilterCell> Cells { get; private set; }

        private void AddCell(QueryFieldViewModel column)
		{
			if (column == null)
			{
				throw new ArgumentNullException("column");
			}
			Cells.Add(new FilterCell(column, null, _isGroupBy));
		}

		private void RemoveCell(QueryFieldViewModel column)
		{
			if (column == null)
			{
				throw new ArgumentNullException("column");
			}
            SequenceExtensions.Remove(Cells, c => c.Column == column);
			// The removed cell may have held the row's only condition.
			RaisePropertyChanged(() => IsBlank);
		}
        private void OnCellFilterChanged(FilterCell cell)
		{
			RaisePropertyChanged(() => IsBlank);
		}
	}

	internal sealed class FilterCollection2 : ObservableBase, IItemCollection<FilterRow>, IDisposable
	{
        private readonly SelectQuery _query;
		private readonly ProjectionList _columns;
		private readonly IDisposable _subscriptions;

		public FilterCollection2(SelectQuery query, ProjectionList columns)
		{
			if (query == null)
			{
				throw new ArgumentNullException("query");
			}
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			_query = query;
			_columns = columns;
			Rows = new ObservableList<FilterRow>();
			Init(query, columns);
			// Init may already have created rows. This adds the blank row that the user types new
			// conditions into.
			AddRow();
			UpdateCells();
			_subscriptions = ObservableHelper.ObserveList(Rows, (row, i) => ObservableHelper.Listen(row, _ => _.IsBlank, _ =>
				{
					UpdateFilters();

					// True when the row that changed is the last row.
					var isLastRowBlank = row == Rows[Rows.Count - 1];
					var isRowBlank = _.IsBlank;

					// The last row gaining a condition appends a fresh blank row. A middle row
					// becoming empty is removed, so blank rows never pile up between filled ones.
					if (isLastRowBlank && !isRowBlank)
					{
						AddRow();
					}
					else if (!isLastRowBlank && isRowBlank)
					{
						Rows.Remove(_);
					}

					UpdateCells();
					RaisePropertyChanged(() => Rows);
				}));
			// A new column brings new cells, and their enabled state depends on the row above.
			columns.Added += _ => UpdateCells();
		}

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        #region Rows

        [JsonIgnore]
        public ObservableList<FilterRow> Rows { get; private set; }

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

		#endregion

		#region Read expressions

		/// <summary>
		/// Where and Having share one context, so column counters carry over from WHERE into
		/// HAVING. Top-level conditions are treated as ANDed.
		/// </summary>
		private void Init(SelectQuery query, IEnumerable<QueryFieldViewModel> columns)
		{
			var ctx = new ReadingContext(columns);

			Init(ctx, query.Where, ExpressionType.And);
			Init(ctx, query.Having, ExpressionType.And);

            // Set when a NOT was rewritten, so the query is regenerated in the form the grid
            // shows.
            if (ctx.UpdateFilters)
			{
				UpdateFilters();
			}
		}

		private void Init(ReadingContext ctx, SqlExpression filter, ExpressionType parentType)
		{
			if (filter == null)
			{
				return;
			}

			switch (filter.NodeType)
			{
				case ExpressionType.And:
				case ExpressionType.Or:
					{
						var binary = (BinaryExpression)filter;
						// The node type is passed down so that each leaf knows whether it is ANDed
						// or ORed with its siblings.
						Init(ctx, binary.Left, filter.NodeType);
						Init(ctx, binary.Right, filter.NodeType);
						return;
					}

				case ExpressionType.Not:
					var not = (UnaryExpression2)filter;
					ctx.UpdateFilters = true;
					// special case: expression = NOT (column cond) -> update as: column NOT cond
                    var invertedCondition = ExpressionExtensions2.InvertCondition(not.Operand);
					Init(ctx, invertedCondition, parentType);
					return;
			}

			if (filter is BinaryExpression && FilterCell.IsFilter(filter.NodeType))
			{
				var ex = (BinaryExpression)filter;
				// The column is the left operand of a comparison, the operand of a unary test and
				// the tested expression of a between.
				InsertCell(ctx, ex.Left, filter, parentType);
				return;
			}
			if (filter is UnaryExpression2 && FilterCell.IsFilter(filter.NodeType))
			{
				var ex = (UnaryExpression2)filter;
				InsertCell(ctx, ex.Operand, filter, parentType);
				return;
			}
			if (filter is BetweenExpression)
			{
				var ex = (BetweenExpression)filter;
				InsertCell(ctx, ex.Expression, filter, parentType);
				return;
			}

			// Any other node cannot be shown as a column condition.
			throw new InvalidOperationException(CommonResources.ExpressionOfNonBooleanType);
		}

		private void InsertCell(ReadingContext ctx, SqlExpression colExpr, SqlExpression expression, ExpressionType parentType)
        {
			// Under AND only a column with no condition yet qualifies. For "A > 1 AND A < 5", the
			// second condition finds no free A and gets a duplicate A column, so both sit in row
			// 0.
			var col = ctx.FindColumn(colExpr, parentType == ExpressionType.And);

            if (col == null)
			{
                col = AddColumn(ctx, colExpr);
			}
			else if (parentType == ExpressionType.And && ctx.ColFilters[col] > 0)
            {
                col = AddColumn(ctx, colExpr);
            }

            FilterRow row;
			// A column's nth condition goes to row n. Under OR, "A > 1 OR A < 0" puts A > 1 in row
			// 0 and A < 0 in a new row 1. Counters grow by one per insert, so they never exceed
			// Rows.Count by more than the single row added here.
			if (Rows.Count == 0 || ctx.ColFilters[col] >= Rows.Count)
			{
				row = AddRow();
			}
			else
			{
				row = Rows[ctx.ColFilters[col]];
			}
			// The row must already hold a cell for col, since FilterRow adds one for each column
			// it is told about.
			var cellIndex = SequenceExtensions.FindIndex(row.Cells, c => c.Column == col);
			row.Cells[cellIndex].Expresion = expression;
			ctx.ColFilters[col]++;
		}

        private QueryFieldViewModel AddColumn(ReadingContext ctx, SqlExpression expression)
        {
            var col = _columns.AddColumn(expression);
            if (ctx != null)
                ctx.Register(col);
            return col;
        }
		#endregion

		#region Rows manipulation

		private FilterRow AddRow()
		{
            // The label is chosen before the add, so only the first row gets the where label.
            string lbl = Count == 0 ? VQDResources.LabelWhereFilter : VQDResources.LabelOrFilter;
			var row = new FilterRow(lbl, _columns);
            Rows.Add(row);
			return row;
		}

		private void UpdateCells()
		{
			for (int r = 0; r < Rows.Count; r++)
			{
				var row = Rows[r];
				row.Label = r == 0 ? VQDResources.LabelWhereFilter : VQDResources.LabelOrFilter;
				for (int i = 0; i < row.Cells.Count; i++)
				{
					var cell = row.Cells[i];
					cell.IsEnabled = true;
					// Row 1 of column A is disabled while row 0 of column A is empty, so the OR
					// alternatives of a column fill from the top down.
					if (r > 0 && IsValidCellIndex(Rows[r - 1].Cells, i) && Rows[r - 1].Cells[i].Expresion == null)
					{
						cell.IsEnabled = false;
					}
				}
			}
		}

	    private bool IsValidCellIndex(ObservableList<FilterCell> cells, int index)
	    {
            return index >= 0 && index < cells.Count;
	    }

		private void UpdateFilters()
		{
            if (Count == 0)
            {
                return;
            }
			// The column count is taken from the first row. GetColumnFilter skips rows that are
			// shorter.
			var cols = Rows[0].Cells.Count;
            var colsFilters = Enumerable.Range(0, cols).Select(column => GetColumnFilter(column, false));
            var havingFilters = Enumerable.Range(0, cols).Select(column => GetColumnFilter(column, true));

            // For cells A>1 and A<0 in column A and B=2 in column B, WHERE becomes the AND of (A>1
            // OR A<0) and B=2.
            _query.Where = ExpressionExtensions2.And(colsFilters);
            _query.Having = ExpressionExtensions2.And(havingFilters);

		}

		private SqlExpression GetColumnFilter(int column, bool having)
		{
            var cells = from row in Rows
				let cell = IsValidCellIndex(row.Cells, column) ? row.Cells[column] : null
				where cell != null && cell.Expresion != null && cell.InHaving == having
				select cell;
			var exprs = from cell in cells
                        select cell.Expresion;
            return ExpressionExtensions2.Or(exprs);
		}

		#endregion

		private class ReadingContext
		{
			/// <summary>
			/// ColFilters counts the conditions placed so far per column. _colsByExpr lists the
			/// columns sharing each expression, found through the dictionary's key equality on
			/// SqlExpression.
			/// </summary>
			public readonly IDictionary<QueryFieldViewModel, int> ColFilters = new Dictionary<QueryFieldViewModel, int>();
			private readonly IDictionary<SqlExpression, IList<QueryFieldViewModel>> _colsByExpr = new Dictionary<SqlExpression, IList<QueryFieldViewModel>>();
			public bool UpdateFilters;

			public ReadingContext(IEnumerable<QueryFieldViewModel> columns)
			{
				foreach (var col in columns)
				{
					Register(col);
				}
			}

			public void Register(QueryFieldViewModel column)
			{
			    // A column added during reading starts with no conditions, so FindColumn can
			    // return it as free.
			    ColFilters[column] = 0;
				if (column.Expr != null)
				{
					IList<QueryFieldViewModel> cols;
					if (!_colsByExpr.TryGetValue(column.Expr, out cols))
					{
						cols = new List<QueryFieldViewModel>();
						_colsByExpr[column.Expr] = cols;
					}
					cols.Add(column);
				}
			}
            public QueryFieldViewModel FindColumn(SqlExpression expression, bool free)
			{
				IList<QueryFieldViewModel> cols;
                if (!_colsByExpr.TryGetValue(expression, out cols))
				{
					return null;
				}
				if (!free)
				{
					return cols.FirstOrDefault();
				}
				// When free is true, returns only a column that has no condition yet, or null.
				return cols.FirstOrDefault(c => ColFilters[c] == 0);
			}
		}
	}

}
