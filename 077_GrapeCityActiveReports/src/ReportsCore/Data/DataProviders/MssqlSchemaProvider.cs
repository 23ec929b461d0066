/*
 * Reads the tables, views, columns, primary keys and foreign keys of a SQL Server database from
 * INFORMATION_SCHEMA views and builds a DataSchema from them. GetSchema takes a connection that is
 * already open. It first runs TablesQuery through GetTableSchema, which keeps only user tables and
 * views and maps each native column type to a CLR type through DataTypeMappings. It then runs
 * ForeignKeysQuery through GetForeignKeys and resolves each key against the table dictionary built
 * in the first step. Both readers are read fully into memory before they are disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	public class MssqlSchemaProvider
        : GrapeCity.ActiveReports.Extensibility.Data.IDbSchemaProvider
    {
        #region Queries

        /// <summary>
        /// Unions every table column (flag 0) with every column named by a PRIMARY KEY constraint
        /// (flag 1, other fields NULL), then groups by table, schema and column. MAX ignores NULLs,
        /// so the type, nullability and table type come from the column branch, and IS_PRIMARY_KEY
        /// is 1 when the column is in both branches. For example, an Id column gives rows (int, NO,
        /// BASE TABLE, 0) and (NULL, NULL, NULL, 1), which collapse to (int, NO, BASE TABLE, 1).
        /// </summary>
        private const string TablesQuery = @"SELECT TABLE_NAME, TABLE_SCHEMA, COLUMN_NAME, MAX(DATA_TYPE) AS DATA_TYPE,
																MAX(IS_NULLABLE) AS IS_NULLABLE, MAX(TABLE_TYPE) AS TABLE_TYPE,
																		MAX(IS_PRIMARY_KEY) AS IS_PRIMARY_KEY FROM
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
																GROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME";

        /// <summary>
        /// Returns one row per foreign key column. Each row pairs the referencing column (FK_
        /// aliases) with the referenced key column (PK_ aliases) at the same ORDINAL_POSITION. A
        /// two-column key therefore gives two rows with the same FK_NAME.
        /// </summary>
        private const string ForeignKeysQuery = @"SELECT  
																	 KCU1.CONSTRAINT_NAME AS FK_NAME 
																	,KCU1.TABLE_SCHEMA AS FK_TABLE_SCHEMA
																	,KCU1.TABLE_NAME AS FK_TABLE_NAME 
																	,KCU1.COLUMN_NAME AS FK_COLUMN_NAME 
																	,KCU2.CONSTRAINT_NAME AS PK_NAME 
																		,KCU2.TABLE_SCHEMA AS PK_TABLE_SCHEMA
																	,KCU2.TABLE_NAME AS PK_TABLE_NAME 
																	,KCU2.COLUMN_NAME AS PK_COLUMN_NAME 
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
        #endregion

        /// <summary>
        /// Used when converting reader values to strings, so the results do not depend on the
        /// current thread's culture.
        /// </summary>
        protected static System.Globalization.CultureInfo InvariantCulture { get { return System.Globalization.CultureInfo.InvariantCulture; } }

		/// <summary>
		/// Limits stored on the type mappings below; the nchar and nvarchar limit is half the char
		/// and varchar limit.
		/// </summary>
		private const int MaxBinarySize = 8000;
		private const int MaxCharSize = 8000;
		private const int MaxNCharSize = 4000;
		private const int MaxPrecision = 38;

		/// <summary>
		/// Tables are keyed by DbName so that foreign keys can find their source and target tables.
		/// ToDictionary throws on a duplicate key. The indexer in the foreign key step throws if a
		/// key refers to a table that is not in the dictionary.
		/// </summary>
		public DataSchema GetSchema(System.Data.Common.DbConnection connection)
		{
			var conn = connection as System.Data.SqlClient.SqlConnection;
			// Both queries run directly on this connection; the provider neither opens nor closes
			// it.
			if (conn.State != System.Data.ConnectionState.Open)
				throw new System.InvalidOperationException("The connection is not open.");

			// GetTableSchema is an iterator, so its query runs here, when ToDictionary enumerates
			// it. Only the PrimaryKey bit of Constraints reaches Column; NotNullable is not passed
			// on.
			var tables = GetTableSchema(conn).Select(a => new Table(new DbName(a.Name, a.Schema), a.TableType == DbTableType.View ? TableType.View : TableType.Table, a.Columns.Select(b => new Column(b.Name, b.DataType, (b.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey)))).ToDictionary(a => a.Name);
			// Key columns are chosen by name: each table's columns are filtered by the name sets
			// taken from Relations, so their order follows the table, not the key. This query is
			// deferred, but it reads only the buffered list and the dictionary.
			var foreignKeys = GetForeignKeys(conn).Select(a => new { Data = a, Tables = new { source = tables[new DbName(a.SourceTableName, a.SourceTableSchema)], target = tables[new DbName(a.TargetTableName, a.TargetTableSchema)], sourceColumns = new HashSet<string>(a.Relations.Select(b => b.Source)), targetColumns = new HashSet<string>(a.Relations.Select(b => b.Target)) } }).Select(a => new ForeignKey(a.Tables.source, a.Tables.target, a.Tables.source.Columns.Where(c => a.Tables.sourceColumns.Contains(c.Name)), a.Tables.target.Columns.Where(c => a.Tables.targetColumns.Contains(c.Name))));

			return new DataSchema(tables.Values, foreignKeys);
		}

		private static IEnumerable<ForeignKeyData> GetForeignKeys(SqlConnection a)
		{
			using (var command = a.CreateCommand())
			{ 
				command.CommandText = ForeignKeysQuery;
				using (var reader = command.ExecuteReader())
				{
					// Source is read from the FK_ columns and target from the PK_ columns, so a
					// ForeignKeyData points from the referencing table to the referenced one. Rows
					// are grouped by key name and both tables to gather a composite key's column
					// pairs. ToList is required because the reader is disposed when the using
					// block ends, and a lazy result would read from a closed reader.
					return reader.ReadAll().Select(f => new { record = f, data = new { name = f.GetString(ForeignKeySchema.Name), sourceTableSchema = f.GetString(ForeignKeySchema.TableSchema), sourceTableName = f.GetString(ForeignKeySchema.TableName), sourceColumn = f.GetString(ForeignKeySchema.ColumnName), targetTableSchema = f.GetString(ForeignKeySchema.ReferencedTableSchema), targetTableName = f.GetString(ForeignKeySchema.ReferencedTableName), targetColumn = f.GetString(ForeignKeySchema.ReferencedColumnName) } }).GroupBy(g => new { name = g.data.name, sourceTableSchema = g.data.sourceTableSchema, sourceTableName = g.data.sourceTableName, targetTableSchema = g.data.targetTableSchema, targetTableName = g.data.targetTableName }, h => h.data).Select(i => new ForeignKeyData(i.Key.name, i.Key.sourceTableSchema, i.Key.sourceTableName, i.Key.targetTableSchema, i.Key.targetTableName, i.Select(b => new ForeignKeyData.Relation(b.sourceColumn, b.targetColumn)))).ToList();
				}
			}
		}

        /// <summary>
        /// As an iterator, this method runs nothing until the caller enumerates it, and the command
        /// and reader stay open until enumeration ends. All rows are first buffered into groups,
        /// one group per table or view, and each group is then yielded as a TableData.
        /// </summary>
        private static IEnumerable<TableData> GetTableSchema(SqlConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = TablesQuery;
				using (var reader = command.ExecuteReader())
				{
					// GetTableType runs on every row before the filter, so a TABLE_TYPE it does
					// not recognize throws ArgumentException and stops the whole read.
					// IS_PRIMARY_KEY is compared through its invariant string form, so only the
					// value 1 marks a key.
					var list = reader.ReadAll().Select(a => new
					{
						record = a,
						type = GetTableType(a.GetString("TABLE_TYPE"))
					}).Where(a => a.type == DbTableType.Table || a.type == DbTableType.View).Select(a =>
                        new
                        {
                            Schema = Convert.ToString(a.record["TABLE_SCHEMA"], InvariantCulture),
                            Name = Convert.ToString(a.record["TABLE_NAME"], InvariantCulture),
                            Type = a.type,
                            ColumnName = Convert.ToString(a.record["COLUMN_NAME"], InvariantCulture),
                            ColumnType = Convert.ToString(a.record["DATA_TYPE"], InvariantCulture),
                            IsNullable = Convert.ToString(a.record["IS_NULLABLE"], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
                            IsPrimaryKey = Convert.ToString(a.record["IS_PRIMARY_KEY"], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase)
                        }).GroupBy(a => new { a.Schema, a.Name, a.Type }).ToList();

					foreach (var table in list)
					{
                        // Flags combine: a non-nullable key column gets PrimaryKey | NotNullable,
                        // which is 3, and a nullable non-key column stays None.
                        yield return new TableData(table.Key.Schema, table.Key.Name, table.Key.Type, table.Select(a =>
                            new ColumnData(a.ColumnName, DataTypeMappings.GetMappedType(a.ColumnType), ColumnData.Constraint.None
                                                    | (a.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey :  ColumnData.Constraint.None)
                                                    | (a.IsNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable))));
					}
				}
			}
		}


		/// <summary>
		/// Raw table description; Columns is a lazy projection over a group that is already
		/// buffered.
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

		/// <summary>
		/// Raw column description; Constraints is a flag set, so one column can be both a primary
		/// key and not nullable.
		/// </summary>
		protected struct ColumnData
		{
			[Flags]
			public enum Constraint { None = 0, PrimaryKey = 1, NotNullable = 2 }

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
		/// Only Table and View rows pass the GetTableSchema filter; the system kinds let
		/// GetTableType classify those rows so they can be dropped.
		/// </summary>
		protected enum DbTableType { Table = 0, View = 1, SystemTable = 2, SystemView = 3 }

		/// <summary>
		/// Matches case-insensitively, so 'view' and 'VIEW' both give View. Null throws
		/// ArgumentNullException and any value not listed throws ArgumentException.
		/// </summary>
		protected static DbTableType GetTableType(string value)
		{
			if (value == null)
				throw new System.ArgumentNullException("value");

			switch (value.ToUpperInvariant())
			{
				case "TABLE":
				case "USER":
                case "BASE TABLE":
					return DbTableType.Table;
				case "VIEW":
					return DbTableType.View;
				case "SYSTEM TABLE":
				// Synonyms are classed as system tables and so are left out of the schema.
				case "SYNONYM":
				case "ACCESS TABLE":
					return DbTableType.SystemTable;
				case "SYSTEM VIEW":
					return DbTableType.SystemView;

				default:
					throw new System.ArgumentException(string.Format("Unsupported table type {0}.", value));
			}
		}

		/// <summary>
		/// Result column names of TablesQuery; GetTableSchema writes the same names as literals, so
		/// a rename has to change both places.
		/// </summary>
		private static class TableSchema
		{
			public const string Schema = "TABLE_SCHEMA";
			public const string Name = "TABLE_NAME";
			public const string Type = "TABLE_TYPE";
		}

		private static class ColumnSchema
		{
			public const string Name = "COLUMN_NAME";
			public const string IsNullable = "IS_NULLABLE";
			public const string DataType = "DATA_TYPE";
			public const string IsKey = "IS_PRIMARY_KEY";
		}

		/// <summary>
		/// Aliases returned by ForeignKeysQuery; FK_ names describe the referencing side and PK_
		/// names the referenced side.
		/// </summary>
		private static class ForeignKeySchema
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
		/// Source is the referencing table and Target the referenced one, as filled by
		/// GetForeignKeys. Relations holds one pair per key column.
		/// </summary>
		protected struct ForeignKeyData
		{
			public readonly string Name;
			public readonly string SourceTableSchema;
			public readonly string SourceTableName;
			public readonly string TargetTableSchema;
			public readonly string TargetTableName;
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
			/// One column pair of a key: Source is the referencing column and Target is the column
			/// it refers to.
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

		#region Mappings

		private static class DataTypeMappings
		{
			private static readonly IEnumerable<DataTypeMapping> DataTypes = new List<DataTypeMapping> {
				new DataTypeMapping("text", typeof(string)),
				new DataTypeMapping("ntext", typeof(string)),
				new DataTypeMapping("int", typeof(int)),
				new DataTypeMapping("smallint", typeof(short)),
				new DataTypeMapping("tinyint", typeof(byte)),
				new DataTypeMapping("bigint", typeof(long)),
				new DataTypeMapping("money", typeof(decimal)),
				new DataTypeMapping("smallmoney", typeof(decimal)),
				new DataTypeMapping("bit", typeof(bool)),
				new DataTypeMapping("real", typeof(float)),
				new DataTypeMapping("datetime", typeof(DateTime)),
				new DataTypeMapping("smalldatetime", typeof(DateTime)),
				new DataTypeMapping("date", typeof(DateTime)),
				new DataTypeMapping("time", typeof(TimeSpan)),
				new DataTypeMapping("datetime2", typeof(DateTime)),
				new DataTypeMapping("datetimeoffset", typeof(DateTimeOffset)),
				new DataTypeMapping("timestamp", typeof(byte[])),
                new DataTypeMapping("image", typeof(byte[])),
                new DataTypeMapping("uniqueidentifier", typeof(Guid)),
                new DataTypeMapping("table", typeof(Table)),

                new DataTypeMapping("char", typeof(string), MaxCharSize),
				new DataTypeMapping("nchar", typeof(string), MaxNCharSize),
                new DataTypeMapping("varchar", typeof(string), MaxCharSize) { IsLargeType = true },
                new DataTypeMapping("nvarchar", typeof(string), MaxNCharSize) { IsLargeType = true },
                new DataTypeMapping("binary", typeof(byte[]), MaxBinarySize),
                new DataTypeMapping("varbinary", typeof(byte[]), MaxBinarySize) { IsLargeType = true },
                new DataTypeMapping("float", typeof(double), MaxPrecision, false),
				new DataTypeMapping("decimal", typeof(decimal), MaxPrecision, true),
				new DataTypeMapping("numeric", typeof(decimal), MaxPrecision, true)
			};

			/// <summary>
			/// Returns the type of the first entry whose name equals the input exactly. The
			/// comparison is ordinal and case-sensitive, so 'INT' does not match 'int'. Names with
			/// no entry, such as xml, and a null input give object.
			/// </summary>
			public static Type GetMappedType(string a)
			{
				var nativeDataType = a;
				var type = DataTypes.FirstOrDefault(b => b.Name == nativeDataType);
				return type == null ? typeof(object) : type.Type;
			}

            /// <summary>
            /// Stores a native type name with its CLR type and optional limits. The three-argument
            /// constructor keeps its number as MaxSize, while the four-argument one keeps it as
            /// MaxPrecision along with the scale flag. For example, float gets MaxPrecision 38 and
            /// IsVarScale false, while decimal gets 38 and true.
            /// </summary>
            private class DataTypeMapping
            {
                public DataTypeMapping(string a, Type b) : this(a, b, null, null, false) { }
                public DataTypeMapping(string a, Type b, int? c) : this(a, b, c, null, false) { }
                public DataTypeMapping(string a, Type b, int? c, bool d) : this(a, b, null, c, d) { }
                private DataTypeMapping(string a, Type b, int? c, int? d, bool e) 
                {
                    Name = a;
                    Type = b;
                    MaxSize = c;
                    MaxPrecision = d;
                    IsVarScale = e;
                }

                public string Name { get; private set; }
                public Type Type { get; private set; }
                public int? MaxSize { get; private set; }
                public int? MaxPrecision { get; private set; }
                public bool IsVarScale { get; private set; }
                /// <summary>
                /// The only settable property, so the variable-length entries set it in their
                /// object initializers.
                /// </summary>
                public bool IsLargeType { get; set; }
		}
		}
		#endregion
	}
}
