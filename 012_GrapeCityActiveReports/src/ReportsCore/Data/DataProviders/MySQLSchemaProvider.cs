/*
 * Reads a MySQL database's tables, views, columns and foreign keys through INFORMATION_SCHEMA and
 * builds a DataSchema from them. GetSchema first runs GetTableSchema, which turns one row per
 * column into TableData values, and indexes the resulting tables by name. It then runs
 * GetForeignKeys and keeps only keys whose two ends are both among those tables, matching their
 * columns against the table columns. Both queries use the same open connection one after the
 * other, and when the connection names a database only rows from that schema are kept. The nested
 * structs are intermediate shapes between query rows and the schema model.
 */
namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;
	using System.Globalization;
	using GrapeCity.ActiveReports.Extensibility.Data;
	using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
	using GrapeCity.ActiveReports.Internal;
	
	/// <summary>
	/// Implements methods used to get a schema from a MySQL database
	/// </summary>
	public sealed class MySQLSchemaProvider : IDbSchemaProvider
	{
		/// <summary>
		/// Returns one row per table, schema and column. The inner UNION pairs every column row
		/// with primary-key column rows: a column row has IS_PRIMARY_KEY 0 with its type,
		/// nullability and table type, and a key row has 1 with NULL elsewhere. GROUP BY with MAX
		/// then merges them, so a key column ends with 1 and keeps the non-NULL type values. HAVING
		/// drops groups whose TABLE_TYPE is neither BASE TABLE nor VIEW, including groups that came
		/// only from the key branch and so hold NULL.
		/// </summary>
		private const string TablesQueryTemplate = "SELECT TABLE_NAME, TABLE_SCHEMA, COLUMN_NAME, MAX(DATA_TYPE) AS DATA_TYPE,\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tMAX(IS_NULLABLE) AS IS_NULLABLE, MAX(TABLE_TYPE) AS TABLE_TYPE,\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tMAX(IS_PRIMARY_KEY) AS IS_PRIMARY_KEY FROM\r\n\t\t\t\t\t\t\t\t\t\t\t\t(\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tSELECT Objects.TABLE_NAME, Objects.TABLE_SCHEMA, Columns.COLUMN_NAME, \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tColumns.DATA_TYPE, Columns.IS_NULLABLE, TABLE_TYPE, 0 AS IS_PRIMARY_KEY\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM INFORMATION_SCHEMA.TABLES AS Objects \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN INFORMATION_SCHEMA.COLUMNS Columns ON Objects.TABLE_SCHEMA = Columns.TABLE_SCHEMA \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tAND Objects.TABLE_NAME = Columns.TABLE_NAME\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tUNION\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tSELECT B.TABLE_NAME, B.TABLE_SCHEMA, B.COLUMN_NAME, NULL AS DATA_TYPE, NULL AS IS_NULLABLE,\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tNULL AS TABLE_TYPE, 1 AS PK  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS A, INFORMATION_SCHEMA.KEY_COLUMN_USAGE B \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND A.CONSTRAINT_NAME = B.CONSTRAINT_NAME\r\n\t\t\t\t\t\t\t\t\t\t\t\t) AS CombinedData\r\n\t\t\t\t\t\t\t\t\t\t\t\tGROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME HAVING MAX(TABLE_TYPE) IN ('BASE TABLE','VIEW') ";

		/// <summary>
		/// Returns one row per column of each foreign key: KCU1 is the referencing side and KCU2
		/// the referenced unique constraint. Joining on equal ORDINAL_POSITION pairs the n-th
		/// referencing column with the n-th referenced one, so a key over two columns yields two
		/// rows sharing FK_NAME.
		/// </summary>
		private const string ForeignKeysQuery = "SELECT  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t KCU1.CONSTRAINT_NAME AS FK_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU1.TABLE_SCHEMA AS FK_TABLE_SCHEMA\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU1.TABLE_NAME AS FK_TABLE_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU1.COLUMN_NAME AS FK_COLUMN_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU2.CONSTRAINT_NAME AS PK_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU2.TABLE_SCHEMA AS PK_TABLE_SCHEMA\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU2.TABLE_NAME AS PK_TABLE_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t,KCU2.COLUMN_NAME AS PK_COLUMN_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\tFROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS RC \r\n\r\n\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU1 \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tON KCU1.CONSTRAINT_CATALOG = RC.CONSTRAINT_CATALOG  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU1.CONSTRAINT_SCHEMA = RC.CONSTRAINT_SCHEMA \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU1.CONSTRAINT_NAME = RC.CONSTRAINT_NAME \r\n\r\n\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU2 \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tON KCU2.CONSTRAINT_CATALOG = RC.UNIQUE_CONSTRAINT_CATALOG  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU2.CONSTRAINT_SCHEMA = RC.UNIQUE_CONSTRAINT_SCHEMA \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU2.CONSTRAINT_NAME = RC.UNIQUE_CONSTRAINT_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU2.TABLE_NAME = RC.REFERENCED_TABLE_NAME \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tAND KCU2.ORDINAL_POSITION = KCU1.ORDINAL_POSITION ";

		/// <summary>
		/// One table or view with its columns; Columns is a lazy projection over rows already
		/// grouped in memory.
		/// </summary>
		private struct TableData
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
		/// One column with its mapped CLR type and its key and nullability flags.
		/// </summary>
		private struct ColumnData
		{
			public readonly string Name;
			public readonly Type DataType;
			public readonly Constraint Constraints;
            
			public ColumnData(string name, Type dataType, Constraint constraints)
			{
				Name = name;
				DataType = dataType;
				Constraints = constraints;
			}

			/// <summary>
			/// Flags combine by OR: a primary-key column whose IS_NULLABLE is NO gets PrimaryKey |
			/// NotNullable, value 3, while a nullable non-key column gets None, value 0.
			/// </summary>
			[Flags]
			public enum Constraint
			{
				None = 0,
				PrimaryKey = 1 << 0,
				NotNullable = 1 << 1
			}
		}
		/// <summary>
		/// One foreign key between two tables, with its column pairs in the order the query
		/// returned them.
		/// </summary>
		private struct ForeignKeyData
		{
			public readonly string Name;
			public readonly string SourceTableSchema;
			public readonly string SourceTableName;
			public readonly string TargetTableSchema;
			public readonly string TargetTableName;
			public readonly IEnumerable<Relation> Relations;
			
			public ForeignKeyData(string name, string sourceTableSchema, string sourceTableName,
				string targetTableSchema, string targetTableName, IEnumerable<Relation> relations)
			{
				Name = name;
				SourceTableSchema = sourceTableSchema;
				SourceTableName = sourceTableName;
				TargetTableSchema = targetTableSchema;
				TargetTableName = targetTableName;
				Relations = relations;
			}

			/// <summary>
			/// Pairs a referencing column name (Source) with the referenced column name (Target).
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
		/// Only these two kinds are produced; GetTableType throws for any other TABLE_TYPE value.
		/// </summary>
		private enum DbTableType
		{
			Table,
			View
		}

		/// <summary>
		/// Returns schema of the database associated with the specified connection
		/// </summary>
		/// <param name="connection">The connection that points to a database</param>
		public DataSchema GetSchema(DbConnection connection)
		{
			// The caller must open the connection first; this method neither opens nor closes it.
			if (connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The connection is not open.");
			}
			
			// ToDictionary drains the GetTableSchema iterator at once, so its command and reader
			// are disposed before GetForeignKeys runs a second command on the same connection.
			var tables = GetTableSchema(connection)
				.Select(t => new Table(
					new DbName(t.Name, t.Schema),
					t.TableType == DbTableType.View ? TableType.View : TableType.Table,
					t.Columns.Select(c => new Column(c.Name, c.DataType, c.Constraints.HasFlag(ColumnData.Constraint.PrimaryKey)))))
				.ToDictionary(x => x.Name);
			
			// Keys whose source or target table is not in the tables dictionary are skipped. This
			// query is lazy, so it runs when DataSchema enumerates it, not here.
			var foreignKeys = GetForeignKeys(connection)
				.Where(k => tables.ContainsKey(new DbName(k.SourceTableName, k.SourceTableSchema)) && tables.ContainsKey(new DbName(k.TargetTableName, k.TargetTableSchema)))
				.Select(k => new
				{
					Data = k,
					Tables = new
					{
						Source = tables[new DbName(k.SourceTableName, k.SourceTableSchema)],
						Target = tables[new DbName(k.TargetTableName, k.TargetTableSchema)],
						SourceColumns = new HashSet<string>(k.Relations.Select(r => r.Source)),
						TargetColumns = new HashSet<string>(k.Relations.Select(r => r.Target))
					}
				}).Select(a =>
					new ForeignKey(a.Tables.Source, a.Tables.Target,
						a.Tables.Source.Columns.Where(x => a.Tables.SourceColumns.Contains(x.Name)),
						a.Tables.Target.Columns.Where(x => a.Tables.TargetColumns.Contains(x.Name))));

			// Key columns are picked by membership in name sets, so they come out in each table's
			// own column order, not in Relation order. For relations (b to y) and (a to x), where
			// the tables list a, b and x, y, the lists are a, b and x, y.
			return new DataSchema(tables.Values, foreignKeys);
		}
		
		/// <summary>
		/// Runs ForeignKeysQuery and returns the keys as an already built list.
		/// </summary>
		private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = ForeignKeysQuery;
				using (var reader = command.ExecuteReader())
				{
					// ToList runs before the using blocks end, because the reader is disposed on
					// return and a lazy query returned from here would then read a closed reader.
					// Rows are kept only when their referencing schema equals connection.Database
					// by case-sensitive ordinal comparison, or all rows when Database is null or
					// whitespace; the referenced schema is not checked here. Rows sharing name,
					// source and target form one group, so a key over order_id and line_no becomes
					// one ForeignKeyData with two relations.
					return reader.ReadAll()
						.Select(record => new
						{
							record,
							sourceTableSchemaValue = record.GetString(ForeignKeySchema.TableSchema),
						})
						.Where(a => a.sourceTableSchemaValue == 
							(string.IsNullOrWhiteSpace(connection.Database) ? a.sourceTableSchemaValue : connection.Database))
						.Select(a => new
						{
							a.record,
							data = new
							{
								name = a.record.GetString(ForeignKeySchema.Name),
						
								targetTableSchema = a.record.GetString(ForeignKeySchema.ReferencedTableSchema),
								targetTableName = a.record.GetString(ForeignKeySchema.ReferencedTableName),
								targetColumn = a.record.GetString(ForeignKeySchema.ReferencedColumnName),
		
								sourceTableSchema = a.sourceTableSchemaValue,
								sourceTableName = a.record.GetString(ForeignKeySchema.TableName),
								sourceColumn = a.record.GetString(ForeignKeySchema.ColumnName)
							}
						})
						.GroupBy(a => new
						{
							a.data.name,
							a.data.sourceTableSchema,
							a.data.sourceTableName,
							a.data.targetTableSchema,
							a.data.targetTableName
						}, a => a.data)
						.Select(constraint => new ForeignKeyData(
							constraint.Key.name,
							constraint.Key.sourceTableSchema,
							constraint.Key.sourceTableName,
							constraint.Key.targetTableSchema,
							constraint.Key.targetTableName,
							constraint.Select(relation => new ForeignKeyData.Relation(relation.sourceColumn, relation.targetColumn))))
						.ToList();
				}
			}
		}
		
		/// <summary>
		/// Iterator method: nothing runs until the caller enumerates, and the command and reader
		/// stay open until enumeration ends or the enumerator is disposed.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = string.Format(TablesQueryTemplate, connection.Database);
				using (var reader = command.ExecuteReader())
				{
					// Every row is read and grouped by ToList before the first yield. Each row's
					// TABLE_TYPE goes through GetTableType, which throws on null or any value
					// other than BASE TABLE or VIEW, so one such row aborts the whole read. The
					// schema filter works as in GetForeignKeys. A column counts as nullable only
					// when IS_NULLABLE is YES in any case, and as a key only when IS_PRIMARY_KEY
					// converts to the string 1.
					var tables = reader.ReadAll()
						.Select(record => new
						{
							record,
							type = GetTableType(record.GetString(TableSchema.Type))
						}).Select(a => new
						{
							data = a,
							schema = Convert.ToString(a.record[TableSchema.Schema], CultureInfo.InvariantCulture)
						}).Where(a => (a.data.type == DbTableType.Table || a.data.type == DbTableType.View) &&
						              a.schema == (string.IsNullOrWhiteSpace(connection.Database) ? a.schema : connection.Database))
						.Select(a => new
						{
							Schema = a.schema,
							Name = Convert.ToString(a.data.record[TableSchema.Name], CultureInfo.InvariantCulture),
							Type = a.data.type,
							ColumnName = Convert.ToString(a.data.record[ColumnSchema.Name], CultureInfo.InvariantCulture),
							ColumnType = Convert.ToString(a.data.record[ColumnSchema.DataType], CultureInfo.InvariantCulture),
							IsNullable = Convert.ToString(a.data.record[ColumnSchema.IsNullable], CultureInfo.InvariantCulture)
								.Equals("YES", StringComparison.InvariantCultureIgnoreCase),
							IsPrimaryKey = Convert.ToString(a.data.record[ColumnSchema.IsKey], CultureInfo.InvariantCulture)
								.Equals("1", StringComparison.InvariantCultureIgnoreCase)
						})
						.GroupBy(row => new { row.Schema, row.Name, row.Type })
						.ToList();
					
					// Each group, keyed by schema, name and type, becomes one TableData whose
					// columns keep the row order inside the group.
					foreach (var g in tables)
					{
						// Nullability is inverted into the NotNullable flag, so a non-key column
						// with IS_NULLABLE NO gets only NotNullable, value 2.
						yield return new TableData(g.Key.Schema, g.Key.Name, g.Key.Type,
							g.Select(x => new ColumnData(
								x.ColumnName,
								DataTypeMappings.GetMappedType(x.ColumnType),
								(x.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey : ColumnData.Constraint.None) |
								(x.IsNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable))));
					}
				}
			}
		}

		/// <summary>
		/// Compares after ToUpperInvariant, so "view", "View" and "VIEW" all give View.
		/// </summary>
		private static DbTableType GetTableType(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			switch (value.ToUpperInvariant())
			{
				case "BASE TABLE":
					return DbTableType.Table;
				case "VIEW":
					return DbTableType.View;
				default:
					throw new ArgumentException(string.Format("Unsupported table type {0}.", value));
			}
		}

		/// <summary>
		/// Column aliases of TablesQueryTemplate, read by GetTableSchema; each must match the alias
		/// in the SQL text or the lookup by name no longer finds the column.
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
		/// Aliases from ForeignKeysQuery, read by GetForeignKeys under the same rule of matching
		/// the SQL text.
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

		private static class DataTypeMappings
		{
			/// <summary>
			/// Keys compare ignoring case, so DATA_TYPE values such as INT and int map alike.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes =
				new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
				{
					{ "text", typeof(string) }, { "tinytext", typeof(string) },
					{ "mediumtext", typeof(string) }, { "longtext", typeof(string) },
					{ "json", typeof(string) }, { "enum", typeof(string) }, { "set", typeof(string) },
					{ "blob", typeof(byte[]) }, { "tinyblob", typeof(byte[]) },
					{ "mediumblob", typeof(byte[]) }, { "longblob", typeof(byte[]) },
					{ "int", typeof(int) }, { "smallint", typeof(short) }, { "mediumint", typeof(int) },
					{ "tinyint", typeof(sbyte) }, { "bigint", typeof(long) }, { "double", typeof(double) },
					{ "decimal", typeof(decimal) }, { "float", typeof(float) },
					{ "datetime", typeof(DateTime) }, { "date", typeof(DateTime) }, { "time", typeof(TimeSpan) },
					{ "timestamp", typeof(DateTime) }, { "year", typeof(int) },
					{ "char", typeof(string) }, { "nchar", typeof(string) }, { "varchar", typeof(string) },
					{ "nvarchar", typeof(string) },
					{ "binary", typeof(byte[]) }, { "varbinary", typeof(byte[]) },
					{ "bit", typeof(ulong) }, { "geometry", typeof(byte[]) }
				};

			/// <summary>
			/// For example "varchar" gives string and a name not listed gives object; a null name
			/// throws ArgumentNullException from ContainsKey.
			/// </summary>
			public static Type GetMappedType(string nativeDataType)
			{
				if (!DataTypes.ContainsKey(nativeDataType))
				{
					return typeof(object);
				}
				return DataTypes[nativeDataType];
			}
		}

		private static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
	}
}
