/*
 * Builds a DataSchema of tables, views, columns, primary-key flags and foreign keys from an
 * already open OLE DB connection by reading its schema rowsets. GetSchema calls four private
 * readers in turn: primary keys, columns, tables, then foreign keys. Each reader returns a fully
 * built list of small private structs, and GetSchema joins them on a DbName made from a table name
 * and its schema. Column CLR types come from the connection's DataTypes metadata, looked up by
 * native type code. Most readers catch their own errors and return an empty list, so a failing
 * rowset yields a thinner schema rather than an exception.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// Implements IDbSchemaProvider without instance state, so every GetSchema call queries the
    /// connection again and shares nothing between calls.
    /// </summary>
    public class OleDbSchemaProvider
        : GrapeCity.ActiveReports.Extensibility.Data.IDbSchemaProvider
    {
        /// <inheritdoc/>
        public GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema GetSchema(System.Data.Common.DbConnection connection)
        {
            // The open-state check below is the only precondition enforced here; this method never
            // opens or closes the connection, so the caller keeps ownership of it.
            System.Data.OleDb.OleDbConnection connection1 = connection as System.Data.OleDb.OleDbConnection;
            if (connection1.State != System.Data.ConnectionState.Open)
            {
                throw new System.InvalidOperationException("The connection is not open.");
            }

            // Primary-key rows come one per key column, so grouping by table folds a composite key
            // into one set. For example, rows (dbo, OrderLines, OrderId) and (dbo, OrderLines,
            // LineNo) become one entry whose set is {OrderId, LineNo}. GroupBy makes the keys
            // distinct, so ToDictionary cannot meet a duplicate here.
            System.Collections.Generic.Dictionary<
                GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName,
                System.Collections.Generic.HashSet<string>> primaryKeys = GetPrimaryKeys(
                    connection1).GroupBy(key => new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName(key.TableName, key.TableSchema), key => key.ColumnName).ToDictionary(group => group.Key, group => new System.Collections.Generic.HashSet<string>(group));

            // Each column is tagged as primary key only when its table has an entry in primaryKeys
            // and its name is in that set; a table with no key rows gives false for every column.
            // Columns are then grouped per table, keeping rowset order within each table. Matching
            // relies on DbName instances with equal name and schema being equal dictionary keys.
            System.Collections.Generic.Dictionary<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Column>> columns = GetColumns(connection1).Select(
                column => new
                {
                    row = column,
                    table = new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName(column.Table, column.Schema)
                }).Select(
                item => new
                {
                    item.row,
                    item.table,
                    column = new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Column(item.row.Name, item.row.DataType, primaryKeys.ContainsKey(item.table) && primaryKeys[item.table].Contains(item.row.Name))
                }).GroupBy(item => item.table, item => item.column).ToDictionary(group => group.Key, group => group.AsEnumerable());

            // Only tables and views returned by GetTableSchema survive, so columns whose table is
            // not in that list are dropped. A table with no column rows gets an empty column list.
            // ToDictionary throws ArgumentException if two entries share the same name and schema.
            System.Collections.Generic.Dictionary<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName, GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Table> tables = GetTableSchema(connection1).Select(table => new
            {
                row = table,
                name = new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName(table.Name, table.Schema)
            }).Select(item => new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Table(item.name, (item.row.TableType == DbTableType.View) ? GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.TableType.View : GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.TableType.Table, columns.ContainsKey(item.name) ? columns[item.name] : System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Column>())).ToDictionary(table => table.Name);

            // Foreign keys whose source or target table is missing from tables are dropped by the
            // null checks. In each remaining key, a column pair is kept only when both names exist
            // in their tables. The source and target lists come from the same filtered relations
            // in the same order, so position i in one pairs with position i in the other. For
            // example, with relations (CustId→Id, Region→Code) and no Code column in the target
            // table, both lists hold one column each.
            System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.ForeignKey> keys = GetForeignKeys(
                connection1).Select(foreignKey => new
                {
                    row = foreignKey,
                    source = Get(tables, new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName(foreignKey.SourceTableName, foreignKey.SourceTableSchema)),
                }).Select(
                item => new
                {
                    item.row,
                    item.source,
                    target = Get(tables, new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DbName(item.row.TargetTableName, item.row.TargetTableSchema))
                }).Where(item => item.source != null && item.target != null).Select(item => new
                {
                    t = item,
                    columns = new
                    {
                        source = new System.Collections.Generic.HashSet<string>(
                            item.row.Relations.Select(relation => relation.Source)),
                        target = new System.Collections.Generic.HashSet<string>(item.row.Relations.Select(relation => relation.Target))
                    }
                }).Select(item => new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.ForeignKey(
                item.t.source,
                item.t.target,
                item.t.row.Relations.Where(relation => item.t.source.Columns.Any(column => column.Name == relation.Source) && item.t.target.Columns.Any(column => column.Name == relation.Target)).Select(relation => item.t.source.Columns.First(column => column.Name == relation.Source)),
                item.t.row.Relations.Where(relation => item.t.source.Columns.Any(column => column.Name == relation.Source) && item.t.target.Columns.Any(column => column.Name == relation.Target)).Select(relation => item.t.target.Columns.First(column => column.Name == relation.Target))));

            // The foreign-key sequence is still a deferred query, but it runs only over lists
            // already read, so enumerating it later does not touch the connection again.
            return new GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema(
                tables.Values,
                keys);
        }

        /// <summary>
        /// Turns a dictionary miss into null, which the class constraint permits, so the
        /// foreign-key query can filter unknown tables with a plain null check.
        /// </summary>
        private static TValue Get<TKey, TValue>(
            System.Collections.Generic.IDictionary<TKey, TValue> dictionary,
            TKey key) where TValue : class
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Reads the Tables rowset and keeps only rows whose type resolves to Table or View. Any
        /// failure inside the try, including a missing column name, returns an empty list, which
        /// leaves GetSchema with no tables and therefore no foreign keys.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<TableInfo> GetTableSchema(
            System.Data.OleDb.OleDbConnection connection)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException("connection");
            }

            #region !
            try
            {
                // Passing null restrictions asks for every table the provider exposes, across all
                // schemas.
                System.Data.DataTable tableSchema = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);
                if (tableSchema == null)
                {
                    return System.Linq.Enumerable.Empty<TableInfo>();
                }

                // ToList forces the whole query to run inside the try, so a bad row throws here
                // and is caught, not later in the caller. Types such as SYSTEM TABLE resolve to
                // Unknown and are filtered out.
                return tableSchema.Rows.Cast<System.Data.DataRow>().Select(
                    row => new
                    {
                        row = row,
                        type = ResolveDbTableType(System.Convert.ToString(
                            row[TableListColumnNames.Type],
                            InvariantCulture))
                    }).Where(item => item.type == DbTableType.Table || item.type == DbTableType.View).Select(item => new
                    {
                        item.row,
                        item.type,
                        data = new
                        {
                            schema = System.Convert.ToString(
                                item.row[TableListColumnNames.Schema],
                                InvariantCulture),
                            name = System.Convert.ToString(
                                item.row[TableListColumnNames.Name],
                                InvariantCulture),
                            description = System.Convert.ToString(
                                item.row[TableListColumnNames.Description],
                                InvariantCulture)
                        }
                    }).Select(
                    item => new TableInfo(
                        item.data.schema,
                        item.data.name,
                        item.type)).ToList();
            }
            catch
            {
                return System.Linq.Enumerable.Empty<TableInfo>();
            }

            #endregion
        }

        #region Population

        /// <summary>
        /// Reads the Columns rowset and maps each column's DATA_TYPE code to a CLR type through
        /// ResolveProviderTypes. Unlike the other readers, the rowset request itself sits outside
        /// the try, so a failure there propagates to GetSchema.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ColumnInfo> GetColumns(
            System.Data.OleDb.OleDbConnection connection)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException("connection");
            }

            System.Data.DataTable schema = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, null);
            if (schema == null)
            {
                return System.Linq.Enumerable.Empty<ColumnInfo>();
            }

            // The provider type map is built once per call and shared by the resolveType closure
            // below. If that map is empty, every column falls back to object.
            System.Collections.Generic.IDictionary<string, ProviderTypeInfo> types = ResolveProviderTypes(connection);
            // The DATA_TYPE value is converted to a string so it can match the NativeDataType
            // keys, which are also invariant-culture strings. An unmatched code yields
            // typeof(object).
            System.Func<string, System.Type> resolveType = typeCode => types.ContainsKey(typeCode) ? types[typeCode].DataType : typeof(object);

            try
            {
                // ToList keeps the row reading and type lookup inside the try, so an error returns
                // an empty list instead of a half-read one.
                return schema.Rows.Cast<System.Data.DataRow>().Select(
                    row => new
                    {
                        row = row,
                        data = new
                        {
                            schema = System.Convert.ToString(
                                row[ColumnListColumnNames.SchemaName],
                                InvariantCulture),
                            table = System.Convert.ToString(
                                row[ColumnListColumnNames.TableName],
                                InvariantCulture),
                            name = System.Convert.ToString(
                                row[ColumnListColumnNames.ColumnName],
                                InvariantCulture),
                            dataType = System.Convert.ToString(
                                row[ColumnListColumnNames.DataType],
                                InvariantCulture)
                        }
                    }).Select(
                    item => new ColumnInfo(
                        item.data.schema,
                        item.data.table,
                        item.data.name,
                        resolveType(item.data.dataType))).ToList();
            }
            catch
            {
                return System.Linq.Enumerable.Empty<ColumnInfo>();
            }
        }

        /// <summary>
        /// One row of the Columns rowset, reduced to what GetSchema needs to place the column in
        /// its table and build a Column.
        /// </summary>
        private struct ColumnInfo
        {
            public readonly string Schema;

            public readonly string Table;

            public readonly string Name;

            /// <summary>
            /// Can be null when the matching ProviderTypeInfo could not resolve its type name,
            /// because that null value is passed on unchanged.
            /// </summary>
            public readonly System.Type DataType;

            public ColumnInfo(string schema, string table, string name, System.Type dataType)
            {
                this.Schema = schema;
                this.Table = table;
                this.Name = name;
                this.DataType = dataType;
            }
        }

        /// <summary>
        /// Builds a map from native type code to provider type information using the connection's
        /// DataTypes metadata collection. When several rows share a native code, the first one
        /// wins. If an error occurs, the entries collected before it are still returned, so the map
        /// may be partial.
        /// </summary>
        private static System.Collections.Generic.IDictionary<string, ProviderTypeInfo> ResolveProviderTypes(
            System.Data.OleDb.OleDbConnection connection)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException("connection");
            }

            var result = new System.Collections.Generic.Dictionary<string, ProviderTypeInfo>();
            try
            {
                // GetSchema("DataTypes") is the general ADO.NET metadata collection, not an OLE DB
                // schema rowset, so its column names differ from the other readers'.
                foreach (System.Data.DataRow provider in connection.GetSchema("DataTypes").Rows)
                {
                    string nativeType = System.Convert.ToString(provider[ProviderTypeColumnNames.NativeDataType], InvariantCulture);
                    // Skips later rows with the same code. For example, two rows with one code and
                    // different type names keep only the first type name.
                    if (!result.ContainsKey(nativeType))
                    {
                        string providerType = System.Convert.ToString(provider[ProviderTypeColumnNames.TypeName], InvariantCulture);
                        string dataType = System.Convert.ToString(provider[ProviderTypeColumnNames.DataType], InvariantCulture);
                        result.Add(
                            nativeType,
                            new ProviderTypeInfo(
                                nativeType,
                                providerType,
                                dataType));
                    }
                }
            }
            catch (System.Exception)
            {
                // ignored
            }

            // An empty or partial map is still usable, because resolveType falls back to object
            // for any code it lacks.
            return result;
        }

        /// <summary>
        /// Holds one DataTypes row: the native code used as the map key, the provider's type name,
        /// and the CLR type resolved from the DataType column.
        /// </summary>
        private struct ProviderTypeInfo
        {
            public readonly string TypeCode;

            public readonly string ProviderType;

            public readonly System.Type DataType;

            /// <summary>
            /// Type.GetType is called with throwOnError false, so a name it cannot load gives a
            /// null DataType rather than an exception.
            /// </summary>
            public ProviderTypeInfo(string typeCode, string providerType, string dataType) : this(typeCode, providerType, System.Type.GetType(dataType, false))
            {
            }

            public ProviderTypeInfo(string typeCode, string providerType, System.Type dataType)
            {
                this.TypeCode = typeCode;
                this.ProviderType = providerType;
                this.DataType = dataType;
            }
        }

        /// <summary>
        /// Reads the Primary_Keys rowset as one entry per key column. GetSchema groups these
        /// entries by table, and any failure here gives an empty list, which marks every column as
        /// not part of a key.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<PrimaryKeyInfo> GetPrimaryKeys(
            System.Data.OleDb.OleDbConnection connection)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException("connection");
            }

            #region !

            try
            {
                System.Data.DataTable schema = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Primary_Keys, null);
                if (schema == null)
                {
                    return System.Linq.Enumerable.Empty<PrimaryKeyInfo>();
                }

                // ToList runs the conversion inside the try, so a missing rowset column is caught
                // here.
                return schema.Rows.Cast<System.Data.DataRow>().Select(
                    row => new
                    {
                        row = row,
                        data = new
                        {
                            tableSchema = System.Convert.ToString(
                                row[PrimaryKeyColumnNames.TableSchema],
                                InvariantCulture),
                            tableName = System.Convert.ToString(
                                row[PrimaryKeyColumnNames.TableName],
                                InvariantCulture),
                            columnName = System.Convert.ToString(
                                row[PrimaryKeyColumnNames.ColumnName],
                                InvariantCulture)
                        }
                    }).Select(
                    item => new PrimaryKeyInfo(
                        item.data.tableSchema,
                        item.data.tableName,
                        item.data.columnName)).ToList();
            }
            catch
            {
                return System.Linq.Enumerable.Empty<PrimaryKeyInfo>();
            }

            #endregion
        }

        /// <summary>
        /// One key column of one table; several entries with the same table form a composite key.
        /// </summary>
        private struct PrimaryKeyInfo
        {
            public readonly string TableSchema;

            public readonly string TableName;

            public readonly string ColumnName;

            public PrimaryKeyInfo(string tableSchema, string tableName, string columnName)
            {
                this.TableSchema = tableSchema;
                this.TableName = tableName;
                this.ColumnName = columnName;
            }
        }

        /// <summary>
        /// Reads the Foreign_Keys rowset, which has one row per column pair, and folds the rows
        /// into one entry per constraint. Any failure inside the try returns an empty list, so the
        /// schema then has no foreign keys.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ForeignKeyInfo> GetForeignKeys(
            System.Data.OleDb.OleDbConnection connection)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException("connection");
            }

            #region !

            try
            {
                System.Data.DataTable schema = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Foreign_Keys, null);
                if (schema == null)
                {
                    return System.Linq.Enumerable.Empty<ForeignKeyInfo>();
                }

                // Rows are grouped by constraint name plus source and target table. For example,
                // rows FK_A (OrderId→Id) and FK_A (LineNo→No) between the same tables become one
                // ForeignKeyInfo with two relations, in rowset order because GroupBy keeps element
                // order within a group.
                return schema.Rows.Cast<System.Data.DataRow>().Select(
                    row => new
                    {
                        row = row,
                        data = new
                        {
                            name = System.Convert.ToString(
                                row[ForeignKeyColumnNames.Name],
                                InvariantCulture),
                            sourceTableSchema = System.Convert.ToString(
                                row[ForeignKeyColumnNames.TableSchema],
                                InvariantCulture),
                            sourceTableName = System.Convert.ToString(
                                row[ForeignKeyColumnNames.TableName],
                                InvariantCulture),
                            sourceColumn = System.Convert.ToString(
                                row[ForeignKeyColumnNames.ColumnName],
                                InvariantCulture),
                            targetTableSchema = System.Convert.ToString(
                                row[ForeignKeyColumnNames.ReferencedTableSchema],
                                InvariantCulture),
                            targetTableName = System.Convert.ToString(
                                row[ForeignKeyColumnNames.ReferencedTableName],
                                InvariantCulture),
                            targetColumn = System.Convert.ToString(
                                row[ForeignKeyColumnNames.ReferencedColumnName],
                                InvariantCulture)
                        }
                    }).GroupBy(item => new
                    {
                        item.data.name,
                        item.data.sourceTableSchema,
                        item.data.sourceTableName,
                        item.data.targetTableSchema,
                        item.data.targetTableName
                    }, item => item.data).Select(
                    group => new ForeignKeyInfo(
                        group.Key.name,
                        group.Key.sourceTableSchema,
                        group.Key.sourceTableName,
                        group.Key.targetTableSchema,
                        group.Key.targetTableName,
                        group.Select(
                            data => new ForeignKeyInfo.ColumnRelation(
                                data.sourceColumn,
                                data.targetColumn)))).ToList();
            }
            catch
            {
                return System.Linq.Enumerable.Empty<ForeignKeyInfo>();
            }

            #endregion
        }

        /// <summary>
        /// One foreign-key constraint, named by its source (referencing) and target (referenced)
        /// tables, with its column pairs.
        /// </summary>
        private struct ForeignKeyInfo
        {
            public readonly string Name;

            public readonly string SourceTableSchema;

            public readonly string SourceTableName;

            public readonly string TargetTableSchema;

            public readonly string TargetTableName;

            /// <summary>
            /// A lazy projection over the materialized group, so enumerating it again reads the
            /// same pairs without querying the connection.
            /// </summary>
            public readonly System.Collections.Generic.IEnumerable<ColumnRelation> Relations;

            public ForeignKeyInfo(
                string name,
                string sourceTableSchema,
                string sourceTableName,
                string targetTableSchema,
                string targetTableName,
                System.Collections.Generic.IEnumerable<ColumnRelation> relations)
            {
                this.Name = name;
                this.SourceTableSchema = sourceTableSchema;
                this.SourceTableName = sourceTableName;
                this.TargetTableSchema = targetTableSchema;
                this.TargetTableName = targetTableName;
                this.Relations = relations;
            }

            /// <summary>
            /// One source column name paired with the target column name it references.
            /// </summary>
            public struct ColumnRelation
            {
                public readonly string Source;

                public readonly string Target;

                public ColumnRelation(string source, string target)
                {
                    this.Source = source;
                    this.Target = target;
                }
            }
        }

        #endregion

        #region Objects

        /// <summary>
        /// Unknown marks every table type other than TABLE or VIEW; GetTableSchema drops those
        /// rows.
        /// </summary>
        private enum DbTableType
        {
            Table,
            View,
            Unknown
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Every Convert.ToString call in the class uses this, so values read from rows, such as
        /// the numeric type codes used as map keys, do not depend on the current culture.
        /// </summary>
        private static System.Globalization.CultureInfo InvariantCulture => System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Maps the TABLE_TYPE text to DbTableType without regard to case, so "view" and "VIEW"
        /// both give View. A null value throws ArgumentNullException.
        /// </summary>
        private static DbTableType ResolveDbTableType(string value)
        {
            if (value == null)
            {
                throw new System.ArgumentNullException("value");
            }

            switch (value.ToUpperInvariant())
            {
                case "TABLE":
                    return DbTableType.Table;
                case "VIEW":
                    return DbTableType.View;
                default:
                    return DbTableType.Unknown;
            }
        }

        #endregion

        #region Constant

        /// <summary>
        /// Column names in the OLE DB Tables rowset; a name that does not match makes the DataRow
        /// indexer throw, which GetTableSchema catches.
        /// </summary>
        private static class TableListColumnNames
        {
            public const string Schema = "TABLE_SCHEMA";

            public const string Name = "TABLE_NAME";

            public const string Type = "TABLE_TYPE";

            public const string Description = "DESCRIPTION";
        }

        /// <summary>
        /// Column names in the OLE DB Columns rowset read by GetColumns.
        /// </summary>
        private static class ColumnListColumnNames
        {
            public const string SchemaName = "TABLE_SCHEMA";

            public const string TableName = "TABLE_NAME";

            public const string ColumnName = "COLUMN_NAME";

            public const string DataType = "DATA_TYPE";
        }

        /// <summary>
        /// Column names in the ADO.NET DataTypes metadata collection read by ResolveProviderTypes.
        /// </summary>
        private static class ProviderTypeColumnNames
        {
            public const string NativeDataType = "NativeDataType";

            public const string TypeName = "TypeName";

            public const string DataType = "DataType";
        }

        /// <summary>
        /// Column names in the OLE DB Primary_Keys rowset read by GetPrimaryKeys.
        /// </summary>
        private static class PrimaryKeyColumnNames
        {
            public const string TableSchema = "TABLE_SCHEMA";

            public const string TableName = "TABLE_NAME";

            public const string ColumnName = "COLUMN_NAME";
        }

        /// <summary>
        /// Column names in the OLE DB Foreign_Keys rowset: the FK_ names describe the referencing
        /// side and the PK_ names the referenced side.
        /// </summary>
        private static class ForeignKeyColumnNames
        {
            public const string Name = "FK_NAME";

            public const string TableSchema = "FK_TABLE_SCHEMA";

            public const string TableName = "FK_TABLE_NAME";

            public const string ColumnName = "FK_COLUMN_NAME";

            public const string ReferencedKeyName = "PK_NAME";

            public const string ReferencedTableSchema = "PK_TABLE_SCHEMA";

            public const string ReferencedTableName = "PK_TABLE_NAME";

            public const string ReferencedColumnName = "PK_COLUMN_NAME";
        }

        /// <summary>
        /// One table or view that passed the type filter; GetSchema makes its DbName from Name and
        /// Schema and maps TableType onto the schema model's table type.
        /// </summary>
        private struct TableInfo
        {
            public readonly string Schema;

            public readonly string Name;

            public readonly DbTableType TableType;

            public TableInfo(string schema, string name, DbTableType tableType)
            {
                this.Schema = schema;
                this.Name = name;
                this.TableType = tableType;
            }
        }

        #endregion
    }
}
