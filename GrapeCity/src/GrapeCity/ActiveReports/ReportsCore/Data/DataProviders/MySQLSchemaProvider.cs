/*
 * Reads a MySQL database's tables, views, columns, primary keys and foreign keys from
 * INFORMATION_SCHEMA and builds a DataSchema from them. GetSchema calls GetTableSchema to get
 * per-table column data, turns it into Table objects keyed by name, then calls GetForeignKeys and
 * links only keys whose two tables are both in that dictionary. Both readers keep only rows whose
 * schema equals the connection's current database, or every schema when no database is set.
 * DataTypeMapper turns MySQL type names into CLR types.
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
		/// Column rows are combined with a second branch that carries a constant 1 as the key flag.
		/// The rows are grouped per table, schema and column, and MAX() folds each group into one
		/// row. The HAVING clause keeps only groups whose TABLE_TYPE is 'BASE TABLE' or 'VIEW'.
		/// </summary>
		private const string TablesQueryTemplate =
@"SELECT TABLE_NAME, TABLE_SCHEMA, COLUMN_NAME, MAX(DATA_TYPE) AS DATA_TYPE,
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
										GROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME HAVING MAX(TABLE_TYPE) IN ('BASE TABLE','VIEW') ";
		/// <summary>
		/// Pairs each referencing column with its referenced column by matching ORDINAL_POSITION,
		/// so a two-column key yields two rows that share FK_NAME.
		/// </summary>
		private const string ForeignKeysQuery =
@"SELECT  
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
					AND KCU2.TABLE_NAME = RC.REFERENCED_TABLE_NAME 
					AND KCU2.ORDINAL_POSITION = KCU1.ORDINAL_POSITION ";
		public DataSchema GetSchema(DbConnection connection)
		{
			// Both queries run on this connection, so it must already be open; the method does not
			// open it.
			if(connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The connection is not open.");
			}

			// The dictionary key is the table's name, and foreign keys are resolved against it
			// below; two tables with the same name would make ToDictionary throw.
			var tables = GetTableSchema(connection)
				.Select(a => new Table(
					new DbName(a.Name, a.Schema),
					a.TableType == DbTableType.View ? TableType.View : TableType.Table,
					a.Columns.Select(by => new Column(by.Name, by.DataType, (by.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey))))
				.ToDictionary(a => a.Name);
			// GetForeignKeys runs at once and returns a list, but the Where and Select chain is
			// lazy and runs only when the result is enumerated. Keys pointing at a table outside
			// the loaded schema are dropped by the ContainsKey checks.
			var foreignKeys = GetForeignKeys(connection)
				.Where(a => tables.ContainsKey(new DbName(a.SourceTableName, a.SourceTableSchema)) && tables.ContainsKey(new DbName(a.TargetTableName, a.TargetTableSchema)))
				.Select(a => new
				{
					a,
					t = (
						source: tables[new DbName(a.SourceTableName, a.SourceTableSchema)],
						target: tables[new DbName(a.TargetTableName, a.TargetTableSchema)],
						sourceColumns: new HashSet<string>(a.Relations.Select(by => by.Source)),
						targetColumns: new HashSet<string>(a.Relations.Select(cb => cb.Target))
					)
				})
				.Select(a => new ForeignKey(
					a.t.source,
					a.t.target,
					a.t.source.Columns.Where(c => a.t.sourceColumns.Contains(c.Name)),
					a.t.target.Columns.Where(c => a.t.targetColumns.Contains(c.Name))
				));
			return new DataSchema(tables.Values, foreignKeys);
		}

		/// <summary>
		/// Reads foreign keys and returns one entry per constraint and table pair, each holding its
		/// column pairs. The schema named "source" is read from the FK_ columns and "target" from
		/// the PK_ columns.
		/// </summary>
		private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
		{
			using(var cmd = connection.CreateCommand())
			{
				cmd.CommandText = ForeignKeysQuery;
				using(var reader = cmd.ExecuteReader())
				{
					// ToList reads every row before the reader and command are disposed; returning
					// the lazy query would enumerate a closed reader.
					return reader.ReadAll()
						.Select(a => new
						{
							record = a,
							sourceTableSchemaValue = a.GetString("FK_TABLE_SCHEMA"),
						})
						.Where(a => a.sourceTableSchemaValue == (string.IsNullOrWhiteSpace(connection.Database) ? a.sourceTableSchemaValue : connection.Database))
						.Select(a => new
						{
							record = a,
							data = new
							{
								name = a.record.GetString("FK_NAME"),
								sourceTableSchema = a.sourceTableSchemaValue,
								sourceTableName = a.record.GetString(("FK_TABLE_NAME")),
								sourceColumn = a.record.GetString(("FK_COLUMN_NAME")),
								targetTableSchema = a.record.GetString("PK_TABLE_SCHEMA"),
								targetTableName = a.record.GetString(("PK_TABLE_NAME")),
								targetColumn = a.record.GetString(("PK_COLUMN_NAME")),
							},
						})
						.GroupBy(a => new
						{
							a.data.name,
							a.data.sourceTableSchema,
							a.data.sourceTableName,
							a.data.targetTableSchema,
							a.data.targetTableName,
						}, a => a.data)
						.Select(a => new ForeignKeyData(a.Key.name, a.Key.sourceTableSchema, a.Key.sourceTableName, a.Key.targetTableSchema, a.Key.targetTableName,
								a.Select(by => new ForeignKeyData.Relation(by.sourceColumn, by.targetColumn))
							)).ToList();
				}
			}
		}


		/// <summary>
		/// This is an iterator, so the query runs only on first enumeration, and the reader stays
		/// open until enumeration ends or is abandoned.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using(var cmd = connection.CreateCommand())
			{
				cmd.CommandText = string.Format(TablesQueryTemplate, connection.Database);
				using(var reader = cmd.ExecuteReader())
				{
					// GetTableType throws for anything other than a base table or view; the HAVING
					// clause in the query keeps other table types out of the result.
					var groups = reader
						.ReadAll()
						.Select(a => new
						{
							record = a,
							type = GetTableType(a.GetString("TABLE_TYPE")),
						})
						.Select(a => new
						{
							record = a,
							schema = Convert.ToString(a.record["TABLE_SCHEMA"], InvariantCulture)
						})
						.Where(a => (a.record.type == DbTableType.Table || a.record.type == DbTableType.View) && a.schema == (string.IsNullOrWhiteSpace(connection.Database) ? a.schema : connection.Database))
						.Select(a => new
						{
							a.schema,
							name = Convert.ToString(a.record.record["TABLE_NAME"], InvariantCulture),
							a.record.type,
							columnName = Convert.ToString(a.record.record["COLUMN_NAME"], InvariantCulture),
							columnType = Convert.ToString(a.record.record["DATA_TYPE"], InvariantCulture),
							isNullable = Convert.ToString(a.record.record["IS_NULLABLE"], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
							isPrimaryKey = Convert.ToString(a.record.record["IS_PRIMARY_KEY"], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase),
						})
						.GroupBy(a => new
						{
							a.schema,
							a.name,
							a.type,
						});
					// Enumerating the GroupBy reads all remaining rows before the first group is
					// returned.
					foreach(var g in groups)
					{
						// Flags are ORed together: a primary key column that is not nullable gets
						// PrimaryKey | NotNullable, which is 3, and a nullable plain column gets
						// None.
						yield return new TableData(g.Key.schema, g.Key.name, g.Key.type,
							g.Select(a => new ColumnData(a.columnName, DataTypeMapper.GetMappedType(a.columnType),
								ColumnData.Constraint.None |
								(a.isPrimaryKey ? ColumnData.Constraint.PrimaryKey : ColumnData.Constraint.None) |
								(a.isNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable))));
					}
				}
			}
		}
		/// <summary>
		/// Holds one table or view and its columns, as read by GetTableSchema, before GetSchema
		/// turns it into a Table.
		/// </summary>
		protected struct TableData
		{
			public readonly string Schema;
			public readonly string Name;
			public readonly DbTableType TableType;
			public readonly IEnumerable<ColumnData> Columns;

			public TableData(string schema, string name, DbTableType type, IEnumerable<ColumnData> columns) : this()
			{
				Schema = schema;
				Name = name;
				TableType = type;
				Columns = columns;
			}
		}
		/// <summary>
		/// Holds one column with its mapped CLR type and its flags; GetSchema turns it into a
		/// Column and reads only the PrimaryKey flag.
		/// </summary>
		protected struct ColumnData
		{
			public readonly string Name;
			public readonly Type DataType;
			public readonly Constraint Constraints;

			public ColumnData(string name, Type dataType, Constraint constraints) : this()
			{
				Name = name;
				DataType = dataType;
				Constraints = constraints;
			}

			/// <summary>
			/// Values are powers of two so that both flags can be set on one column.
			/// </summary>
			[Flags]
			public enum Constraint
			{
				None = 0,
				PrimaryKey = 1
				, NotNullable = 2
			}
		}
		/// <summary>
		/// One foreign key: the source is the referencing table (the FK_ columns) and the target is
		/// the referenced table (the PK_ columns).
		/// </summary>
		protected struct ForeignKeyData
		{
			public readonly string Name;
			public readonly string SourceTableSchema;
			public readonly string SourceTableName;
			public readonly string TargetTableSchema;
			public readonly string TargetTableName;
			public readonly IEnumerable<Relation> Relations;

			public ForeignKeyData(string name, string sourceTableSchema, string sourceTableName, string targetTableSchema, string targetTableName, IEnumerable<Relation> relations) : this()
			{
				Name = name;
				SourceTableSchema = sourceTableSchema;
				SourceTableName = sourceTableName;
				TargetTableSchema = targetTableSchema;
				TargetTableName = targetTableName;
				Relations = relations;
			}

			/// <summary>
			/// One column pair of a key: Source is the referencing column name and Target is the
			/// referenced column name.
			/// </summary>
			public struct Relation
			{
				public readonly string Source;
				public readonly string Target;

				public Relation(string source, string target) : this()
				{
					Source = source;
					Target = target;
				}
			}
		}

		/// <summary>
		/// Matching ignores case, so "view" and "VIEW" both map to View; null and any other text
		/// throw.
		/// </summary>
		protected static DbTableType GetTableType(string value)
		{
			if(value == null) throw new ArgumentNullException(nameof(value));
			switch(value.ToUpperInvariant())
			{
				case "BASE TABLE": return DbTableType.Table;
				case "VIEW": return DbTableType.View;
				default: throw new ArgumentException($"Unsupported table type {value}.");
			}
		}
		protected static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
		protected enum DbTableType
		{
			Table,
			View
		}

		/// <summary>
		/// Lookup ignores case, so "VARCHAR" maps to string, and any name not in the table, such as
		/// "point", maps to object.
		/// </summary>
		private static class DataTypeMapper
		{
			public static Type GetMappedType(string name)
			{
				return DataTypes.ContainsKey(name) ? DataTypes[name] : typeof(object);
			}

			/// <summary>
			/// The text, enum, set and json types map to string; the blob, binary and geometry
			/// types map to byte[]; time maps to TimeSpan; year maps to int; bit maps to ulong.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
			{
				{"text", typeof(string)},
				{"tinytext", typeof(string)},
				{"mediumtext", typeof(string)},
				{"longtext", typeof(string)},
				{"json", typeof(string)},
				{"enum", typeof(string)},
				{"set", typeof(string)},
				{"blob", typeof(byte[])},
				{"tinyblob", typeof(byte[])},
				{"mediumblob", typeof(byte[])},
				{"longblob", typeof(byte[])},
				{"int", typeof(int)},
				{"smallint", typeof(short)},
				{"mediumint", typeof(int)},
				{"tinyint", typeof(sbyte)},
				{"bigint", typeof(long)},
				{"double", typeof(double)},
				{"decimal", typeof(decimal)},
				{"float", typeof(float)},
				{"datetime", typeof(DateTime)},
				{"date", typeof(DateTime)},
				{"time", typeof(TimeSpan)},
				{"timestamp", typeof(DateTime)},
				{"year", typeof(int)},
				{"char", typeof(string)},
				{"nchar", typeof(string)},
				{"varchar", typeof(string)},
				{"nvarchar", typeof(string)},
				{"binary", typeof(byte[])},
				{"varbinary", typeof(byte[])},
				{"bit", typeof(ulong)},
				{"geometry", typeof(byte[])},

			};
		}
		/// <summary>
		/// Column names returned by the tables query; GetTableSchema reads these names as literal
		/// strings.
		/// </summary>
		private static class ColumnMetadataFields
		{
			public const string Name = "COLUMN_NAME";
			public const string IsNullable = "IS_NULLABLE";
			public const string DataType = "DATA_TYPE";
			public const string IsKey = "IS_PRIMARY_KEY";
		}

		private static class TableMetadataFields
		{
			public const string Schema = "TABLE_SCHEMA";
			public const string Name = "TABLE_NAME";
			public const string Type = "TABLE_TYPE";
		}

		/// <summary>
		/// Column aliases returned by ForeignKeysQuery; GetForeignKeys reads these names as literal
		/// strings.
		/// </summary>
		private static class ForeignKeyMetadataFields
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
	}
}
