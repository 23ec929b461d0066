/*
 * Reads a PostgreSQL database's tables, views, columns and foreign keys through INFORMATION_SCHEMA
 * queries and builds a DataSchema from them. GetSchema first runs GetTableSchema, which groups the
 * rows by schema, table and type into TableData with ColumnData entries. It then indexes the
 * resulting Table objects by name. Next it runs GetForeignKeys, which groups key-column pairs into
 * ForeignKeyData, and finds each key's source and target tables in that index. Both reads use the
 * caller's open connection one command at a time, and the connection is left open.
 */
using System;
using System.Collections;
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
    public sealed class PostgreSQLSchemaProvider : IDbSchemaProvider
    {		

		/// <summary>
		/// Result column names of TablesQuery, matching the aliases in its SELECT list.
		/// </summary>
		private static class ColumnSchema
		{
			public const string Name = "COLUMN_NAME";
			public const string IsNullable = "IS_NULLABLE";
			public const string DataType = "DATA_TYPE";
			public const string IsKey = "IS_PRIMARY_KEY";
		}
		/// <summary>
		/// Table-level column names in TablesQuery's result.
		/// </summary>
		private static class TableSchema
		{
			public const string Schema = "TABLE_SCHEMA";
			public const string Name = "TABLE_NAME";
			public const string Type = "TABLE_TYPE";
		}
		/// <summary>
		/// Aliases produced by ForeignKeysQuery; the FK_* columns describe the referencing side and
		/// the PK_* columns the referenced side.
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
        /// Kinds of object kept; GetTableType maps the TABLE_TYPE text onto these two values.
        /// </summary>
        protected enum DbTableType
        {
            Table,
            View
        }
		private static class DataTypeMappings
		{
			/// <summary>
			/// Maps PostgreSQL data type names, as INFORMATION_SCHEMA.COLUMNS reports them, to CLR
			/// types. The comparer ignores case, so "INTEGER" and "integer" both give int.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
			{
                {"boolean", typeof(bool)},
                {"smallint", typeof(short)},
                {"integer", typeof(int)},
                {"bigint", typeof(long)},
                {"double precision", typeof(double)},
                {"numeric", typeof(decimal)},
                {"money", typeof(decimal)},
                {"text", typeof(string)},
                {"character varying", typeof(string)},
                {"character", typeof(string)},
                {"citext", typeof(string)},
                {"json", typeof(string)},
                {"jsonb", typeof(string)},
                {"xml", typeof(string)},
                {"uuid", typeof(Guid)},
                {"bytea", typeof(byte[])},
                {"string", typeof(string)},
                {"timestamp without time zone", typeof(DateTime)},
                {"timestamp with time zone", typeof(DateTime)},
                {"date", typeof(DateTime)},
                {"time without time zone", typeof(TimeSpan)},
                {"time with time zone", typeof(DateTimeOffset)},
                {"interval", typeof(TimeSpan)},
                {"bit", typeof(bool)},
                {"bit varying", typeof(BitArray)},
                {"name", typeof(string)},
                {"oid", typeof(uint)},
                {"xid", typeof(uint)},
                {"cid", typeof(uint)}
            };

			/// <summary>
			/// Returns the CLR type for a type name and falls back to object for any name not
			/// listed. For example, "real" or a user-defined type yields typeof(object) rather than
			/// an error.
			/// </summary>
			public static Type GetMappedType(string typeName)
			{
				if (!DataTypes.ContainsKey(typeName))
				{
					return typeof(object);
				}
				return DataTypes[typeName];
			}
		}
		/// <summary>
		/// One table or view with its columns. Columns is whatever sequence the caller passes;
		/// GetTableSchema passes a deferred query over an in-memory group, so each enumeration
		/// builds fresh ColumnData values.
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
			/// Bit flags combined with OR. A primary-key column reported as not nullable carries
			/// PrimaryKey | NotNullable, value 0x3.
			/// </summary>
			[Flags]
			public enum Constraint
			{
				None = 0x0,
				PrimaryKey = 0x1,
				NotNullable = 0x2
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
		/// One foreign key with its column pairs. Source names a column of the referencing table
		/// and Target the matching column of the referenced table.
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

			public ForeignKeyData(string name, string sourceTableSchema, string sourceTableName, string targetTableSchema, string targetTableName, IEnumerable<Relation> relations)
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
		/// Needs an already open connection and throws InvalidOperationException otherwise; it does
		/// not open the connection itself.
		/// </summary>
		public DataSchema GetSchema(DbConnection connection)
		{
			if (connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The connection is not open.");
			}
			// ToDictionary enumerates GetTableSchema at once, so the table query finishes and its
			// reader is disposed before the foreign-key command runs. Only the PrimaryKey bit
			// reaches Column; NotNullable is not passed on. If two tables yield the same Name key,
			// ToDictionary throws ArgumentException.
			var tables = GetTableSchema(connection).Select(table => new Table(new DbName(table.Name, table.Schema), (table.TableType == DbTableType.View) ? TableType.View : TableType.Table, table.Columns.Select(column => new Column(column.Name, column.DataType, (column.Constraints & ColumnData.Constraint.PrimaryKey) == ColumnData.Constraint.PrimaryKey)))).ToDictionary(table => table.Name);
			// GetForeignKeys runs its query now, but this projection is lazy and runs each time
			// the sequence is enumerated. Each key looks up its tables with a new DbName, so a
			// match depends on DbName comparing by value, and a key whose table is not in the
			// dictionary throws KeyNotFoundException. Columns are picked by name from each table's
			// Columns, so they come out in table column order, not key order.
			var foreignKeys = GetForeignKeys(connection).Select(key => new
			{
				data = key,
				definition = new
				{
					source = tables[new DbName(key.SourceTableName, key.SourceTableSchema)],
					target = tables[new DbName(key.TargetTableName, key.TargetTableSchema)],
					sourceColumns = new HashSet<string>(key.Relations.Select(relation => relation.Source)),
					targetColumns = new HashSet<string>(key.Relations.Select(relation => relation.Target))
				}
			}).Select(entry => new ForeignKey(entry.definition.source, entry.definition.target, from sourceColumn in entry.definition.source.Columns
																					 where entry.definition.sourceColumns.Contains(sourceColumn.Name)
																					 select sourceColumn, from targetColumn in entry.definition.target.Columns
																										  where entry.definition.targetColumns.Contains(targetColumn.Name)
																										  select targetColumn));
			return new DataSchema(tables.Values, foreignKeys);
		}		        
		/// <summary>
		/// Returns one ForeignKeyData per constraint name and table pair. The rows of a composite
		/// key are grouped so that their column pairs become that key's Relations.
		/// </summary>
		private static IEnumerable<ForeignKeyData> GetForeignKeys(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = ForeignKeysQuery;
				using (var reader = command.ExecuteReader())
				{
					// ToList runs the whole query while the reader is still open; a lazy result
					// would only be read after the using blocks had disposed the reader.
					return (from row in reader.ReadAll().Select(record => new
					{
						data = record,
						mapped = new
						{
							name = record.GetString("FK_NAME"),
							sourceTableSchema = record.GetString("FK_TABLE_SCHEMA"),
							sourceTableName = record.GetString("FK_TABLE_NAME"),
							sourceColumn = record.GetString("FK_COLUMN_NAME"),
							targetTableSchema = record.GetString("PK_TABLE_SCHEMA"),
							targetTableName = record.GetString("PK_TABLE_NAME"),
							targetColumn = record.GetString("PK_COLUMN_NAME")
						}
					})
							group row.mapped by new
							{
								// Example: a key fk_order on sales.order(cust_a, cust_b)
								// referencing sales.customer(a, b) returns two rows with the same
								// five values here. They form one ForeignKeyData holding the pairs
								// cust_a to a and cust_b to b.
								name = row.mapped.name,
								sourceTableSchema = row.mapped.sourceTableSchema,
								sourceTableName = row.mapped.sourceTableName,
								targetTableSchema = row.mapped.targetTableSchema,
								targetTableName = row.mapped.targetTableName
							} into keyGroup
							select new ForeignKeyData(keyGroup.Key.name, keyGroup.Key.sourceTableSchema, keyGroup.Key.sourceTableName, keyGroup.Key.targetTableSchema, keyGroup.Key.targetTableName, from relation in keyGroup
																																								  select new ForeignKeyData.Relation(relation.sourceColumn, relation.targetColumn))).ToList();
				}
			}
		}
		/// <summary>
		/// Joins each referential constraint to the columns of the referencing constraint (KCU1)
		/// and of the unique constraint it references (KCU2). Columns are paired where
		/// ORDINAL_POSITION is equal, so a two-column key returns two rows.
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
		/// Returns one row per schema, table and column, skipping the information_schema,
		/// pg_catalog and pg_toast schemas and keeping only BASE TABLE and VIEW. The inner UNION
		/// adds rows from PRIMARY KEY constraints that have 1 in IS_PRIMARY_KEY and NULL in the
		/// other columns, and GROUP BY with MAX merges the rows per column.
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
												where TABLE_SCHEMA NOT IN ('information_schema','pg_catalog','pg_toast') and TABLE_TYPE IN ('BASE TABLE','VIEW') GROUP BY TABLE_NAME,TABLE_SCHEMA,COLUMN_NAME";

		/// <summary>
		/// Iterator: nothing runs until it is enumerated, and the command and reader stay alive
		/// until enumeration ends or the enumerator is disposed.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = TablesQuery;
				using (var reader = command.ExecuteReader())
				{
					// GetTableType throws on any TABLE_TYPE other than BASE TABLE or VIEW rather
					// than letting the where clause drop the row; the query's own filter keeps
					// such rows out. ToList reads and groups every row before the first table is
					// yielded.
					foreach (var grouping in (from t in (from record in reader.ReadAll()
														 let tableType = GetTableType(record.GetString("TABLE_TYPE"))
														 where tableType == DbTableType.Table || tableType == DbTableType.View
														 select new
														 {
															 record = record,
															 type = tableType
														 })
											  select new
											  {
												  // Convert.ToString turns DBNull into an empty
												  // string, so a missing IS_NULLABLE is not "YES" and
												  // the column counts as not nullable. IS_PRIMARY_KEY
												  // is compared as text, so an integer 1 becomes "1".
												  Schema = Convert.ToString(t.record["TABLE_SCHEMA"], InvariantCulture),
												  Name = Convert.ToString(t.record["TABLE_NAME"], InvariantCulture),
												  Type = t.type,
												  ColumnName = Convert.ToString(t.record["COLUMN_NAME"], InvariantCulture),
												  ColumnType = Convert.ToString(t.record["DATA_TYPE"], InvariantCulture),
												  IsNullable = Convert.ToString(t.record["IS_NULLABLE"], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
												  IsPrimaryKey = Convert.ToString(t.record["IS_PRIMARY_KEY"], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase)
											  } into row
												  group row by new
												  {
													  Schema = row.Schema,
													  Name = row.Name,
													  Type = row.Type
												  } into grouping
												  select grouping).ToList())
                    {
                        // Flags are built per column. A key column with IS_NULLABLE "NO" gets
                        // PrimaryKey | NotNullable, and a nullable non-key column gets None.
                        yield return new TableData(grouping.Key.Schema, grouping.Key.Name, grouping.Key.Type, from column in grouping select new ColumnData(column.ColumnName, DataTypeMappings.GetMappedType(column.ColumnType), (ColumnData.Constraint.None | (column.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey : ColumnData.Constraint.None) | (column.IsNullable ? ColumnData.Constraint.None : ColumnData.Constraint.NotNullable))));
                    }

				}
			}
		}
        /// <summary>
        /// Maps TABLE_TYPE text to DbTableType without regard to case, so "view" gives View. Null
        /// throws ArgumentNullException, and any other text, such as "FOREIGN", throws
        /// ArgumentException.
        /// </summary>
        protected static DbTableType GetTableType(string value)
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
		/// Culture for every Convert.ToString in GetTableSchema, so the values read the same
		/// whatever the current culture is.
		/// </summary>
		protected static CultureInfo InvariantCulture
		{
			get
			{
				return CultureInfo.InvariantCulture;
			}
		}
    }
}
