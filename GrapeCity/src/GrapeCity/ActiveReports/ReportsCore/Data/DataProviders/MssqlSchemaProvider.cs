/*
 * Reads the tables, views, columns, primary keys and foreign keys of a SQL Server database through
 * an open connection and turns them into a DataSchema. GetSchema runs two INFORMATION_SCHEMA
 * queries in turn. GetTableSchema yields one TableData per user table or view, with column types
 * mapped to CLR types by TypeMapper. GetForeignKeys folds per-column key rows into ForeignKeyData.
 * GetSchema then indexes the tables by schema-qualified name and resolves each foreign key's
 * tables and columns against that index, so the table query must be fully read first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;

#pragma warning disable 1591
namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    public class MssqlSchemaProvider : IDbSchemaProvider
    {
        /// <summary>
        /// Category that GetTableType gives to the raw TABLE_TYPE text; GetTableSchema keeps only
        /// Table and View rows, so the two system values only mark rows to drop.
        /// </summary>
        protected enum DbTableType
        {
            Table,
            View,
            SystemTable,
            SystemView
        }

        /// <summary>
        /// One table or view as read by GetTableSchema; Columns is a lazy projection over that
        /// table's grouped rows, so it is rebuilt on each enumeration.
        /// </summary>
        protected struct TableData
        {
            public readonly string Schema;
            public readonly string Name;
            public readonly DbTableType TableType;
            public readonly IEnumerable<ColumnData> Columns;

            public TableData(string schema, string name, DbTableType type, IEnumerable<ColumnData> columns)
            {
                Schema = schema;
                Name = name;
                TableType = type;
                Columns = columns;
            }
        }

        protected struct ColumnData
        {
            /// <summary>
            /// Bit flags, so values combine: a primary-key column that does not allow NULL carries
            /// PrimaryKey | NotNullable, value 3.
            /// </summary>
            [Flags]
            public enum Constraint
            {
                None                 = 0,
                PrimaryKey           = 1 << 0,
                NotNullable          = 1 << 1
            }

            public readonly string Name;
            public readonly Type DataType;
            public readonly Constraint Constraints;
            
            public ColumnData(string name, Type dataType, Constraint constraints)
            {
                Name = name;
                DataType = dataType;
                Constraints = constraints;
            }
        }

        /// <summary>
        /// One foreign-key constraint with its schema-qualified source and target tables; Relations
        /// pairs each source column with the target column it references, one entry per key column.
        /// </summary>
        protected struct ForeignKeyData
        {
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

            public readonly string Name;
            public readonly string SourceTableSchema;
            public readonly string SourceTableName;
            public readonly string TargetTableSchema;
            public readonly string TargetTableName;
            public readonly IEnumerable<Relation> Relations;

            public ForeignKeyData(
                string name,
                string sourceTableSchema,
                string sourceTableName,
                string targetTableSchema,
                string targetTableName,
                IEnumerable<Relation> relations)
            {
                Name = name;
                SourceTableSchema = sourceTableSchema;
                SourceTableName = sourceTableName;
                TargetTableSchema = targetTableSchema;
                TargetTableName = targetTableName;
                Relations = relations;
            }
        }


        /// <summary>
        /// Builds the schema in two passes, tables first, because the foreign keys are resolved
        /// against the finished table dictionary.
        /// </summary>
        public DataSchema GetSchema(DbConnection connection)
        {
            var cn = connection as SqlConnection;
           
            // Both queries run on the caller's connection as given; it is neither opened nor
            // closed here, so the caller owns its lifetime.
            if (cn.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }

            // Tables are keyed by a DbName built from name and schema, so equal names in different
            // schemas stay apart; ToDictionary throws ArgumentException if the same key comes back
            // twice. Views become TableType.View and every other kept row becomes TableType.Table;
            // only the PrimaryKey flag is carried into Column.
            var tables =
                GetTableSchema(cn)
                    .Select(
                        a =>
                            new Table(
                                new DbName(a.Name, a.Schema),
                                a.TableType == DbTableType.View ? TableType.View : TableType.Table,
                                a.Columns.Select(by => new Column(by.Name, by.DataType, (by.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey))))
                    .ToDictionary(a => a.Name);

            // Each key's source and target must be among the kept tables, since the dictionary
            // indexer throws KeyNotFoundException for a name it lacks; the lookup relies on
            // separately built DbName values comparing equal. Key columns are picked by filtering
            // each table's Columns against a hash set, so they come out in the table's column
            // order, not in the order of the relations.
            var keys =
                GetForeignKeys(cn)
                    .Select(
                        c =>
                            new 
                            { 
                                a = c, 
                                t = 
                                    new 
                                    { 
                                        source = tables[new DbName(c.SourceTableName, c.SourceTableSchema)], 
                                        target = tables[new DbName(c.TargetTableName, c.TargetTableSchema)],
                                        sourceColumns = new HashSet<string>(c.Relations.Select(by => by.Source)),
                                        targetColumns = new HashSet<string>(c.Relations.Select(by => by.Target))
                                    }
                            })
                    .Select(a => new ForeignKey(a.t.source, a.t.target, a.t.source.Columns.Where(col => a.t.sourceColumns.Contains(col.Name)), a.t.target.Columns.Where(col => a.t.targetColumns.Contains(col.Name))));

            // keys is still an unevaluated query here, so its table lookups happen whenever the
            // DataSchema walks it, after the key rows were already read into a list.
            return new DataSchema(tables.Values, keys);
        }

        /// <summary>
        /// Reads one row per foreign-key column pair and folds the rows of each constraint into one
        /// ForeignKeyData. The grouping key holds the constraint name and both tables, so a
        /// two-column key giving rows (CustomerId to Id, RegionId to Code) becomes one entry with
        /// two Relations. ToList reads every row before the using blocks dispose the reader and
        /// command.
        /// </summary>
        private static IEnumerable<ForeignKeyData> GetForeignKeys(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = ForeignKeysQuery;
                using (var reader = cmd.ExecuteReader())
                {
                    return 
                            reader
                                .ReadAll()
                                .Select(ce => new { 
                                    name = ce.GetString(ForeignKeyFields.Name), 
                                    sourceTableSchema = ce.GetString(ForeignKeyFields.TableSchema),
                                    sourceTableName = ce.GetString(ForeignKeyFields.TableName), 
                                    sourceColumn = ce.GetString(ForeignKeyFields.ColumnName),  
                                    targetTableSchema = ce.GetString(ForeignKeyFields.ReferencedTableSchema), 
                                    targetTableName  = ce.GetString(ForeignKeyFields.ReferencedTableName), 
                                    targetColumn = ce.GetString(ForeignKeyFields.ReferencedColumnName)})
                                .GroupBy(ci => new { name = ci.name, sourceTableSchema = ci.sourceTableSchema, sourceTableName = ci.sourceTableName, targetTableSchema = ci.targetTableSchema, targetTableName = ci.targetTableName }, ci => ci)
                                .Select(ci => new ForeignKeyData(ci.Key.name, ci.Key.sourceTableSchema, ci.Key.sourceTableName, ci.Key.targetTableSchema, ci.Key.targetTableName, ci.Select(by => new ForeignKeyData.Relation(by.sourceColumn, by.targetColumn))))
                                .ToList();
                }
            }
        }

        /// <summary>
        /// The first half of the UNION gives one row per column of every table and view, with
        /// IS_PRIMARY_KEY 0. The second half gives one row per primary-key column, with 1 and NULL
        /// elsewhere. UNION takes its column names from the first half, so the alias PK still lands
        /// in IS_PRIMARY_KEY. Grouping with MAX merges the pair, since MAX ignores NULL: for a key
        /// column Id, rows (int, NO, BASE TABLE, 0) and (NULL, NULL, NULL, 1) collapse to (int, NO,
        /// BASE TABLE, 1).
        /// </summary>
        private const string TablesQuery = @"SELECT " + TableFields.Name + ", " + TableFields.Schema + ", " + ColumnFields.Name + ", MAX(" + ColumnFields.DataType + ") AS " + ColumnFields.DataType + @",
                                    MAX(" + ColumnFields.IsNullable + ") AS " + ColumnFields.IsNullable + ", MAX(" + TableFields.Type + ") AS " + TableFields.Type + @",
                                    MAX(" + ColumnFields.IsKey + ") AS " + ColumnFields.IsKey +
                                    @" FROM
                                (
											SELECT Objects.TABLE_NAME, Objects.TABLE_SCHEMA, Columns.COLUMN_NAME, 
												Columns.DATA_TYPE, Columns.IS_NULLABLE, TABLE_TYPE, 0 AS IS_PRIMARY_KEY
											FROM INFORMATION_SCHEMA.TABLES AS Objects 
											INNER JOIN INFORMATION_SCHEMA.COLUMNS Columns ON Objects.TABLE_SCHEMA = Columns.TABLE_SCHEMA 
											AND Objects.TABLE_NAME = Columns.TABLE_NAME
										UNION
											SELECT B.TABLE_NAME, B.TABLE_SCHEMA, B.COLUMN_NAME, NULL AS DATA_TYPE, NULL AS IS_NULLABLE,
												NULL AS TABLE_TYPE, 1 AS PK  
											FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS A, INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE B 
											WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND A.CONSTRAINT_NAME = B.CONSTRAINT_NAME
								) AS CombinedData
								GROUP BY " + TableFields.Name + ","+TableFields.Schema+"," + ColumnFields.Name;

        /// <summary>
        /// Each referential constraint joins to its own key columns (KCU1) and to the columns of
        /// the unique or primary key it references (KCU2). Matching ORDINAL_POSITION pairs the nth
        /// foreign-key column with the nth referenced column, giving one row per pair rather than a
        /// cross product.
        /// </summary>
        private const string ForeignKeysQuery = @"SELECT  
									 KCU1.CONSTRAINT_NAME AS " + ForeignKeyFields.Name +
                                    @" ,KCU1.TABLE_SCHEMA AS " + ForeignKeyFields.TableSchema +
                                    @",KCU1.TABLE_NAME AS " + ForeignKeyFields.TableName +
                                    @",KCU1.COLUMN_NAME AS " + ForeignKeyFields.ColumnName +
                                    @",KCU2.CONSTRAINT_NAME AS " + ForeignKeyFields.ReferencedKeyName +
                                    @" ,KCU2.TABLE_SCHEMA AS " + ForeignKeyFields.ReferencedTableSchema + 
                                    @",KCU2.TABLE_NAME AS " + ForeignKeyFields.ReferencedTableName +
                                    @",KCU2.COLUMN_NAME AS " + ForeignKeyFields.ReferencedColumnName + 
                                    @"
								FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS RC 

								INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU1 
									ON KCU1.CONSTRAINT_CATALOG = RC.CONSTRAINT_CATALOG  
									AND KCU1.CONSTRAINT_SCHEMA = RC.CONSTRAINT_SCHEMA 
									AND KCU1.CONSTRAINT_NAME = RC.CONSTRAINT_NAME 

								INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU2 
									ON KCU2.CONSTRAINT_CATALOG = RC.UNIQUE_CONSTRAINT_CATALOG  
									AND KCU2.CONSTRAINT_SCHEMA = RC.UNIQUE_CONSTRAINT_SCHEMA 
									AND KCU2.CONSTRAINT_NAME = RC.UNIQUE_CONSTRAINT_NAME 
									AND KCU2.ORDINAL_POSITION = KCU1.ORDINAL_POSITION ";
       
        /// <summary>
        /// Column aliases for ForeignKeysQuery, used again as the names GetForeignKeys reads, so
        /// the query and the reader stay in step through one constant.
        /// </summary>
        private static class ForeignKeyFields
        {
            public const string Name = "FK_NAME";
            public const string TableSchema = "FK_TABLE_SCHEMA";
            public const string TableName = "FK_TABLE_NAME";
            public const string ColumnName = "FK_COLUMN_NAME";
            public const string ReferencedTableSchema = "PK_TABLE_SCHEMA";
            public const string ReferencedTableName = "PK_TABLE_NAME";
            public const string ReferencedColumnName = "PK_COLUMN_NAME";
            public const string ReferencedKeyName = "PK_NAME";
        }

        /// <summary>
        /// These names are also the INFORMATION_SCHEMA column names that the inner SELECTs of
        /// TablesQuery spell out literally, so the outer query and the reader find them only while
        /// both spellings agree.
        /// </summary>
        private static class TableFields
        {
            public const string Schema = "TABLE_SCHEMA";
            public const string Name = "TABLE_NAME";
            public const string Type = "TABLE_TYPE";
        }

        private static class ColumnFields
        {
            public const string Name = "COLUMN_NAME";
            public const string IsNullable = "IS_NULLABLE";
            public const string DataType = "DATA_TYPE";
            public const string IsKey = "IS_PRIMARY_KEY";
        }

        /// <summary>
        /// An iterator: the query does not run until the result is first enumerated, which
        /// GetSchema forces through ToDictionary. Every row is read and grouped into a list before
        /// the first yield, so the reader is finished before any TableData reaches the caller.
        /// </summary>
        private static IEnumerable<TableData> GetTableSchema(SqlConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = TablesQuery;
                using (var tableReader = cmd.ExecuteReader())
                {
                    // Rows whose TABLE_TYPE is not a table or a view are dropped before
                    // conversion; an unrecognised type makes GetTableType throw, which stops the
                    // whole read. IS_NULLABLE counts as nullable only for YES in any case, and a
                    // column is a key only when IS_PRIMARY_KEY reads as 1.
                    var grouped = 
                        tableReader
                                .ReadAll()
                                .Select(a => new { record = a, type = GetTableType(a.GetString(TableFields.Type))})
                                .Where(a => a.type == DbTableType.Table || a.type == DbTableType.View)
                                .Select(a =>
                                    new
                            {
                                Schema = Convert.ToString(a.record[TableFields.Schema], InvariantCulture),
                                Name = Convert.ToString(a.record[TableFields.Name], InvariantCulture),
                                Type = a.type,
                                ColumnName = Convert.ToString(a.record[ColumnFields.Name], InvariantCulture),
                                ColumnType = Convert.ToString(a.record[ColumnFields.DataType], InvariantCulture),
                                IsNullable = Convert.ToString(a.record[ColumnFields.IsNullable], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
                                IsPrimaryKey = Convert.ToString(a.record[ColumnFields.IsKey], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase)
                            })
                            .GroupBy(a => new { a.Schema, a.Name, a.Type })
                            .ToList();

                    foreach (var a in grouped)
                    {
                        // Constraint flags start from None: a key column adds PrimaryKey and a
                        // column not marked nullable adds NotNullable, so a non-null key column
                        // gets 3 and a nullable plain column stays None. DATA_TYPE text missing
                        // from the type table maps to object.
                        yield return
                            new TableData(a.Key.Schema, a.Key.Name, a.Key.Type,
                                a.Select(
                                    by =>
                                        new ColumnData(by.ColumnName, TypeMapper.GetMappedType(by.ColumnType),
                                            (ColumnData.Constraint.None | (by.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey : 0) | (by.IsNullable ? 0 : ColumnData.Constraint.NotNullable)))));
                    }
                }
            }
        }

        /// <summary>
        /// Matching ignores case through ToUpperInvariant, so view and VIEW both give View.
        /// Synonyms and access tables count as system tables; any other text throws
        /// ArgumentException, and null throws ArgumentNullException.
        /// </summary>
        protected static DbTableType GetTableType(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            switch (value.ToUpperInvariant())
            {
                case "USER":
                case "BASE TABLE":
                case "TABLE":
                    return DbTableType.Table;
                case "VIEW":
                    return DbTableType.View;
                case "SYSTEM TABLE":
                case "SYNONYM":
                    return DbTableType.SystemTable;
                case "SYSTEM VIEW":
                    return DbTableType.SystemView;
                case "ACCESS TABLE":
                    return DbTableType.SystemTable;
            };

            throw new ArgumentException(string.Format("Unsupported table type {0}.", value));
        }

        #region Type Mapper

        private static class TypeMapper
        {
            /// <summary>
            /// Linear search for the first entry whose Name equals the text; string == is ordinal
            /// and case-sensitive, so INT would not match int. Only the Type of the entry is
            /// returned.
            /// </summary>
            public static Type GetMappedType(string nativeDataType)
            {
                var mappedType = DataTypes.FirstOrDefault(r => r.Name == nativeDataType);
                if (mappedType == null)
                    return typeof (object); // Unknown data type due to either user defined data type (not supported) or missing provider, ex. for geometry / geography data types
                return mappedType.Type;
            }

            /// <summary>
            /// Names are unique here, so entry order does not change which type FirstOrDefault
            /// returns. The size and precision values used are compile-time constants, so their
            /// place later in the class does not affect initialization.
            /// </summary>
            private static readonly IEnumerable<NativeDataType> DataTypes = new List<NativeDataType>()
            {
                new NativeDataType("text", typeof (string)),
                new NativeDataType("ntext", typeof (string)),
                new NativeDataType("int", typeof (int)),
                new NativeDataType("smallint", typeof (short)),
                new NativeDataType("tinyint", typeof (byte)),
                new NativeDataType("bigint", typeof (long)),
                new NativeDataType("money", typeof (decimal)),
                new NativeDataType("smallmoney", typeof (decimal)),
                new NativeDataType("bit", typeof (bool)),
                new NativeDataType("real", typeof (float)),
                new NativeDataType("datetime", typeof (DateTime)),
                new NativeDataType("smalldatetime", typeof (DateTime)),
                new NativeDataType("date", typeof (DateTime)),
                new NativeDataType("time", typeof (TimeSpan)),
                new NativeDataType("datetime2", typeof (DateTime)),
                new NativeDataType("datetimeoffset", typeof (DateTimeOffset)),
                new NativeDataType("timestamp", typeof (byte[])),
                new NativeDataType("image", typeof (byte[])),
                new NativeDataType("uniqueidentifier", typeof (Guid)),
                new NativeDataType("table", typeof (Table)),
                new NativeDataType("char", typeof (string), MaxCharSize),
                new NativeDataType("nchar", typeof (string), MaxNCharSize),
                new NativeDataType("varchar", typeof (string), MaxCharSize) { IsLargeType = true },
                new NativeDataType("nvarchar", typeof (string), MaxNCharSize) { IsLargeType = true },
                new NativeDataType("binary", typeof (byte[]), MaxBinarySize),
                new NativeDataType("varbinary", typeof (byte[]), MaxBinarySize) { IsLargeType = true },
                new NativeDataType("float", typeof (double), MaxPrecision, false),
                new NativeDataType("decimal", typeof (decimal), MaxPrecision, true),
                new NativeDataType("numeric", typeof (decimal), MaxPrecision, true)
            };


            /// <summary>
            /// Descriptor for one server type. All three public constructors feed the private one.
            /// MaxSize stays null except for char, nchar, varchar, nvarchar, binary and varbinary,
            /// and MaxPrecision stays null except for float, decimal and numeric.
            /// </summary>
            internal class NativeDataType
            {
                public NativeDataType(string name, Type type)
                    : this(name, type, null, null, false)
                {
                }

                public NativeDataType(string name, Type type, int? maxSize)
                    : this(name, type, maxSize, null, false)
                {
                }

                public NativeDataType(string name, Type type, int? maxPrecision, bool isVarScale)
                    : this(name, type, null, maxPrecision, isVarScale)
                {
                }

                private NativeDataType(string name, Type type, int? maxSize, int? maxPrecision, bool isVarScale)
                {
                    Name = name;
                    Type = type;
                    MaxSize = maxSize;
                    MaxPrecision = maxPrecision;
                    IsVarScale = isVarScale;
                }

                public string Name { get; private set; }

                public Type Type { get; private set; }

                public int? MaxSize { get; private set; }

                public int? MaxPrecision { get; private set; }

                public bool IsVarScale { get; private set; }

                /// <summary>
                /// Unlike the other properties, this one can be set after construction; the
                /// initializers set it to true for varchar, nvarchar and varbinary.
                /// </summary>
                public bool IsLargeType { get; set; }
            }
        }

        #endregion
        /// <summary>
        /// Largest declared length in bytes for char and binary columns. nchar gets half of that
        /// because each of its characters takes two bytes, and 38 is the largest decimal precision
        /// SQL Server allows.
        /// </summary>
        private const int MaxBinarySize = 8000;
        private const int MaxCharSize = 8000;
        private const int MaxNCharSize = 4000;
        private const int MaxPrecision = 38;


        /// <summary>
        /// Shared culture for the Convert.ToString calls, so the schema text read does not vary
        /// with the thread's culture.
        /// </summary>
        protected static CultureInfo InvariantCulture
        {
            get { return CultureInfo.InvariantCulture; }
        }
    }

}
#pragma warning restore 1591
