/*
 * Reads the tables, views, columns, primary keys and foreign keys of an open OLE DB connection and
 * builds a DataSchema from them. GetSchema drives the work: it pulls raw rows through the private
 * fetchers, each of which reads one schema rowset into small private structs. It then joins those
 * structs by schema-qualified table name: primary keys mark columns, columns fill tables, and
 * foreign keys link tables. Most fetchers swallow their own failures and return an empty sequence,
 * so a provider that lacks a rowset yields a thinner schema rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using DataRow = System.Data.DataRow;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// DB schema provider for Microsoft OLE DB providers.
    /// </summary>
    public class OleDbSchemaProvider : IDbSchemaProvider
    {

        /// <summary>
        /// Gets schema of specified OLE DB connection.
        /// </summary>
        /// <param name="connection">Connection to get schema of.</param>
        /// <returns>Schema of database.</returns>
        public DataSchema GetSchema(DbConnection connection)
        {
            // The fetchers only read metadata and do not open the connection themselves, so a
            // closed connection is rejected up front.
            if (connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }

            // Primary-key rows arrive one per key column; grouping by (table, schema) gives a set
            // of key column names per table. For example, rows (Orders, dbo, Id) and (Orders, dbo,
            // Line) become {Orders/dbo → {Id, Line}}.
            var primaryKeys = GetPrimaryKeys(connection).GroupBy(pk => new DbName(pk.TableName, pk.TableSchema), pk => pk.ColumnName).ToDictionary(g => g.Key, g => new HashSet<string>(g));

            // Each column is flagged as a key only when its table has an entry and its name is in
            // that table's key set; columns are then grouped by table so each Table can be built
            // in one lookup.
            var columns = GetColumns(connection).Select(c => new { c, table = new DbName(c.Table, c.Schema) })
                                                .Select(a => new { a, d = new { table = a.table, Column = new Column(a.c.Name, a.c.DataType, primaryKeys.ContainsKey(a.table) && primaryKeys[a.table].Contains(a.c.Name)) } })
                                                .GroupBy(x => x.d.table, x => x.d.Column).ToDictionary(x => x.Key, x => x.AsEnumerable());

            // A table with no column rows still becomes a Table with an empty column list; the
            // resulting dictionary is keyed by the Table's Name, which the foreign-key step uses
            // for lookups.
            var tables = GetTableSchema(connection).Select(t => new { t, name = new DbName(t.Name, t.Schema) }).Select(a => new Table(a.name, a.t.TableType == DbTableType.View ? TableType.View : TableType.Table, columns.ContainsKey(a.name) ? columns[a.name] : Enumerable.Empty<Column>())).ToDictionary(x => x.Name);

            // Both ends of each foreign key are looked up in the table dictionary, and keys whose
            // source or target table was not returned (for example, a non-table object or a failed
            // table fetch) are dropped by the null filter. The query is not materialized here and
            // runs whenever it is enumerated.
            var foreignKeys = GetForeignKeys(connection).Select(k => new { k, source = Get(tables, new DbName(k.SourceTableName, k.SourceTableSchema)) })
                                                        .Select(a => new { a, target = Get(tables, new DbName(a.k.TargetTableName, a.k.TargetTableSchema)) })
                                                        .Where(a => a.a.source != null && a.target != null)
                                                        .Select(a => new { a, t = (source: a.a.source, target: a.target, sourceColumns: new HashSet<string>(a.a.k.Relations.Select(r => r.Source)), targetColumns: new HashSet<string>(a.a.k.Relations.Select(r => r.Target))) })
                                                        .Select(a => new ForeignKey(a.t.source, a.t.target,
                                                                                    a.t.source.Columns.Where(x => a.t.sourceColumns.Contains(x.Name)),
                                                                                    a.t.target.Columns.Where(x => a.t.targetColumns.Contains(x.Name))));

            return new DataSchema(tables.Values, foreignKeys);
        }

        /// <summary>
        /// Returns null instead of throwing for a missing key, which lets the foreign-key query
        /// filter unresolved tables with a plain null check.
        /// </summary>
        private static TValue Get<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
        {
            return dictionary.TryGetValue(key, out var val) ? val : null;
        }

        private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
        {
            if (connection is null) throw new ArgumentNullException(nameof(connection));
            try
            {
                // Passes a null restriction list alongside the schema GUID, so the rowset covers
                // every catalog object rather than a filtered subset.
                var schemaGuid = OleDbSchemaReflection.GetOleDbSchemaGuidPropetyValue(connection, "Tables");
                var schemaTable = OleDbSchemaReflection.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, null });
                if (schemaTable == null)
                    return Enumerable.Empty<TableData>();
                // TABLE_TYPE is matched case-insensitively, and only TABLE and VIEW rows are kept;
                // any other type maps to Unknown and is dropped. The ToList call makes errors
                // surface inside this try block rather than later during enumeration.
                return schemaTable.Rows.Cast<DataRow>()
                    .Select(row => new { row, type = ResolveDbTableType(Convert.ToString(row[TableSchema.Type], InvariantCulture)) })
                    .Where(a => a.type == DbTableType.Table || a.type == DbTableType.View)
                    .Select(a => new { a, t = (schema: Convert.ToString(a.row[TableSchema.Schema], InvariantCulture), name: Convert.ToString(a.row[TableSchema.Name], InvariantCulture), desc: Convert.ToString(a.row[TableSchema.Description], InvariantCulture)) })
                    .Select(a => new TableData(a.t.schema, a.t.name, a.a.type)).ToList();
            }
            catch
            {
                // Any failure, including a provider that does not support the rowset, yields no
                // tables, and GetSchema then also drops every foreign key.
                return Enumerable.Empty<TableData>();
            }
        }

        private static IEnumerable<ColumnData> GetColumns(DbConnection connection)
        {
            if (connection is null) throw new ArgumentNullException(nameof(connection));
            // These two calls sit outside the try block, so unlike the other fetchers, an
            // exception raised here reaches GetSchema's caller.
            var schemaGuid = OleDbSchemaReflection.GetOleDbSchemaGuidPropetyValue(connection, "Columns");
            var schemaTable = OleDbSchemaReflection.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, null });
            if (schemaTable == null)
                return Enumerable.Empty<ColumnData>();
            // The provider type map is built once per call and shared by every column row through
            // the local ResolveType function.
            var types = ResolveProviderTypes(connection);
            // DATA_TYPE is matched as a string against the NativeDataType codes from the DataTypes
            // collection; a code with no entry maps to object. A matched entry yields null when
            // its DataType name could not be loaded.
            Type ResolveType(string type) => types.ContainsKey(type) ? types[type].DataType : typeof(object);

            try
            {
                return schemaTable.Rows.Cast<DataRow>()
                    .Select(row => new { row, t = (schema: Convert.ToString(row[ColumnSchema.SchemaName], InvariantCulture), table: Convert.ToString(row[ColumnSchema.TableName], InvariantCulture), name: Convert.ToString(row[ColumnSchema.ColumnName], InvariantCulture), dataType: Convert.ToString(row[ColumnSchema.DataType], InvariantCulture)) })
                    .Select(a => new ColumnData(a.t.schema, a.t.table, a.t.name, ResolveType(a.t.dataType)))
                    .ToList();
            }
            catch
            {
                return Enumerable.Empty<ColumnData>();
            }
        }

        private static IDictionary<string, TypeData> ResolveProviderTypes(DbConnection connection)
        {
            if (connection is null) throw new ArgumentNullException(nameof(connection));
            var types = new Dictionary<string, TypeData>();
            try
            {
                // DataTypes is a standard ADO.NET metadata collection that lists one row per
                // provider type.
                foreach (DataRow row in connection.GetSchema("DataTypes").Rows)
                {
                    string typeCode = Convert.ToString(row[DataTypeSchema.NativeDataType], InvariantCulture);
                    // Several provider types can share a native code; the first row seen for a
                    // code wins and later ones are ignored.
                    if (!types.ContainsKey(typeCode))
                    {
                        string providerType = Convert.ToString(row[DataTypeSchema.TypeName], InvariantCulture);
                        string dataType = Convert.ToString(row[DataTypeSchema.DataType], InvariantCulture);
                        types.Add(typeCode, new TypeData(typeCode, providerType, dataType));
                    }
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            // If reading fails partway through, the entries gathered before the failure are still
            // returned, and a total failure returns an empty map.
            return types;
        }

        private static IEnumerable<PrimaryKeyData> GetPrimaryKeys(DbConnection connection)
        {
            if (connection is null) throw new ArgumentNullException(nameof(connection));

            try
            {
                var schemaGuid = OleDbSchemaReflection.GetOleDbSchemaGuidPropetyValue(connection, "Primary_Keys");
                var schemaTable = OleDbSchemaReflection.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, null });
                if (schemaTable == null)
                    return Enumerable.Empty<PrimaryKeyData>();
                // Each row describes one key column, so a composite key yields several
                // PrimaryKeyData values for the same table.
                return schemaTable.Rows.Cast<DataRow>()
                    .Select(row => new { row, t = (tableSchema: Convert.ToString(row[PrimaryKeySchema.TableSchema], InvariantCulture), tableName: Convert.ToString(row[PrimaryKeySchema.TableName], InvariantCulture), columnName: Convert.ToString(row[PrimaryKeySchema.ColumnName], InvariantCulture)) })
                    .Select(a => new PrimaryKeyData(a.t.tableSchema, a.t.tableName, a.t.columnName)).ToList();
            }
            catch
            {
                return Enumerable.Empty<PrimaryKeyData>();
            }
        }

        private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
        {
            if (connection is null) throw new ArgumentNullException(nameof(connection));

            try
            {
                var schemaGuid = OleDbSchemaReflection.GetOleDbSchemaGuidPropetyValue(connection, "Foreign_Keys");
                var schemaTable = OleDbSchemaReflection.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, null });
                if (schemaTable == null)
                    return Enumerable.Empty<ForeignKeyData>();
                // The foreign-key rowset has one row per column pair. Rows are grouped by
                // constraint name plus source and target tables, so FK1 with rows (A→X) and (B→Y)
                // becomes one ForeignKeyData with two relations. The group key does not include
                // column names.
                return schemaTable.Rows.Cast<DataRow>()
                    .Select(row => new { row, t = (name: Convert.ToString(row[ForeignKeySchema.Name], InvariantCulture), sourceTableSchema: Convert.ToString(row[ForeignKeySchema.TableSchema], InvariantCulture), sourceTableName: Convert.ToString(row[ForeignKeySchema.TableName], InvariantCulture), sourceColumnName: Convert.ToString(row[ForeignKeySchema.ColumnName], InvariantCulture), targetTableSchema: Convert.ToString(row[ForeignKeySchema.ReferencedTableSchema], InvariantCulture), targetTableName: Convert.ToString(row[ForeignKeySchema.ReferencedTableName], InvariantCulture), targetColumnName: Convert.ToString(row[ForeignKeySchema.ReferencedColumnName], InvariantCulture)) })
                    .GroupBy(a => (name: a.t.name, sourceTableSchema: a.t.sourceTableSchema, sourceTableName: a.t.sourceTableName, targetTableSchema: a.t.targetTableSchema, targetTableName: a.t.targetTableName), a => a.t)
                    .Select(constraint => new ForeignKeyData(constraint.Key.name, constraint.Key.sourceTableSchema, constraint.Key.sourceTableName, constraint.Key.targetTableSchema, constraint.Key.targetTableName, constraint.Select(relation => new ForeignKeyData.Relation(relation.sourceColumnName, relation.targetColumnName)))).ToList();
            }
            catch
            {
                // Failure here removes only the relations; the tables and columns are still
                // returned.
                return Enumerable.Empty<ForeignKeyData>();
            }
        }

        /// <summary>
        /// Every cell is converted with the invariant culture, so numeric type codes and names
        /// produce the same strings on any machine locale.
        /// </summary>
        private static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;

        /// <summary>
        /// Maps the raw TABLE_TYPE text to the private enum; the upper-casing makes "table" and
        /// "Table" both match.
        /// </summary>
        private static DbTableType ResolveDbTableType(string value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));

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

        /// <summary>
        /// Only Table and View survive GetTableSchema's filter; Unknown marks every other object
        /// type.
        /// </summary>
        private enum DbTableType
        {
            Table,
            View,
            Unknown
        }

        /// <summary>
        /// Holds one row of the Tables rowset, reduced to the fields GetSchema needs to build a
        /// Table.
        /// </summary>
        private struct TableData
        {
            public readonly string Schema;
            public readonly string Name;
            public readonly DbTableType TableType;

            public TableData(string schema, string name, DbTableType type)
            {
                Schema = schema;
                Name = name;
                TableType = type;
            }
        }

        /// <summary>
        /// Holds one column row with its type already resolved through the provider type map.
        /// </summary>
        private struct ColumnData
        {
            public readonly string Schema;
            public readonly string Table;
            public readonly string Name;
            public readonly Type DataType;

            public ColumnData(string schema, string table, string name, Type dataType)
            {
                Schema = schema;
                Table = table;
                Name = name;
                DataType = dataType;
            }
        }

        /// <summary>
        /// Holds one DataTypes row, keyed by the provider's native type code.
        /// </summary>
        private struct TypeData
        {
            public readonly string TypeCode;
            public readonly string ProviderType;
            public readonly Type DataType;

            /// <summary>
            /// Type.GetType with throwOnError false returns null rather than throwing when the type
            /// name cannot be resolved, so DataType may be null.
            /// </summary>
            public TypeData(string typeCode, string providerType, string dataType) : this(typeCode, providerType, Type.GetType(dataType, false))
            {
                // do nothing
            }

            public TypeData(string typeCode, string providerType, Type dataType)
            {
                TypeCode = typeCode;
                ProviderType = providerType;
                DataType = dataType;
            }
        }

        /// <summary>
        /// Holds one primary-key column; GetSchema groups these values by table.
        /// </summary>
        private struct PrimaryKeyData
        {
            public readonly string TableSchema;
            public readonly string TableName;
            public readonly string ColumnName;

            public PrimaryKeyData(string tableSchema, string tableName, string columnName)
            {
                TableSchema = tableSchema;
                TableName = tableName;
                ColumnName = columnName;
            }
        }

        /// <summary>
        /// Holds one foreign-key constraint, with its column pairs gathered in Relations.
        /// </summary>
        private struct ForeignKeyData
        {
            public readonly string Name;
            public readonly string SourceTableSchema;
            public readonly string SourceTableName;
            public readonly string TargetTableSchema;
            public readonly string TargetTableName;
            /// <summary>
            /// Relations is a deferred projection over the grouped rows from GetForeignKeys, which
            /// have already been read into memory by that point.
            /// </summary>
            public readonly IEnumerable<Relation> Relations;

            public ForeignKeyData(string name, string sourceTableSchema, string sourceTableName, string targetTableSchema, string targetTableName, IEnumerable<Relation> relations)
            {
                Name = name;
                SourceTableSchema = sourceTableSchema;
                SourceTableName = sourceTableName;
                TargetTableSchema = targetTableSchema;
                TargetTableName = targetTableName;
                Relations = relations;
            }

            /// <summary>
            /// Pairs a referencing column with the column it refers to.
            /// </summary>
            public struct Relation
            {
                public readonly string Source;
                public readonly string Target;

                public Relation(string source, string target)
                {
                    Source = source;
                    Target = target;
                }
            }
        }

        /// <summary>
        /// These column names belong to the OLE DB Columns schema rowset.
        /// </summary>
        private static class ColumnSchema
        {
            public const string SchemaName = "TABLE_SCHEMA";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "COLUMN_NAME";
            public const string DataType = "DATA_TYPE";
        }

        /// <summary>
        /// These column names belong to the OLE DB Tables schema rowset.
        /// </summary>
        private static class TableSchema
        {
            public const string Schema = "TABLE_SCHEMA";
            public const string Name = "TABLE_NAME";
            public const string Type = "TABLE_TYPE";
            public const string Description = "DESCRIPTION";
        }

        /// <summary>
        /// These column names belong to the ADO.NET DataTypes metadata collection rather than to an
        /// OLE DB rowset.
        /// </summary>
        private static class DataTypeSchema
        {
            public const string NativeDataType = "NativeDataType";
            public const string TypeName = "TypeName";
            public const string DataType = "DataType";
        }

        /// <summary>
        /// These column names belong to the OLE DB Primary_Keys schema rowset.
        /// </summary>
        private static class PrimaryKeySchema
        {
            public const string TableSchema = "TABLE_SCHEMA";
            public const string TableName = "TABLE_NAME";
            public const string ColumnName = "COLUMN_NAME";
        }

        /// <summary>
        /// In the Foreign_Keys rowset, the FK_ columns describe the referencing side and the PK_
        /// columns describe the referenced side.
        /// </summary>
        private static class ForeignKeySchema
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
    }
}
