/*
 * Wraps a SelectQuery together with a DataSchema and an SQL dialect, and exposes the query as
 * editable collections of joined tables, output columns, filter rows and parameters. LoadQuery is
 * the central step: it disposes the previous listeners, rebuilds every collection from the query,
 * wires their events to NotifyModelChanged and works out IsValid. NotifyModelChanged re-derives
 * the raw parameters, refreshes Parameters and raises ModelChanged. Joining a table adds its
 * columns (or a wildcard), and adding a column from a table that is not yet joined adds an inner
 * join for it. Assigning Sql parses the text and reloads everything.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Resources;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal sealed class QueryDesignerViewModel : ObservableObject, IModelNotifier
    {
        private SelectQuery selectQuery;
        private readonly DataSchema dataSchema;
        private readonly SqlDialect sqlDialect;
        /// <summary>
        /// Holds the filter-row listeners created in LoadQuery; it is disposed at the start of the
        /// next load.
        /// </summary>
        private IDisposable subscriptions;
        /// <summary>
        /// Starts as the caller's array and is replaced on every NotifyModelChanged; LoadQuery
        /// reads it, in order, to name parameters for dialects without named parameters.
        /// </summary>
        private QueryParameterInfo[] rawParameters;
        private bool isValid;
        private JoinedTableCollection relations;
        private ColumnCollection columns;
        private FilterRowCollection filters;
        private ParameterCollection parameters;

        public QueryDesignerViewModel(SelectQuery query, DataSchema schema, QueryParameterInfo[] parameters, SqlDialect dialect)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (schema == null)
                throw new ArgumentNullException("schema");

            sqlDialect = dialect;
            selectQuery = query;
            dataSchema = schema;
            rawParameters = parameters;

            // If loading fails, the query is swapped for an unsupported-SQL query built from its
            // own formatted text and loaded again, so the view model is still usable.
            try
            {
                LoadQuery(query);
            }
            catch (Exception)
            {
                selectQuery = SelectQuery.UnsupportedSqlQuery(Sql);
                LoadQuery(selectQuery);
            }
        }

        [SerializationIgnore]
        public SelectQuery Model { get { return selectQuery; } }

        [SerializationIgnore]
        public QueryParameterInfo[] RawParameters { get { return rawParameters; } }

        public bool IsSqlUnsupported
        {
            get
            {
                // An invalid load counts as unsupported SQL even when the parsed query itself is
                // marked as supported.
                if (!IsValid)
                    return true;

                return selectQuery.IsSqlUnsupported;
            }
        }

        public bool IsDistinct
        {
            get { return selectQuery.IsDistinct; }
            set
            {
                // Skipping unchanged values avoids redundant PropertyChanged events; this setter
                // does not raise ModelChanged.
                if (value == IsDistinct)
                    return;

                selectQuery.IsDistinct = value;

                RaisePropertyChangedFor(() => IsDistinct);
            }
        }

        /// <summary>
        /// Set at the end of LoadQuery; the setter raises no change notification.
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public JoinedTableCollection Relations
        {
            get { return relations; }
            private set { relations = value; }
        }

        public ColumnCollection Columns
        {
            get { return columns; }
            private set { columns = value; }
        }

        public FilterRowCollection Filters
        {
            get { return filters; }
            private set { filters = value; }
        }

        public ParameterCollection Parameters
        {
            get { return parameters; }
            private set { parameters = value; }
        }

        public string Sql
        {
            // Regenerated from the model on every read, so it always reflects the current
            // collections.
            get { return selectQuery.Format(sqlDialect); }
            set
            {
                // Text equal to the current SQL, ignoring case, is a no-op; a null or empty value
                // is always parsed.
                if (string.Equals(value, Sql, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(value))
                    return;

                var query = SelectQuery.Parse(value, sqlDialect);

                // The query parsed in the current dialect is formatted and parsed again as MsSql,
                // so the loaded model is always the MsSql parse of that text.
                query = SelectQuery.Parse(query.Format(SqlDialect.MsSql), SqlDialect.MsSql);

                // The collections are rebuilt before the Sql notification and ModelChanged go out,
                // so listeners see the new model.
                LoadQuery(query);

                RaisePropertyChangedFor(() => Sql);

                // notify listeners the model changed
                NotifyModelChanged();
            }
        }

        public event Action ModelChanged;

        private void NotifyModelChanged()
        {
            // Parameters are re-extracted from the current query on every change.
            rawParameters = ParameterExtensions.GetParameters(selectQuery, dataSchema, false);
            if (Parameters != null)
                Parameters.Update();

            var handler = ModelChanged;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// True when at least one column has a total other than Expression; for example, if one
        /// column totals as "Sum", a newly added column gets "GroupBy".
        /// </summary>
        private bool HasNonExpressionTotals => Columns.Any(column => column.Total != TotalKind.Expression.ToString());

        private void LoadQuery(SelectQuery query)
        {
            // dispose previously disposables                
            if (subscriptions != null) subscriptions.Dispose();
            if (Filters != null) Filters.Dispose();
            if (Relations != null) Relations.Dispose();

            selectQuery = query;

            // set parameter names for dialects with unnamed parameters
            if (sqlDialect.UnnamedParameters)
            {
                // Names are taken from rawParameters in their current order.
                var paramNames = rawParameters.Select(x => x.Name);
                ParameterExtensions.AssignParameterNames(query, paramNames);
            }

            // Columns must be built before Filters, which receives it; the view model itself is
            // passed as the column notifier.
            Relations = new JoinedTableCollection(query, dataSchema);

            Columns = new ColumnCollection(query, dataSchema, this);
            Filters = new FilterRowCollection(query, Columns);
            Parameters = new ParameterCollection(query, dataSchema);

            // Only relations that exist now are wired here; later ones are wired by the Added
            // handler below.
            foreach (var r in Relations)
            {
                r.ModelChanged += NotifyModelChanged;
                r.PropertyModified += OnRelationPropertyModified;
            }

            foreach (var c in Columns)
                c.ModelChanged += NotifyModelChanged;

            Relations.Added += rel =>
            {
                rel.ModelChanged += NotifyModelChanged;
                rel.PropertyModified += OnRelationPropertyModified;

                // With output columns ID and Name, joining a table with columns ID and City shares
                // ID, so ID and City are added one by one; a table sharing no names gets a single
                // "*" column.
                if (HasNoCommonColumns(rel))
                    AddWildcardColumn(rel);
                else
                    AddTableColumns(rel);

                NotifyModelChanged();
            };

            Relations.Removed += rel =>
            {
                rel.ModelChanged -= NotifyModelChanged;
                rel.PropertyModified -= OnRelationPropertyModified;
                // Columns are matched to the removed table by its alias when set, otherwise by
                // table name, ignoring case.
                var tableName = rel.Alias ?? rel.Table;
                // ToList copies the matches first, so Columns is not changed while being
                // enumerated.
                Columns.Where(c => string.Equals(c.Table, tableName, StringComparison.InvariantCultureIgnoreCase)).ToList().ForEach(c => Columns.Remove(c));

                NotifyModelChanged();
            };

            // A refresh replaces the relation items, so handlers move from the old items to the
            // new ones.
            Relations.Refreshed += (oldItems, newItems) =>
            {
                EnumerableExtensions.ForEach(oldItems, x =>
                {
                    x.ModelChanged -= NotifyModelChanged;
                    x.PropertyModified -= OnRelationPropertyModified;
                });

                EnumerableExtensions.ForEach(newItems, x =>
                {
                    x.ModelChanged += NotifyModelChanged;
                    x.PropertyModified += OnRelationPropertyModified;
                });
            };

            Action<QueryField> onColumnAdded =
                col =>
                {
                    // If the column's table is not present in joins, create a join for that table
                    if (Relations.FirstOrDefault(r => string.Equals(r.Alias ?? r.Table, col.Table, StringComparison.InvariantCultureIgnoreCase)) == null)
                    {
                        // The last part of the qualified name is the table and the one before it
                        // the schema; ["dbo","Orders"] gives schema "dbo" and table "Orders",
                        // while ["Orders"] gives an empty schema.
                        var qName = ExpressionExtensions.ResolveTableName(col.Projection.Expression);

                        var schema = qName.Length > 1 ? qName[qName.Length - 2] : "";

                        Relations.Add(schema, qName[qName.Length - 1], JoinType.Inner.ToString());
                    }

                    // Keeps grouping consistent: while other columns are totalled, a new column
                    // must join the GROUP BY.
                    if (HasNonExpressionTotals)
                        col.Total = TotalKind.GroupBy.ToString();
                };

            Columns.Inserted += col =>
            {
                onColumnAdded(col);
                NotifyModelChanged();
            };

            Columns.Added += col =>
            {
                onColumnAdded(col);
                // Added columns are subscribed so that later edits to them reach ModelChanged;
                // Removed drops that subscription.
                col.ModelChanged += NotifyModelChanged;
                NotifyModelChanged();
            };

            Columns.Removed += col =>
            {
                col.ModelChanged -= NotifyModelChanged;
                NotifyModelChanged();
            };


            subscriptions = DisposableCollection.From(
                // listen for filter rows
                ObservableExtensions.ObserveList(Filters.Rows, (row, i) =>
                    {
                        // Each added filter row triggers a notification; the row listener does
                        // nothing itself and is returned so it is disposed with the row.
                        var rowSubscription = ObservableExtensions.Listen(row, x => { });
                        NotifyModelChanged();
                        return rowSubscription;
                    },
                    row => NotifyModelChanged()),
                // listen for filter rows structure changed
                ObservableExtensions.Listen(Filters, t => t.Rows, () => NotifyModelChanged())
            );

            // Validity is checked in sequence: no join errors, then every referenced table exists
            // in the schema, then the query is not unsupported SQL.
            IsValid = Relations.HasNoJoinErrors();
            if (IsValid)
                IsValid = AllTablesExist(dataSchema, selectQuery);

            if (IsValid && query.IsSqlUnsupported)
                IsValid = false;
        }

        /// <summary>
        /// Compares the schema's column names for the table with the current output names using the
        /// default ordinal, case-sensitive string comparison.
        /// </summary>
        private bool HasNoCommonColumns(RelationJoinViewModel rel) => !SchemaTableExtensions.GetTable(dataSchema, rel.TableRelation).Columns.Select(x => x.Name).ToList().Intersect(Columns.GetOutputNames()).Any();

        private void AddTableColumns(RelationJoinViewModel rel)
        {
            // Does nothing when the table, by alias or name, already has columns.
            if (Columns.Any(c => string.Equals(c.Table, rel.Alias ?? rel.Table, StringComparison.InvariantCultureIgnoreCase)))
                return;

            var nameWithSchema = string.Empty;
            // With an alias, the alias is the table and the schema stays empty; otherwise schema
            // and table come from the qualified name.
            var table = rel.Alias;
            if (string.IsNullOrEmpty(rel.Alias))
            {
                var tn = rel.TableRelation.QualifiedName;
                nameWithSchema = tn.Length > 1 ? tn[tn.Length - 2] : "";
                table = tn[tn.Length - 1];
            }
            // Sorting on !IsPrimaryKey puts primary-key columns first, since false orders before
            // true; the rest keep their schema order.
            foreach (var c in SchemaTableExtensions.GetTable(dataSchema, rel.TableRelation).Columns.OrderBy(x => !x.IsPrimaryKey))
                Columns.Add(nameWithSchema, table, c.Name);
        }

        private void AddWildcardColumn(RelationJoinViewModel rel)
        {
            var tableName = rel.Alias ?? rel.Table;
            // The wildcard is added only if the table has no columns yet.
            if (!Columns.Any(c => string.Equals(c.Table, tableName, StringComparison.InvariantCultureIgnoreCase)))
                if (!string.IsNullOrEmpty(rel.Alias))
                    Columns.Add("", rel.Alias, "*");
                else
                {
                    var tn = rel.TableRelation.QualifiedName;
                    var schema = tn.Length > 1 ? tn[tn.Length - 2] : "";
                    Columns.Add(schema, tn[tn.Length - 1], "*");
                }
        }

        private void OnRelationPropertyModified(object sender, PropertyModifiedEventArgs e)
        {
            // On an alias rename, every projected column expression is rewritten from the old
            // alias to the new one.
            if (e.PropertyName == "Alias")
            {
                foreach (var col in Columns.Where(c => c.Projection != null))
                    col.Expr = ExpressionExtensions.ReplaceTableAlias(col.Expr, (string)e.OldValue, (string)e.NewValue);

                NotifyModelChanged();
            }
        }

        private bool AllTablesExist(DataSchema _schema, SelectQuery query)
        {
            // Returns false at the first table missing from the schema; a query that references no
            // tables counts as valid.
            foreach (var name in QueryTableExtractor.Tables(query))
                if (SchemaTableExtensions.FindTable(_schema, new DbName(name.TableName, name.SchemaName)) == null)
                    return false;
            return true;
        }

        private IEnumerable<string> GetDuplicateNames()
        {
            // Names are upper-cased before grouping, so "Name" and "NAME" count as a duplicate and
            // are reported as "NAME".
            return from x in Columns.GetOutputNames().Select(x => x.ToUpper()).GroupBy(x => x)
                   where x.Count() > 1
                   select x.Key;
        }

        public void CheckDublicateNames()
        {
            var aliases = GetDuplicateNames().ToArray();
            // Throws with the resource message listing every duplicate name, separated by ", ".
            if (aliases.Length > 0)
                throw new Exception(string.Format(VQDResources.QueryDublicateNames, string.Join(", ", aliases)));
        }
    }
}
