/*
 * Reads the tables, views, columns and foreign keys of a MySQL database from INFORMATION_SCHEMA
 * over an already open connection and returns them as a DataSchema. GetSchema first calls
 * GetTableSchema, which groups column rows into TableData and keys the resulting tables by DbName.
 * It then calls GetForeignKeys, which groups key-column pairs into ForeignKeyData, and resolves
 * both ends of each key against that dictionary. When the connection names a current database,
 * both readers keep only rows whose schema matches it. Column SQL types become CLR types through a
 * case-insensitive lookup that falls back to object.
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

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    public sealed class MySQLSchemaProvider : IDbSchemaProvider
	{
		/// <summary>
		/// The inner UNION pairs each table column (flag 0) with each primary-key column row (flag
		/// 1, other fields NULL). The outer query keeps rows whose TABLE_TYPE is a base table or
		/// view, then groups per table, schema and column, taking MAX of the remaining fields.
		/// </summary>
		private const string TablesQueryTemplate = @"SELECT TABLE_NAME, TABLE_SCHEMA, COLUMN_NAME, MAX(DATA_TYPE) AS DATA_TYPE,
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
									FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS A, INFORMATION_SCHEMA.KEY_COLUMN_USAGE B 
									WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND A.CONSTRAINT_NAME = B.CONSTRAINT_NAME
								) AS CombinedData
								Where TABLE_TYPE IN ('BASE TABLE','VIEW') GROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME ";

		/// <summary>
		/// Each referential constraint is joined to its referencing columns (KCU1) and referenced
		/// columns (KCU2), and ORDINAL_POSITION pairs them up. A two-column composite key therefore
		/// yields two rows, one per source/target column pair.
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

		/// <summary>
		/// The connection must already be open, and it stays open afterwards; both queries run on
		/// it before this method returns.
		/// </summary>
		public DataSchema GetSchema(DbConnection connection)
		{
			if (connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The connection is not open.");
			}
			// ToDictionary forces the GetTableSchema iterator to run now, while the connection is
			// open. Only the PrimaryKey bit of each column's flags reaches Column.
			var tables = GetTableSchema(connection)
				.Select(a => new Table(
					new DbName(a.Name, a.Schema),
                    a.TableType == DbTableType.View ? TableType.View : TableType.Table,
					a.Columns.Select(b =>
						new Column(b.Name,
						b.DataType,
						(b.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey)))
				)
				.ToDictionary(a => a.Name);

			// The dictionary indexer throws KeyNotFoundException unless both ends of a key are
			// among the tables read above. Key columns come out in the table's column order, not
			// the constraint's. For example, a key on (b, a) over a table with columns a, b, c
			// yields a, then b.
			var relations = GetForeignKeys(connection)
				.Select(a => new
				{
					data = a,
					references = new
					{
						source = tables[new DbName(a.SourceTableName, a.SourceTableSchema)],
						target = tables[new DbName(a.TargetTableName, a.TargetTableSchema)],
						sourceColumns = new HashSet<string>(a.Relations.Select(b => b.Source)),
						targetColumns = new HashSet<string>(a.Relations.Select(b => b.Target)),
					}
				})
				.Select(a => new ForeignKey(
					a.references.source,
					a.references.target,
					a.references.source.Columns.Where(b => a.references.sourceColumns.Contains(b.Name)),
					a.references.target.Columns.Where(b => a.references.targetColumns.Contains(b.Name))));

			// relations stays a deferred sequence, so ForeignKey objects are built whenever the
			// schema enumerates it. This needs no open reader, because GetForeignKeys has already
			// buffered its rows.
			return new DataSchema(
				tables.Values,
				relations);
		}
		
		/// <summary>
		/// The whole result is turned into a list inside the using blocks, so every row is read
		/// before the reader and command are disposed.
		/// </summary>
		private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = ForeignKeysQuery;
				using (var reader = command.ExecuteReader())
				{
					return reader.ReadAll()
						.Select(record => new
						{
							record,
							sourceTableSchemaValue = record.GetString(ForeignKeySchema.TableSchema)
						})
						.Where(a => a.sourceTableSchemaValue == (String.IsNullOrWhiteSpace(connection.Database) ? a.sourceTableSchemaValue : connection.Database))
						.Select(a => new
						{
							record = a,
							data = new
							{
								name = a.record.GetString(ForeignKeySchema.Name),
								sourceSchema = a.sourceTableSchemaValue,
								sourceTable = a.record.GetString(ForeignKeySchema.TableName),
								sourceColumn = a.record.GetString(ForeignKeySchema.ColumnName),
								targetSchema = a.record.GetString(ForeignKeySchema.ReferencedTableSchema),
								targetTable = a.record.GetString(ForeignKeySchema.ReferencedTableName),
								targetColumn = a.record.GetString(ForeignKeySchema.ReferencedColumnName)
							}
						})
						.GroupBy(a => new
						{
							a.data.name,
							a.data.sourceSchema,
							a.data.sourceTable,
							a.data.targetSchema,
							a.data.targetTable
						}, a => a.data)
						.Select(a => new ForeignKeyData(
							a.Key.name,
							a.Key.sourceSchema,
							a.Key.sourceTable,
							a.Key.targetSchema,
							a.Key.targetTable,
							a.Select(b => new ForeignKeyData.Relation(b.sourceColumn, b.targetColumn))))
						.ToList();
				}
			}
		}

		/// <summary>
		/// As an iterator, this method runs its query on the first MoveNext rather than at the
		/// call, so the connection must still be open when the caller enumerates.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = String.Format(TablesQueryTemplate, connection.Database);
				using (var reader = command.ExecuteReader())
				{
					// The table type is parsed before filtering, so any TABLE_TYPE other than BASE
					// TABLE or VIEW in the result throws rather than being skipped. The schema
					// test keeps every row when the connection has no current database.
					var tables = reader.ReadAll()
						.Select(a => new
						{
							record = a,
							type = GetTableType(a.GetString(TableSchema.Type)),
						})
						.Select(a => new
						{
							value = a,
							schema = Convert.ToString(a.record[TableSchema.Schema], InvariantCulture)
						})
						.Where(a => (a.value.type == DbTableType.Table || a.value.type == DbTableType.View) && a.schema == (!String.IsNullOrWhiteSpace(connection.Database) ? connection.Database : a.schema))
						.Select(a => new
						{
							type = a.value.type,
							name = Convert.ToString(a.value.record[TableSchema.Name], InvariantCulture),
							schema = a.schema,
							columnName = Convert.ToString(a.value.record[ColumnSchema.Name], InvariantCulture),
							columnType = Convert.ToString(a.value.record[ColumnSchema.DataType], InvariantCulture),
                            IsNullable = Convert.ToString(a.value.record[ColumnSchema.IsNullable], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
                            IsPrimaryKey = Convert.ToString(a.value.record[ColumnSchema.IsKey], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase)
                        })
						.GroupBy(a => new { a.schema, a.name, a.type })
						.Select(a => new TableData(
							a.Key.schema,
							a.Key.name,
							a.Key.type,
							a.Select(b => new ColumnData(
								b.columnName,
								DataTypeMappings.GetMappedType(b.columnType),
								ColumnData.Constraint.None | (b.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey : ColumnData.Constraint.None) | (b.IsNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable) ))))
						.ToList();

					// Rows are buffered in the list before yielding, so the reader closes only
					// once enumeration finishes or the iterator is disposed.
					foreach (var table in tables)
						yield return table;
				}
			}
		}
        
        /// <summary>
        /// Maps a TABLE_TYPE value to DbTableType; null throws ArgumentNullException and any other
        /// text throws ArgumentException.
        /// </summary>
        private static DbTableType GetTableType(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Upper-casing makes the match case-insensitive, so view and VIEW both map to View.
            switch (value.ToUpperInvariant())
            {
                case "BASE TABLE":
                    return DbTableType.Table;
                case "VIEW":
                    return DbTableType.View;
            }

            throw new ArgumentException(string.Format("Unsupported table type {0}.", value));
        }

        private static CultureInfo InvariantCulture
        {
            get
            {
                return CultureInfo.InvariantCulture;
            }
        }
        
        /// <summary>
        /// Holds one table as grouped by GetTableSchema before GetSchema turns it into a Table.
        /// </summary>
        private struct TableData
		{
			public readonly string Schema;
			public readonly string Name;
			public readonly DbTableType TableType;
			public readonly IEnumerable<ColumnData> Columns;

			public TableData(
				string schema,
				string name,
				DbTableType tableType,
				IEnumerable<ColumnData> columns)
			{
				this.Schema = schema;
				this.Name = name;
				this.TableType = tableType;
				this.Columns = columns;
			}
		}

		/// <summary>
		/// Holds one column's name, mapped CLR type and constraint flags.
		/// </summary>
		private struct ColumnData
		{
			public readonly string Name;
			public readonly Type DataType;
			public readonly Constraint Constraints;

			public ColumnData(
				string name,
				Type dataType,
				Constraint constraints)
			{
				this.Name = name;
				this.DataType = dataType;
				this.Constraints = constraints;
			}

			/// <summary>
			/// Values are distinct bits, so a column can carry several constraints at once.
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
		/// Holds one constraint with its source and target tables. Relations lists the paired
		/// column names in the order the query returned them.
		/// </summary>
		private struct ForeignKeyData
		{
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
				this.Name = name;
				this.SourceTableSchema = sourceTableSchema;
				this.SourceTableName = sourceTableName;
				this.TargetTableSchema = targetTableSchema;
				this.TargetTableName = targetTableName;
				this.Relations = relations;
			}

			/// <summary>
			/// One source column and the target column it references.
			/// </summary>
			public struct Relation
			{
				public readonly string Source;
				public readonly string Target;

				public Relation(
					string source,
					string target)
				{
					this.Source = source;
					this.Target = target;
				}
			}
		}

		/// <summary>
		/// Result column names read from the tables query; IsKey is the alias given by the outer
		/// SELECT.
		/// </summary>
		private static class ColumnSchema
		{
			public const String Name = "COLUMN_NAME";
            public const String IsNullable = "IS_NULLABLE";
            public const String DataType = "DATA_TYPE";
			public const String IsKey = "IS_PRIMARY_KEY";
		}

		private static class TableSchema
		{
			public const String Schema = "TABLE_SCHEMA";
			public const String Name = "TABLE_NAME";
			public const String Type = "TABLE_TYPE";
        }
        enum DbTableType
        {
            Table,
            View
        }

		/// <summary>
		/// Result column aliases produced by ForeignKeysQuery; the FK_ names describe the
		/// referencing side and the PK_ names the referenced side.
		/// </summary>
		private static class ForeignKeySchema
		{
			public const String Name = "FK_NAME";

			public const String TableSchema = "FK_TABLE_SCHEMA";
			public const String TableName = "FK_TABLE_NAME";
			public const String ColumnName = "FK_COLUMN_NAME";

			public const String ReferencedTableSchema = "PK_TABLE_SCHEMA";
			public const String ReferencedTableName = "PK_TABLE_NAME";
			public const String ReferencedColumnName = "PK_COLUMN_NAME";
			public const String ReferencedKeyName = "PK_NAME";
		}

		private static class DataTypeMappings
		{
			/// <summary>
			/// Lookup ignores case, so VARCHAR maps to string. A name missing from the table, such
			/// as point, maps to object.
			/// </summary>
			public static Type GetMappedType(string typeName)
			{
				return DataTypes.ContainsKey(typeName)
					? DataTypes[typeName]
					: typeof(object);
			}

			/// <summary>
			/// Keys are bare DATA_TYPE names without length or sign. For example, an unsigned int
			/// column still maps to int, and bit maps to ulong.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
				{
					{ "text", typeof(string) },
					{ "tinytext", typeof(string) },
					{ "mediumtext", typeof(string) },
					{ "longtext", typeof(string) },
					{ "json", typeof(string) },
					{ "enum", typeof(string) },
					{ "set", typeof(string) },

					{ "blob", typeof(byte[]) },
					{ "tinyblob", typeof(byte[]) },
					{ "mediumblob", typeof(byte[]) },
					{ "longblob", typeof(byte[]) },

					{ "int", typeof(int) },
					{ "smallint", typeof(short) },
					{ "mediumint", typeof(int) },
					{ "tinyint", typeof(sbyte) },
					{ "bigint", typeof(long) },
					{ "double", typeof(double) },
					{ "decimal", typeof(decimal) },
					{ "float", typeof(float) },

					{ "datetime", typeof(DateTime) },
					{ "date", typeof(DateTime) },
					{ "time", typeof(TimeSpan) },
					{ "timestamp", typeof(DateTime) },
					{ "year", typeof(int) },

					{ "char", typeof(string) },
					{ "nchar", typeof(string) },
					{ "varchar", typeof(string) },
					{ "nvarchar", typeof(string) },

					{ "binary", typeof(byte[]) },
					{ "varbinary", typeof(byte[]) },

					{ "bit", typeof(ulong) },
					{ "geometry", typeof(byte[]) }
				};
		}
	}
}
