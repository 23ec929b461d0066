/*
 * Keeps the designer's grid of result columns in step with a SelectQuery. Each QueryField either
 * wraps one select projection or is a blank slot waiting for one. The constructor builds fields
 * from the query's select list, adds fields for GROUP BY and ORDER BY expressions not already
 * shown, and pads with blanks. Add and AddColumn fill the first blank slot through
 * InsertProjection, which keeps a blank row at the end. Add also puts the projection into the
 * query, with an alias made unique against GetOutputNames, which expands wildcards through the
 * schema. Added, Inserted and Removed events report changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Collection of result columns for query designer.
    /// </summary>
    internal sealed class ColumnCollection : GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<QueryField>
    {
        /// <summary>
        /// Minimum row count that RemoveAt restores, matching the constructor's padding of three
        /// rows plus one trailing blank.
        /// </summary>
        private const int BlankCount = 4;
        private readonly SelectQuery _query;
        private readonly DataSchema _schema;
        private readonly QueryDesignerViewModel _owner;
        private readonly List<QueryField> _columns = new List<QueryField>();

        public ColumnCollection(SelectQuery query, DataSchema schema, QueryDesignerViewModel owner)
        {
            _query = query;
            _schema = schema;
            _owner = owner;
            // No handler can be subscribed yet, so the Added events raised while building go
            // unheard.
            foreach (var projection in query.Columns)
            {
                AppendColumn(projection);
            }

            // Grouping and ordering expressions get a field only when EnsureColumn finds no
            // matching one; these fields are not added to query.Columns.
            foreach (var expression in query.GroupBy)
            {
                EnsureColumn(expression);
            }

            foreach (var order in query.OrderBy)
            {
                EnsureColumn(order.By);
            }

            // Pad to three rows, then always add one more blank, so a new grid has at least four
            // rows and always ends with a blank, however many columns the query has.
            while (_columns.Count < 3)
            {
                AppendColumn(null);
            }

            AppendColumn(null);
        }
        
        public ColumnCollection(SelectQuery query, DataSchema schema) : this(query, schema, null)
        {
        }

        public IEnumerator<QueryField> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets the number of columns in the list.
        /// </summary>
        public int Count
        {
            get { return _columns.Count; }
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public QueryField this[int index]
        {
            get { return _columns[index]; }
        }

        public event Action<QueryField> Added;
        public event Action<QueryField> Inserted;
        public event Action<QueryField> Removed;
        
        /// <summary>
        /// Adds a new result column to the query.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>New <see cref="QueryField"/> instance associated with the column.</returns>
        public QueryField Add(string schemaName, string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException("tableName");
            // A table used under an alias must be named by that alias, so the alias replaces the
            // table name and the schema is dropped; dbo.Orders aliased o turns Id into o.Id.
            var query = QueryTableExtractor.Tables(_query).FirstOrDefault(t => t.TableName == tableName);
            if (query != null && !string.IsNullOrEmpty(query.Alias))
            {
                tableName = query.Alias;
                schemaName = null;
            }

            SqlExpression expr;
            // An empty or "*" column name gives a wildcard such as o.* instead of a named column.
            if (string.IsNullOrEmpty(columnName) || columnName == "*")
                expr = new WildcardExpression(string.IsNullOrEmpty(schemaName) ? new[] { tableName } : new[] { schemaName, tableName });
            else
                expr = new QualifiedNameExpression(string.IsNullOrEmpty(schemaName) ? new[] { tableName, columnName } : new[] { schemaName, tableName, columnName });

            // The alias is worked out before the projection joins the query, so the new column is
            // not compared against itself.
            SelectColumn projection = CreateSelectColumn(expr);
            _query.Columns.Add(projection);
            return InsertProjection(projection);
        }

        private SelectColumn CreateSelectColumn(SqlExpression expr)
        {
            return new SelectColumn(expr, GenerateAlias(expr));
        }

        internal IEnumerable<string> GetOutputNames()
        {
            // Named output fields contribute their alias, or their expression text when the alias
            // is blank; wildcard projections are skipped here and expanded into real column names
            // below.
            var aliases = _columns
                .Where(x => x.Output && x.Projection != null && !(x.Projection.Expression is WildcardExpression))
                .Select(x => string.IsNullOrWhiteSpace(x.Alias) ? x.Expression : x.Alias);
            var names = _query.Columns
                .Where(x => x != null)
                .SelectMany(GetColumnNames);
            return aliases.Concat(names);
        }

        private IEnumerable<string> GetWildcardColumnNames(SqlExpression expr)
        {
            if (!(expr is WildcardExpression wildcard))
                return Enumerable.Empty<string>();
            // A bare * takes every column of every table in the query.
            if (wildcard.Owner.Length == 0)
                return QueryTableExtractor.Tables(_query).Select(_schema.GetTable).SelectMany(t => t.Columns).Select(c => c.Name);
            if (wildcard.Owner.Length == 1)
            {
                // A single owner part is first matched case-insensitively against table aliases,
                // then taken as a table name with an empty schema.
                var table = QueryTableExtractor.Tables(_query).FirstOrDefault(x => string.Equals(x.Alias, wildcard.Owner[0], StringComparison.InvariantCultureIgnoreCase));
                if (table != null)
                    return SchemaTableExtensions.GetTable(_schema, table).Columns.Select(c => c.Name);
                return SchemaTableExtensions.GetTable(_schema, string.Empty, wildcard.Owner[0]).Columns.Select(c => c.Name);
            }

            // With two or more owner parts, the first two are used as schema and table.
            return SchemaTableExtensions.GetTable(_schema, wildcard.Owner[0], wildcard.Owner[1]).Columns.Select(c => c.Name);
        }

        private string GenerateAlias(SqlExpression expr)
        {
            // Generate unique column alias.
            var name = (expr as QualifiedNameExpression)?.Name.Last() ?? expr.Format(Implementation.SqlParser.SqlDialect.MsSql);
            var names = GetOutputNames().ToArray();
            // No clash means no alias is needed, so null is returned.
            if (!names.Contains(name, StringComparer.InvariantCultureIgnoreCase))
                return null;
            // On a clash, a qualified name is prefixed with its owner part: adding Orders.Id when
            // Id exists tries "Orders Id".
            if (expr is QualifiedNameExpression j && j.Name.Length > 1)
            {
                name = j.Name[j.Name.Length - 2] + " " + name;
                if (!names.Contains(name, StringComparer.InvariantCultureIgnoreCase))
                    return name;
            }

            // Still clashing, a counter is appended to the current name from 1 upward: "Orders
            // Id1", then "Orders Id2", until a name is free.
            int num = 1;
            string str = name + num;
            while (names.Contains(str, StringComparer.InvariantCultureIgnoreCase))
            {
                ++num;
                str = name + num;
            }

            return str;
        }

        private QueryField InsertProjection(SelectColumn projection)
        {
            // Reuse the first blank slot; only when there is none is a new field appended, which
            // raises Added instead of Inserted.
            int index = _columns.FindIndex(t => t.Projection == null);
            if (index == -1)
            {
                AppendColumn(projection);
                return _columns.Last();
            }

            QueryField column = _columns[index];
            column.Projection = projection;
            Inserted?.Invoke(column);
            // Filling the last row appends a new blank, so the grid keeps an empty row for the
            // next column.
            if (index + 1 >= _columns.Count)
                AppendColumn(null);
            return column;
        }

        private void AppendColumn(SelectColumn projection)
        {
            // The position passed is the list count at creation time.
            var column = new QueryField(_query, _schema, projection, _columns.Count, _owner);
            _columns.Add(column);
            Added?.Invoke(column);
        }

        /// <summary>
        /// Adds a new result column to the query.
        /// </summary>
        /// <param name="expression">The expression associated with this column.</param>
        /// <returns>New <see cref="QueryField"/> instance associated with the column.</returns>
        public QueryField AddColumn(SqlExpression expression)
        {
            // Unlike Add, this leaves _query.Columns unchanged and gives the projection no alias;
            // it only fills a grid slot.
            return InsertProjection(new SelectColumn(expression, null));
        }

        private void EnsureColumn(SqlExpression expression)
        {
            // An expression counts as present when a field has an equal Expr, or an alias equal to
            // the expression's MsSql text.
            if (_columns.Find(c => object.Equals((object)c.Expr, (object)expression) || object.Equals((object)c.Alias, (object)expression.Format(Implementation.SqlParser.SqlDialect.MsSql))) != null)
                return;
            AddColumn(expression);
        }

        /// <summary>
        /// Deletes the column.
        /// </summary>
        /// <param name="index">Index of the column to delete.</param>
        public void RemoveAt(int index)
        {
            var column = _columns[index];
            column.Remove();
            _columns.RemoveAt(index);
            // Refill to BlankCount rows; any Added events for these blanks fire before Removed.
            while (_columns.Count < BlankCount)
                AppendColumn(null);
            Removed?.Invoke(column);
        }

        /// <summary>
        /// Deletes the column.
        /// </summary>
        /// <param name="column">The column to be removed.</param>
        public void Remove(QueryField column)
        {
            // A field not in the list yields -1, which makes the list indexer in RemoveAt throw
            // ArgumentOutOfRangeException.
            int index = _columns.IndexOf(column);
            RemoveAt(index);
        }

        private IEnumerable<string> GetColumnNames(SelectColumn x)
        {
            return GetWildcardColumnNames(x.Expression);
        }
    }
}
