/*
 * Keeps a list of join rows in step with a SelectQuery's FROM clause. The first row wraps the base
 * table, each later row wraps one JoinClause in query order, and rows with no relation pad the end
 * as empty slots. Add edits the FROM clause and then patches one row in place. RemoveAt edits the
 * FROM clause and then rebuilds every row through Refresh. New tables are linked to an existing
 * table through schema foreign keys where one exists, and an alias change on any row is passed to
 * every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using TableWithSchema = RelationTablePair<GrapeCity.ActiveReports.QueryDesigner.Joins.TableReference, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>;
using TablesPair = RelationTablesPair<RelationTablePair<GrapeCity.ActiveReports.QueryDesigner.Joins.TableReference, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>;
using TablesWithKeys = TablePairForeignKeys<RelationTablesPair<RelationTablePair<GrapeCity.ActiveReports.QueryDesigner.Joins.TableReference, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.ForeignKey>>;
using TablesWithAllKeys = PairWithForeignKeys<TablePairForeignKeys<RelationTablesPair<RelationTablePair<GrapeCity.ActiveReports.QueryDesigner.Joins.TableReference, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>, GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.Table>, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.ForeignKey>>, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel.ForeignKey>>;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Maintains the list of joined tables and their JOIN items.
    /// </summary>
    internal sealed class JoinedTableCollection : IItemCollection<RelationJoinViewModel>
    {
        /// <summary>
        /// Occurs when an item is added.
        /// </summary>
        public event Action<RelationJoinViewModel> Added;

        /// <summary>
        /// Occurs when an item is removed.
        /// </summary>
        public event Action<RelationJoinViewModel> Removed;

        /// <summary>
        /// Occurs when items collection replaced with another one.
        /// </summary>
        public event Action<IEnumerable<RelationJoinViewModel>, IEnumerable<RelationJoinViewModel>> Refreshed;

        private readonly SelectQuery _query;
        private readonly DataSchema _schema;
        /// <summary>
        /// Rows follow the query: the base table first, then each join in order, then placeholder
        /// rows whose Relation is null. Add depends on at least one placeholder being present.
        /// </summary>
        private readonly ObservableList<RelationJoinViewModel> _joins = new ObservableList<RelationJoinViewModel>();
        private readonly IDisposable _propertyChangedDispose;

        public JoinedTableCollection(SelectQuery query, DataSchema schema)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            if (schema == null)
                throw new ArgumentNullException(nameof(schema));

            _query = query;
            _schema = schema;
            // Each row added to the list is given an alias listener through ObserveRelation, and
            // the second callback disposes rows handed back by the observation.
            _propertyChangedDispose = ObservableExtensions.ObserveList<RelationJoinViewModel>(_joins, ObserveRelation, rel => rel.Dispose());
            // Builds the first set of rows so the collection reflects any FROM clause the query
            // already holds.
            Refresh();
        }

        public void Dispose()
        {
            // Observation is stopped before the rows are disposed and cleared.
            _propertyChangedDispose.Dispose();
            foreach (var rel in _joins)
            {
                rel.Dispose();
            }
            _joins.Clear();
        }

        #region IItemCollection<RelationJoinViewModel> members
        public IEnumerator<RelationJoinViewModel> GetEnumerator()
        {
            return _joins.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return _joins.Count; }
        }

        public RelationJoinViewModel this[int index]
        {
            get { return _joins[index]; }
        }
        #endregion

        public RelationJoinViewModel Add(string schemaName, string tableName, string joinType)
        {
            // A null or empty schemaName gives a one-part name; otherwise the reference uses the
            // two parts schema and table.
            if (tableName == null)
                throw new ArgumentNullException(nameof(tableName));

            SchemaTableExtensions.GetTable(_schema, schemaName, tableName);
            var tableRelation = new TableReference(
                string.IsNullOrEmpty(schemaName) ? new[] { tableName } : new[] { schemaName, tableName }, null);

            var tables = QueryTableExtractor.Tables(_query);
            // When a table of the same name is already in the query, the new reference gets an
            // alias derived from the existing tables so the two can be told apart.
            if (tables.Any(t => t.Name == tableRelation.Name))
                tableRelation.Alias = TableAliasExtensions.GetTableAlias(tables, tableName);

            RelationJoinViewModel relation;
            // The first table becomes the base table with no join, so the joinType argument is not
            // used in this branch.
            if (_query.From.BaseTable == null)
            {
                _query.From.BaseTable = tableRelation;
                relation = new RelationJoinViewModel(_query, _schema, tableRelation);
            }
            else
            {
                // The left side falls back to the last filled row, meaning the most recently added
                // table.
                var left = _joins.Last(t => t.Relation != null).TableRelation;
                // A table already in the query that has a foreign key with the new table, in
                // either direction, is preferred as the left side.
                var leftRel = GetRelatedLeftSideTable(tables, tableRelation) ?? left;
                var condition = JoinExtensions.BuildJoinCondition(_schema, leftRel, tableRelation);
                // An Inner join is used when a condition could be built from keys, and a Cross
                // join when it could not. The row's JoinType is then set from the caller's
                // joinType.
                var join = new JoinClause(leftRel, tableRelation, condition == null ? JoinType.Cross : JoinType.Inner, condition);
                _query.From.Joins.Add(join);
                relation = new RelationJoinViewModel(_query, _schema, join) { JoinType = joinType };
            }

            // The first placeholder row is filled. With rows [base, j1, empty, empty], index 2 is
            // filled. With [base, j1, j2, empty], index 3 is the last row, so a new placeholder is
            // appended and an empty slot always remains at the end.
            int index = CollectionExtensions.FindIndex(_joins, t => t.Relation == null);
            _joins[index] = relation;
            if (index + 1 >= _joins.Count)
                _joins.Add(new RelationJoinViewModel(_query, _schema, null));

            Added?.Invoke(relation);
            return relation;
        }

        /// <summary>
        /// Removes the item at the specified index in items collection.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            // Rows are copied before the query changes so that Removed can report them after
            // Refresh has replaced and disposed them.
            var old = _joins.ToArray();
            var tableId = _joins[index].TableId;
            // Placeholder rows have no table id and cannot be removed.
            if (tableId == null)
                throw new ArgumentOutOfRangeException(nameof(index));

            var tables = GetReferencingTables(index);
            // The target table plus every table that depends on it; Union drops duplicates.
            var removed = (new[] { tableId }).Union(tables).ToArray();
            foreach (var table in removed)
            {
                // Removing the base table promotes the right side of the first join to be the base
                // table and drops that join. With no joins left, the FROM clause is emptied.
                if (JoinExtensions.TableId(_query.From.BaseTable) == table)
                {
                    if (_query.From.Joins.Count == 0)
                    {
                        _query.From.BaseTable = null;
                    }
                    else
                    {
                        _query.From.BaseTable = _query.From.Joins[0].Right as TableReference;
                        _query.From.Joins.RemoveAt(0);
                    }
                }
                else
                {
                    var joins = _query.From.Joins;
                    var jIndex = joins.FindIndex(j => JoinExtensions.TableId(j.Right) == table);
                    // The following join takes over the removed join's left side so that the chain
                    // of joins stays connected.
                    var next = jIndex + 1;
                    if (next < joins.Count)
                    {
                        joins[next].Left = joins[jIndex].Left;
                    }
                    joins.RemoveAt(jIndex);
                }

                // Any comparison in the remaining conditions that names the removed table on
                // either side, matched case-insensitively by its dotted name, is stripped out.
                foreach (var join in _query.From.Joins)
                {
                    join.Condition = ExpressionExtensions.Remove(join.Condition,
                        c =>
                        {
                            var comparison = c as BinaryExpression;
                            if (comparison == null)
                                return false;
                            var left = comparison.Left as QualifiedNameExpression;
                            if (left != null && string.Equals(string.Join(".", ExpressionExtensions.ResolveTableName(left)), table, StringComparison.InvariantCultureIgnoreCase))
                                return true;
                            var right = comparison.Right as QualifiedNameExpression;
                            if (right != null && string.Equals(string.Join(".", ExpressionExtensions.ResolveTableName(right)), table, StringComparison.InvariantCultureIgnoreCase))
                                return true;
                            return false;
                        });
                }
            }

            // The rows are rebuilt before Removed fires, so handlers see the collection after the
            // removal.
            Refresh();
            if (Removed != null)
            {
                foreach (var item in old)
                {
                    if (removed.Contains(item.TableId))
                        Removed(item);
                }
            }
        }

        /// <summary>
        /// Returns the names of tables referencing the table at the specified index.
        /// </summary>
        /// <param name="relationIndex">The index of the source table.</param>
        public string[] GetReferencingTables(int relationIndex)
        {
            // Tables that must go when this row is removed.
            var sourceRelation = _joins[relationIndex];

            // Matches the row by reference against the query's base table.
            if (_query.From.BaseTable == sourceRelation.TableRelation)
            {
                // When more than one join uses the base table on its left side, every other table
                // counts as dependent. Otherwise the result is empty, and removing the base table
                // promotes the next table.
                return _query.From.Joins.Count(j => JoinExtensions.GetLeftTables(j).Contains(sourceRelation.TableId)) > 1
                    ? _joins.Where((r, i) => i != relationIndex).Select(r => r.TableId).Where(t => t != null).ToArray()
                    : new string[0];
            }

            var sourceTable = sourceRelation.TableId;
            var referencingTables = new HashSet<string>();
            // Single pass in join order, gathering joins whose single left table is the source or
            // is already gathered. With joins A→B, B→C and A→D, removing B yields {C}. Joins with
            // several left tables are skipped.
            foreach (var join in _query.From.Joins)
            {
                var leftTables = JoinExtensions.GetLeftTables(join);
                if (leftTables.Length == 1)
                {
                    if (referencingTables.Contains(leftTables[0]) || leftTables[0] == sourceTable)
                    {
                        if (!referencingTables.Contains(JoinExtensions.TableId(join.Right)))
                            referencingTables.Add(JoinExtensions.TableId(join.Right));
                    }
                }
            }
            return referencingTables.ToArray();
        }

        private TableReference GetRelatedLeftSideTable(IEnumerable<TableReference> tables, TableReference right)
        {
            if (tables == null)
                throw new ArgumentNullException(nameof(tables));
            if (right == null)
                throw new ArgumentNullException(nameof(right));

            // Returns the first existing table, other than one sharing the new table's name, whose
            // schema table differs from the new table's and has a foreign key to or from it.
            // Returns null when no such table exists.
            return tables
                .Where(left => !String.Equals(left.Name, right.Name, StringComparison.InvariantCultureIgnoreCase))
                .Select(left => new TableWithSchema(left, SchemaTableExtensions.GetTable(_schema, left)))
                .Select(t => new TablesPair(t, SchemaTableExtensions.GetTable(_schema, right)))
                .Where(t => t.ti().t1 != t.t2)
                .Select(t => new TablesWithKeys(t, _schema.ForeignKeys.Where(x => x.Source == t.ti().t1 && x.Destination == t.t2)))
                .Select(t => new TablesWithAllKeys(t, _schema.ForeignKeys.Where(x => x.Source == t.tl().t2 && x.Destination == t.tl().ti().t1)))
                .Where(t => t.tp().fks1.Any() || t.fks2.Any())
                .Select(t => t.tp().tl().ti().left)
                .FirstOrDefault();
        }

        private void Refresh()
        {
            // Old rows are kept so Refreshed can pass them and so they can be disposed after the
            // new rows are built.
            var old = _joins.ToArray();
            _joins.Clear();

            if (_query.From.BaseTable != null)
            {
                _joins.Add(new RelationJoinViewModel(_query, _schema, _query.From.BaseTable));
                foreach (var join in _query.From.Joins)
                {
                    _joins.Add(new RelationJoinViewModel(_query, _schema, join));
                }
            }

            if (Refreshed != null)
            {
                Refreshed(old, _joins);
            }

            foreach (var rel in old)
            {
                rel.Dispose();
            }

            // Pads to at least three rows and then always adds one more. An empty query gives four
            // placeholders; a base table with five joins gives six filled rows plus one
            // placeholder.
            while (_joins.Count < 3)
            {
                _joins.Add(new RelationJoinViewModel(_query, _schema, null));
            }
            _joins.Add(new RelationJoinViewModel(_query, _schema, null));
        }

        private void ReplaceTableAlias(string oldValue, string newValue)
        {
            // Passes a renamed alias to every row so that references held in other joins follow
            // the rename.
            EnumerableExtensions.ForEach(_joins, rel => rel.ReplaceTableAlias(oldValue, newValue));
        }

        internal bool HasNoJoinErrors()
        {
            // True when no row reports a join error.
            return _joins.All(rel => !rel.HasErrorInJoin);
        }

        private IDisposable ObserveRelation(RelationJoinViewModel rel, int i)
        {
            // Listens to the row's Alias; the returned handle ends the subscription.
            return ModelExtensions.Listen<RelationJoinViewModel, string>(rel, r => r.Alias, ObserveTableAlias);
        }

        private void ObserveTableAlias(RelationJoinViewModel r, string oldValue, string newValue)
        {
            ReplaceTableAlias(oldValue, newValue);
        }
    }
}
