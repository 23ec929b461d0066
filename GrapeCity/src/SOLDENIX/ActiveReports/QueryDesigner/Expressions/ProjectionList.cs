/*
 * Keeps the editable list of output rows for a SELECT query in step with the query's column list
 * and schema. The constructor builds one row per existing query column, then adds rows for GROUP
 * BY and ORDER BY expressions that no row already shows, and pads the list with blank rows. Later
 * additions fill the first blank row and keep a blank row at the end. Column aliases are made
 * unique against the names already produced by the rows and by any `*` columns. Added, Inserted
 * and Removed let listeners follow each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    sealed class ProjectionList : IItemCollection<QueryFieldViewModel>
    {
        /// <summary>
        /// Holds the rows in display order; rows whose Projection is null are blank slots waiting
        /// to be filled.
        /// </summary>
        private readonly List<QueryFieldViewModel> _list = new List<QueryFieldViewModel>();

        /// <summary>
        /// Minimum number of rows the list holds after construction or removal.
        /// </summary>
        private const int BlankCount = 4;
        private readonly SelectQuery _query;
        private readonly DataSchema _schema;
        private readonly QueryEditorModel _owner;

        public event Action<QueryFieldViewModel> Added;
        public event Action<QueryFieldViewModel> Inserted;
        public event Action<QueryFieldViewModel> Removed;

        public ProjectionList(SelectQuery query, DataSchema schema, QueryEditorModel owner)
        {
            _query = query;
            _schema = schema;
            _owner = owner;

            // Each existing query column becomes a row, in query order, before any blank rows
            // exist.
            foreach (var column in query.Columns)
            {
                this.AddProjection(column);
            }

            // No blank row exists yet here, so each missing expression is appended as a new row
            // rather than filling a slot.
            foreach (var expression in query.GroupBy)
            {
                this.AddColumnIfNotExist(expression);
            }

            foreach (var expression in query.OrderBy)
            {
                this.AddColumnIfNotExist(expression.By);
            }

            // With no columns this yields three blank rows, and the line after it adds a fourth,
            // so a fresh list has at least four rows and ends with a blank one.
            while (this._list.Count < BlankCount - 1)
            {
                // Pad the list with blank rows
                AddProjection(null);
            }

            // Add empty row
            AddProjection(null);
        }

        #region Constructor Overload

        /// <summary>
        /// Builds the list with a null owner, which is passed on to every row's view model.
        /// </summary>
        public ProjectionList(SelectQuery query, DataSchema schema) : this(query, schema, null)
        {
        }

        #endregion

        #region IEnumerable<QueryFieldViewModel> Members

        public IEnumerator<QueryFieldViewModel> GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region IReadOnlyList<QueryFieldViewModel> Members

        public int Count => this._list.Count;

        public QueryFieldViewModel this[int index] => this._list[index];

        #endregion

        /// <summary>
        /// Throws ArgumentNullException when tableName is null or empty. If the query names that
        /// table under an alias, the alias replaces the table name and the schema is dropped. An
        /// empty column name, or one equal to resource 26006, produces a `*` expression instead of
        /// a column reference.
        /// </summary>
        public QueryFieldViewModel Add(string schemaName, string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException(StringResolver.GetString(26010));
            }

            var table = QueryTableExtensions.Tables(_query).FirstOrDefault(t => t.TableName == tableName);
            if (table != null && !string.IsNullOrEmpty(table.Alias))
            {
                tableName = table.Alias;
                schemaName = null;
            }

            bool wildcard = string.IsNullOrEmpty(columnName) || columnName == StringResolver.GetString(26006);
            SqlExpression expr;
            if (wildcard)
            {
                expr = new WildcardExpression(string.IsNullOrEmpty(schemaName) ? new[] { tableName } : new[] { schemaName, tableName });
            }
            else
            {
                expr = new ColumnReference(!string.IsNullOrEmpty(schemaName) ? new[] { schemaName, tableName, columnName } : new[] { tableName, columnName });
            }

            // The alias is computed before the column joins the query, so the new column's own
            // name does not count as taken.
            var item = CreateColumn(expr);

            _query.Columns.Add(item);

            return InsertProjection(item);
        }

        private SelectColumn CreateColumn(SqlExpression expr)
        {
            return new SelectColumn(expr, GetColumnAlias(expr));
        }

        internal IEnumerable<string> GetColumnNames()
        {
            // Yields the name of each output row that has a non-wildcard projection, using its
            // alias or else its expression text. It then appends the table columns that each `*`
            // in the query expands to.
            return _list.Where(x => x.Output && x.Projection != null && !(x.Projection.Expression is WildcardExpression))
                        .Select(x => string.IsNullOrWhiteSpace(x.Alias) ? x.Expression : x.Alias)
                        .Concat(_query.Columns.Where(x => x != null)
                        .SelectMany(x => WildcardNames(x.Expression)));
        }

        /// <summary>
        /// An owner with no parts expands to every column of every query table. One part is first
        /// matched case-insensitively against table aliases and otherwise read as a table name with
        /// an empty schema. Two or more parts are read as schema and table.
        /// </summary>
        private IEnumerable<string> WildcardNames(SqlExpression expr)
        {
            if (!(expr is WildcardExpression wildcard))
            {
                return Enumerable.Empty<string>();
            }

            // table.* was used in the projections
            // this method will return column names from that table

            int size = wildcard.Owner.Length;
            if (size == 0)
            {
                return QueryTableExtensions.Tables(_query).Select(_schema.GetTable).SelectMany(x => x.Columns).Select(x => x.Name);
            }

            if (wildcard.Owner.Length == 1)
            {
                // alias must be specified
                var target = QueryTableExtensions.Tables(_query).FirstOrDefault(x => string.Equals(x.Alias, wildcard.Owner[0], StringComparison.InvariantCultureIgnoreCase));
                if (target != null)
                {
                    return _schema.GetTable(target).Columns.Select(x => x.Name);
                }

                return _schema.GetTable(string.Empty, wildcard.Owner[0]).Columns.Select(x => x.Name);
            }

            return _schema.GetTable(wildcard.Owner[0], wildcard.Owner[1]).Columns.Select(x => x.Name);
        }

        /// <summary>
        /// Returns null when the base name is free, meaning no alias is needed. Otherwise it tries
        /// the owner-prefixed name, then numbered names. For example, with "Id" and "Id1" taken, a
        /// single-part reference Id gets "Id2".
        /// </summary>
        private string GetColumnAlias(SqlExpression expr)
        {
            // get unique alias for column

            var unqualified = expr as ColumnReference;

            string baseName;

            if (unqualified != null)
            {
                baseName = unqualified.Name.Last();
            }
            else
            {
                baseName = expr.Format(SqlDialect.MsSql);
            }

            string[] aliasNames = GetColumnNames().ToArray();

            if (!aliasNames.Contains(baseName, StringComparer.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // if the name is taken, try prefixing it with its owner
            if (unqualified != null && unqualified.Name.Length > 1)
            {
                // Joins the owner part and the name with the separator from resource 25964. If
                // this name is also taken, the numbered names below build on it.
                baseName = unqualified.Name[unqualified.Name.Length - 2] + StringResolver.GetString(25964) + baseName;
                if (!aliasNames.Contains(baseName, StringComparer.InvariantCultureIgnoreCase))
                {
                    return baseName;
                }
            }

            int index = 1;

            string name = baseName;
            while (aliasNames.Contains(name, StringComparer.InvariantCultureIgnoreCase))
            {
                name = baseName + index;
                index++;
            }

            return name;
        }

        private QueryFieldViewModel InsertProjection(SelectColumn projection)
        {
            // Reuses the first blank slot, so an added column fills the earliest gap rather than
            // going to the end.
            int x = this._list.FindIndex(t => t.Projection == null);
            QueryFieldViewModel ec;

            if (x == -1)
            {
                // there is no blank row, add the projection as a new row
                AddProjection(projection);
                ec = this._list.Last();
            }
            else
            {
                // Insert the column in place of the blank column
                ec = this._list[x];
                ec.Projection = projection;
                this.Inserted?.Invoke(ec);

                // If the last blank row was used, add one back into the list
                if (x + 1 >= this._list.Count)
                {
                    AddProjection(null);
                }
            }
            return ec;
        }

        private void AddProjection(SelectColumn projection)
        {
            // The row's index is the list count at the time of creation, i.e. its position when it
            // is appended.
            var item = new QueryFieldViewModel(this._query, this._schema, projection, this._list.Count, _owner);
            this._list.Add(item);
            this.Added?.Invoke(item);
        }

        /// <summary>
        /// The column gets no alias and is not added to the query's column list here; Add does
        /// both.
        /// </summary>
        public QueryFieldViewModel AddColumn(SqlExpression expression)
        {
            var projection = new SelectColumn(expression, null);
            return InsertProjection(projection);
        }

        private void AddColumnIfNotExist(SqlExpression expression)
        {
            // An expression counts as present when a row holds an equal expression, or has an
            // alias equal to the expression's MsSql text.
            var exist = _list.Find(c => object.Equals(c.Expr, expression) || object.Equals(c.Alias, expression.Format(SqlDialect.MsSql)));
            if (exist != null)
            {
                return;
            }

            AddColumn(expression);
        }

        public void RemoveAt(int index)
        {
            // The row is removed from the query through its own Remove before it leaves the list.
            // Blank rows are then topped up to BlankCount, and Removed fires last.
            var projection = _list[index];
            projection.Remove();
            _list.RemoveAt(index);
            while (_list.Count < BlankCount)
            {
                AddProjection(null);
            }

            Removed?.Invoke(projection);
        }

        public void Remove(QueryFieldViewModel column)
        {
            // A row not in the list gives -1, and the indexer in RemoveAt then throws
            // ArgumentOutOfRangeException.
            var index = _list.IndexOf(column);
            this.RemoveAt(index);
        }
    }
}
