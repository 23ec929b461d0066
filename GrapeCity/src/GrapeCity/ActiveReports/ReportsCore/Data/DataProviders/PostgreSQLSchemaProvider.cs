/*
 * Reads the tables, views, columns and foreign keys of a PostgreSQL database on an already open
 * connection, using two INFORMATION_SCHEMA queries, and builds a DataSchema from them. GetSchema
 * first drives GetTableSchema, which groups column rows into one TableData per table and maps each
 * database type name to a .NET type through DataTypeMapper. The tables go into a dictionary keyed
 * by schema-qualified name. GetForeignKeys then groups column pairs into ForeignKeyData, and each
 * key is resolved against that dictionary to link its source and target Table objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using System.Globalization;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Data schema provider for PostgreSQL.
	/// </summary>
	public sealed class PostgreSQLSchemaProvider : IDbSchemaProvider
	{
		/// <summary>
		/// Column aliases that TablesQuery returns and GetTableSchema reads by name, so each must
		/// match the query text exactly.
		/// </summary>
		private static class TableColumnNames
		{
			public const string Schema = "TABLE_SCHEMA";
			public const string Name = "TABLE_NAME";
			public const string Type = "TABLE_TYPE";
		}

		/// <summary>
		/// Per-column aliases from TablesQuery; IS_PRIMARY_KEY is computed inside the query rather
		/// than read from a catalog view.
		/// </summary>
		private static class ColumnPropertyNames
		{
			public const string Name = "COLUMN_NAME";
			public const string IsNullable = "IS_NULLABLE";
			public const string DataType = "DATA_TYPE";
			public const string IsKey = "IS_PRIMARY_KEY";
		}

		/// <summary>
		/// Aliases from ForeignKeysQuery: FK_ columns describe the referencing side and PK_ columns
		/// the referenced side.
		/// </summary>
		private static class ForeignKeyColumnNames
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
		/// Passed to Convert.ToString so that reader values become text the same way whatever the
		/// current thread's culture is.
		/// </summary>
		protected static CultureInfo InvariantCulture { get { return CultureInfo.InvariantCulture; } }

		/// <summary>
		/// Produces one row per table column. The first branch lists every column with
		/// IS_PRIMARY_KEY 0, and the second adds a row with 1 for each column of a PRIMARY KEY
		/// constraint, leaving the other fields NULL. Grouping by table, schema and column merges
		/// the two, because MAX ignores NULLs: for a key column id, the rows (integer, NO, BASE
		/// TABLE, 0) and (NULL, NULL, NULL, 1) become (integer, NO, BASE TABLE, 1). HAVING keeps
		/// only base tables and views, and WHERE drops the system schemas.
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
									where TABLE_SCHEMA NOT IN ('information_schema','pg_catalog','pg_toast') GROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME HAVING MAX(TABLE_TYPE) IN ('BASE TABLE','VIEW')";
		
		/// <summary>
		/// Returns one row per column of each foreign key. KCU1 supplies the referencing columns
		/// and KCU2 the columns of the unique or primary key being referenced, and equal
		/// ORDINAL_POSITION pairs them in order: a key (a, b) referencing (x, y) yields the rows
		/// a–x and b–y.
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

		/// <inheritdoc/>
		public DataSchema GetSchema(DbConnection connection)
		{
			// Both queries run on this connection as it is, so the caller must open it first.
			if (connection.State != ConnectionState.Open)
				throw new InvalidOperationException("The connection is not open.");
			
			// ToDictionary runs GetTableSchema to its end, which disposes that reader and command
			// before GetForeignKeys creates its own on the same connection. Keys are DbName values
			// of name and schema, so same-named tables in different schemas stay apart. Only the
			// PrimaryKey flag reaches Column; NotNullable is not passed on.
			var tables = GetTableSchema(connection).Select(table => new Table(new DbName(table.Name, table.Schema), 
			                                                              table.TableType == DbTableType.View ? TableType.View : TableType.Table,
			                                                              table.Columns.Select(column => new Column(column.Name, column.DataType, 
																											(column.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey)))).ToDictionary(table => table.Name);
			
			// GetForeignKeys runs at once and returns a list, but the table lookups and ForeignKey
			// construction are deferred until this sequence is enumerated. Each key's columns are
			// picked by filtering the table's columns against the relation names, so they come in
			// the table's column order.
			var foreignKeys = from foreignKey in GetForeignKeys(connection)
							 let t = (source: tables[new DbName(foreignKey.SourceTableName, foreignKey.SourceTableSchema)],
									target: tables[new DbName(foreignKey.TargetTableName, foreignKey.TargetTableSchema)],
									sourceColumns: new HashSet<string>(foreignKey.Relations.Select(relation => relation.Source)),
									targetColumns: new HashSet<string>(foreignKey.Relations.Select(relation => relation.Target)))
									select new ForeignKey(t.source, t.target, 
															t.source.Columns.Where(column => t.sourceColumns.Contains(column.Name)),
															t.target.Columns.Where(column => t.targetColumns.Contains(column.Name)));

			return new DataSchema(tables.Values, foreignKeys);
		}

		/// <summary>
		/// Rows that share a constraint name and both schema-qualified table names form one group.
		/// Each row in a group becomes one Relation, so a two-column key arrives as two rows and
		/// leaves as one ForeignKeyData with two relations.
		/// </summary>
		private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
		{
			using (var cmd = connection.CreateCommand())
			{
				cmd.CommandText = ForeignKeysQuery;

				using (var records = cmd.ExecuteReader())
				{
					// The source fields are read from the FK_ columns and the target fields from
					// the PK_ columns, so a key's source is the referencing table and its target is
					// the referenced table. ToList runs the whole query before the reader and
					// command are disposed; a lazy sequence returned here would be read after
					// disposal.
					return (from column in records.ReadAll()
							select (
									record: column,
									data: (name: column.GetString(ForeignKeyColumnNames.Name),
											sourceTableSchema: column.GetString(ForeignKeyColumnNames.TableSchema),
											sourceTableName: column.GetString(ForeignKeyColumnNames.TableName),
											sourceColumn: column.GetString(ForeignKeyColumnNames.ColumnName),
											targetTableSchema: column.GetString(ForeignKeyColumnNames.ReferencedTableSchema),
											targetTableName: column.GetString(ForeignKeyColumnNames.ReferencedTableName),
											targetColumn: column.GetString(ForeignKeyColumnNames.ReferencedColumnName))
									))
							.GroupBy(item => (item.data.name, item.data.sourceTableSchema, item.data.sourceTableName, item.data.targetTableSchema, item.data.targetTableName),
									item => item.data)
							.Select(group => new ForeignKeyData(group.Key.name,
															group.Key.sourceTableSchema,
															group.Key.sourceTableName,
															group.Key.targetTableSchema,
															group.Key.targetTableName,
															group.Select(relation => new ForeignKeyData.Relation(relation.sourceColumn, relation.targetColumn)))).ToList();
				}
			}
		}

		/// <summary>
		/// As an iterator, this runs the query only on first enumeration and keeps the reader and
		/// command open until enumeration ends or the enumerator is disposed.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using (var cmd = connection.CreateCommand())
			{
				cmd.CommandText = TablesQuery;

				using (var records = cmd.ExecuteReader())
				{
					// ToList reads and groups every row before the first table is yielded. Each
					// group holds all columns of one table or view. Because TablesQuery's HAVING
					// clause keeps only BASE TABLE and VIEW, GetTableType receives no other values
					// here.
					foreach (var t in (from column in records.ReadAll()
										let value = (record: column, type: GetTableType(column.GetString(TableColumnNames.Type)))
										where value.type == DbTableType.Table || value.type == DbTableType.View
										select (TableSchema: Convert.ToString(value.record[TableColumnNames.Schema], InvariantCulture),
												TableName: Convert.ToString(value.record[TableColumnNames.Name], InvariantCulture),
												TableType : value.type,
												ColumnName: Convert.ToString(value.record[ColumnPropertyNames.Name], InvariantCulture),
												DataType: Convert.ToString(value.record[ColumnPropertyNames.DataType], InvariantCulture),
												IsNullable: Convert.ToString(value.record[ColumnPropertyNames.IsNullable], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
												IsKey: Convert.ToString(value.record[ColumnPropertyNames.IsKey], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase)
												)).GroupBy(
											row => (row.TableSchema, row.TableName, row.TableType),
											row => row
						).ToList())
					{

						// Flags combine per column: a primary-key column that disallows NULL gets
						// PrimaryKey | NotNullable, which is 3, and a nullable non-key column gets
						// None. IsKey is true only when the merged IS_PRIMARY_KEY text is "1".
						// Columns are projected lazily from the buffered group.
						yield return new TableData(t.Key.TableSchema, t.Key.TableName, t.Key.TableType,
													t.Select(row => new ColumnData(row.ColumnName, DataTypeMapper.GetMappedType(row.DataType),
																				(row.IsKey ? ColumnData.Constraint.PrimaryKey : ColumnData.Constraint.None) |
																				(row.IsNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable)
																				)));
					}
				}
			}
		}

		/// <summary>
		/// Create a <see cref="DbTableType"/> from description value.
		/// </summary>
		/// <param name="value">Description value.</param>
		/// <exception cref="ArgumentNullException">When <paramref name="value"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">When <paramref name="value"/> is unknown.</exception>
		/// <remarks>Value is case insensetive.</remarks>
		protected static DbTableType GetTableType(string value)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			// Upper-casing makes the match case-insensitive, so "view" and "VIEW" both give View.
			switch (value.ToUpperInvariant())
			{
				case "BASE TABLE":
					return DbTableType.Table;
				case "VIEW":
					return DbTableType.View;
			}
			// Any value that is neither of the two names above after upper-casing ends here.
			throw new ArgumentException($"Unsupported table type {value}.");
		}

		/// <summary>
		/// Describes <see cref="Table"/> type.
		/// </summary>
		protected enum DbTableType
		{
			///<summary>
			///Base table.
			///</summary>
			Table,
			///<summary>
			///Database view.
			///</summary>
			View
		}

		///<summary>
		///Table schema data.
		///</summary>
		protected struct TableData
		{
			public readonly string Schema;
			public readonly string Name;
			public readonly DbTableType TableType;
			/// <summary>
			/// May hold a deferred LINQ sequence, which is re-evaluated and yields new ColumnData
			/// values each time it is enumerated.
			/// </summary>
			public readonly IEnumerable<ColumnData> Columns;

			public TableData(string schema, string name, DbTableType type, IEnumerable<ColumnData> columns)
			{
				Schema = schema;
				Name = name;
				TableType = type;
				Columns = columns;
			}
		}

		///<summary>
		///Column schema data.
		///</summary>
		protected struct ColumnData
		{
			/// <summary>
			/// Bit flags: PrimaryKey is 1 and NotNullable is 2, so a column with both holds 3, and
			/// GetSchema tests for a flag with a bitwise AND.
			/// </summary>
			[Flags]
			public enum Constraint
			{
				None = 0,
				PrimaryKey = 1,
				NotNullable = 1 << 1,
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

		///<summary>
		///Foreign key schema data.
		///</summary>
		protected struct ForeignKeyData
		{
			public readonly string Name;
			public readonly string SourceTableSchema;
			public readonly string SourceTableName;
			public readonly string TargetTableSchema;
			public readonly string TargetTableName;
			/// <summary>
			/// Pairs columns by position in the key, so the n-th Source column refers to the n-th
			/// Target column.
			/// </summary>
			public readonly IEnumerable<Relation> Relations;

			public ForeignKeyData(string name, 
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

			/// <summary>
			/// One column pair of a foreign key: Source names a column of the referencing table,
			/// and Target names the column it refers to in the referenced table.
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

		private static class DataTypeMapper
		{
			/// <summary>
			/// Keys are DATA_TYPE names as INFORMATION_SCHEMA.COLUMNS reports them, compared
			/// without regard to case.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
			{
				// bolean & integers types
				// https://www.postgresql.org/docs/current/datatype-boolean.html
				// https://www.postgresql.org/docs/current/datatype-numeric.html
				["boolean"] = typeof(bool),
				["smallint"] = typeof(short),
				["integer"] = typeof(int),
				["bigint"] = typeof(long),

				// floating points types
				["double precision"] = typeof(double),

				// numeric types
				// https://www.postgresql.org/docs/current/datatype-numeric.html
				["numeric"] = typeof(decimal),
				["money"] = typeof(decimal),

				// character types
				// https://www.postgresql.org/docs/current/datatype-character.html
				// https://www.postgresql.org/docs/current/datatype-textsearch.html
				["text"] = typeof(string),
				["character varying"] = typeof(string),
				["character"] = typeof(string),
				["citext"] = typeof(string),

				// JSON data types
				// https://www.postgresql.org/docs/current/datatype-json.html
				["json"] = typeof(string),
				["jsonb"] = typeof(string),

				// XML data type
				// https://www.postgresql.org/docs/current/datatype-xml.html
				["xml"] = typeof(string),

				// UUID type
				// https://www.postgresql.org/docs/current/datatype-uuid.html
				["uuid"] = typeof(Guid),

				// binary data type
				// https://www.postgresql.org/docs/current/datatype-binary.html
				["bytea"] = typeof(byte[]),

				// string types
				// https://www.postgresql.org/docs/current/datatype-character.html
				["string"] = typeof(string),

				// date/time types
				// https://www.postgresql.org/docs/current/datatype-datetime.html
				["timestamp without time zone"] = typeof(DateTime),
				["timestamp with time zone"] = typeof(DateTime),
				["date"] = typeof(DateTime),
				["time without time zone"] = typeof(TimeSpan),
				["time with time zone"] = typeof(DateTimeOffset),
				["interval"] = typeof(TimeSpan),

				// bit string types
				// https://www.postgresql.org/docs/current/datatype-bit.html
				["bit"] = typeof(bool),
				["bit varying"] = typeof(BitArray),

				// object identifier Types
				// https://www.postgresql.org/docs/current/datatype-oid.html
				["name"] = typeof(string),
				["oid"] = typeof(uint),
				["xid"] = typeof(uint),
				["cid"] = typeof(uint),
			};

			/// <summary>
			/// Looks the name up without regard to case. A type not listed in DataTypes, such as
			/// real, yields typeof(object) instead of an exception.
			/// </summary>
			public static Type GetMappedType(string mssqlType)
			{
				// default type
				if (!DataTypes.ContainsKey(mssqlType))
				{
					return typeof(object);
				}

				// mapped type
				return DataTypes[mssqlType];
			}
		}
	}
}
