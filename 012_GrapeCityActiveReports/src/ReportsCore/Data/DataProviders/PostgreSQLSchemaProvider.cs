/*
 * Reads table, view, column and foreign-key metadata from a PostgreSQL database over an already
 * open connection and turns it into a DataSchema. GetSchema first runs the tables query and keys
 * the resulting Table objects by DbName. It then runs the foreign-key query and resolves each
 * key's source and target tables through that dictionary, so both queries must report the same
 * schema and table names. Native column type names become CLR types through DataTypeMappings, and
 * each data reader is fully buffered into a list before its command is disposed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using static System.StringComparer;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Implements IDbSchemaProvider for PostgreSQL by querying INFORMATION_SCHEMA views rather than
	/// the provider's GetSchema collections.
	/// </summary>
	public sealed class PostgreSQLSchemaProvider : IDbSchemaProvider
	{
		/// <summary>
		/// Result column names of TablesQuery that GetTableSchema reads for each column row.
		/// </summary>
		private static class ColumnSchema
		{
			public const string Name       = "COLUMN_NAME";
			public const string IsNullable = "IS_NULLABLE";
			public const string DataType   = "DATA_TYPE";
			public const string IsKey      = "IS_PRIMARY_KEY";
		}

		/// <summary>
		/// Result column names of TablesQuery that identify the owning table and its kind.
		/// </summary>
		private static class TableSchema
		{
			public const string Schema = "TABLE_SCHEMA";
			public const string Name   = "TABLE_NAME";
			public const string Type   = "TABLE_TYPE";
		}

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

		private struct ColumnData
		{
			/// <summary>
			/// Bit flags, so one column can carry both constraints. For example, a non-nullable
			/// primary key column holds PrimaryKey | NotNullable = 3, while a nullable non-key
			/// column holds None = 0.
			/// </summary>
			[Flags]
			public enum Constraint
			{
				None       = 0,
				PrimaryKey = 1 << 0,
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


		/// <summary>
		/// Unions one row per table column (key flag 0) with one row per primary-key constraint
		/// column (key flag 1, other fields NULL). The outer GROUP BY then yields one row per
		/// schema, table and column, with MAX folding the unioned values together. The WHERE clause
		/// excludes system schemas and keeps only BASE TABLE and VIEW rows.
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
		/// Produces one row per column pair of each referential constraint. KCU1 supplies the
		/// referencing columns and KCU2 the referenced key columns. Matching ORDINAL_POSITION pairs
		/// composite keys position by position, so an FK (a, b) referencing (x, y) gives two rows:
		/// a→x and b→y.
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

		


		private enum DbTableType
		{
			Table,
			View,
		}

		/// <summary>
		/// The connection must already be open, and it stays open and owned by the caller. Both
		/// queries run on it one after the other.
		/// </summary>
		public DataSchema GetSchema(DbConnection connection)
		{
			if (connection.State != ConnectionState.Open)
				throw new InvalidOperationException("The connection is not open.");

			// ToDictionary forces the lazy GetTableSchema iterator to run to completion here,
			// before the foreign-key query executes. It also throws if two tables share a DbName.
			var tables = GetTableSchema(connection).Select(t => new Table(
					new DbName(t.Name, t.Schema),
					t.TableType == DbTableType.View ? TableType.View : TableType.Table,
					t.Columns.Select(c => new Column(
						c.Name,
						c.DataType,
						c.Constraints.HasFlag(ColumnData.Constraint.PrimaryKey)))
				)
			).ToDictionary(x => x.Name);

			// Each foreign key's source and target must already be in the tables dictionary; the
			// indexer throws KeyNotFoundException for a name that is missing. This Select is not
			// materialized, so the lookups run when DataSchema enumerates the keys.
			var foreignKeys = GetForeignKeys(connection)
				.Select(k => new
				{
					Data = k,
					Model = new
					{
						source = tables[new DbName(k.SourceTableName, k.SourceTableSchema)],
						target = tables[new DbName(k.TargetTableName, k.TargetTableSchema)],
						sourceColumns = new HashSet<string>(k.Relations.Select(r => r.Source)),
						targetColumns = new HashSet<string>(k.Relations.Select(r => r.Target))
					}
				})
				.Select(a => new ForeignKey(
					a.Model.source, a.Model.target,
					a.Model.source.Columns.Where(x => a.Model.sourceColumns.Contains(x.Name)),
					a.Model.target.Columns.Where(x => a.Model.targetColumns.Contains(x.Name))));
			return new DataSchema(tables.Values, foreignKeys);
		}

		/// <summary>
		/// Groups the flat per-column rows into one ForeignKeyData per constraint. Each group's
		/// relations are its source and target column pairs.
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
							data = new
							{
								name = record.GetString("FK_NAME"),
								sourceTableSchema = record.GetString("FK_TABLE_SCHEMA"),
								sourceTableName = record.GetString("FK_TABLE_NAME"),
								sourceColumn = record.GetString("FK_COLUMN_NAME"),
								targetTableSchema = record.GetString("PK_TABLE_SCHEMA"),
								targetTableName = record.GetString("PK_TABLE_NAME"),
								targetColumn = record.GetString("PK_COLUMN_NAME"),
							}
						})
						.GroupBy(a => new { a.data.name, a.data.sourceTableSchema, a.data.sourceTableName, a.data.targetTableSchema, a.data.targetTableName }, a => a.data)
						.Select(constraint => new ForeignKeyData(constraint.Key.name, constraint.Key.sourceTableSchema, constraint.Key.sourceTableName, constraint.Key.targetTableSchema, constraint.Key.targetTableName, constraint.Select(relation => new ForeignKeyData.Relation(relation.sourceColumn, relation.targetColumn))))
						.ToList();
				}
			}
		}

		/// <summary>
		/// Holds one referential constraint: the referencing table, the referenced table, and the
		/// paired column names.
		/// </summary>
		private struct ForeignKeyData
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
		/// Aliases used in ForeignKeysQuery; GetForeignKeys reads the same names as string
		/// literals.
		/// </summary>
		private static class ForeignKeySchema
		{
			public const string Name                    = "FK_NAME";
			public const string TableSchema             = "FK_TABLE_SCHEMA";
			public const string TableName               = "FK_TABLE_NAME";
			public const string ColumnName              = "FK_COLUMN_NAME";
			public const string ReferencedTableSchema   = "PK_TABLE_SCHEMA";
			public const string ReferencedTableName     = "PK_TABLE_NAME";
			public const string ReferencedColumnName    = "PK_COLUMN_NAME";
			public const string ReferencedKeyName       = "PK_NAME";
		}

		/// <summary>
		/// An iterator, so the query runs only on first enumeration. All rows are grouped into a
		/// list before the first TableData is yielded, and the reader and command are disposed when
		/// enumeration ends.
		/// </summary>
		private static IEnumerable<TableData> GetTableSchema(DbConnection connection)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = TablesQuery;

				using (var reader = command.ExecuteReader())
				{
					var tables = reader.ReadAll()
						.Select(record => new
						{
							record,
							type = GetTableType(record.GetString(TableSchema.Type))
						})
						.Where(a => a.type == DbTableType.Table || a.type == DbTableType.View)
						.Select(a => new
						{
							Schema = Convert.ToString(a.record[TableSchema.Schema], InvariantCulture),
							Name = Convert.ToString(a.record[TableSchema.Name], InvariantCulture),
							Type = a.type,
							ColumnName = Convert.ToString(a.record[ColumnSchema.Name], InvariantCulture),
							ColumnType = Convert.ToString(a.record[ColumnSchema.DataType], InvariantCulture),
							IsNullable = Convert.ToString(a.record[ColumnSchema.IsNullable], InvariantCulture).Equals("YES", StringComparison.InvariantCultureIgnoreCase),
							IsPrimaryKey = Convert.ToString(a.record[ColumnSchema.IsKey], InvariantCulture).Equals("1", StringComparison.InvariantCultureIgnoreCase),
						})
						.GroupBy(row => new { row.Schema, row.Name, row.Type })
						.ToList();

					foreach (var table in tables)
					{
						yield return new TableData(
							table.Key.Schema,
							table.Key.Name,
							table.Key.Type,
							table.Select(x => new ColumnData(
								x.ColumnName,
								DataTypeMappings.GetMappedType(x.ColumnType),
								ColumnData.Constraint.None
								| (x.IsPrimaryKey ? ColumnData.Constraint.PrimaryKey : 0)
								| (x.IsNullable ? 0 : ColumnData.Constraint.NotNullable))));
					}
				}
			}
		}

		/// <summary>
		/// Maps the INFORMATION_SCHEMA TABLE_TYPE text, ignoring case. Any other value, such as a
		/// foreign table type, throws ArgumentException and so stops the whole schema read.
		/// </summary>
		private static DbTableType GetTableType(string value)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));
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

		private static class DataTypeMappings
		{
			/// <summary>
			/// Keys are PostgreSQL type names as reported in the DATA_TYPE column of the column
			/// rows. The case-insensitive comparer makes "INTEGER" and "integer" both map to Int32.
			/// </summary>
			private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>(OrdinalIgnoreCase)
			{
				{ "boolean" , typeof(bool) },
				{ "smallint" , typeof(Int16) },
				{ "integer" , typeof(Int32) },
				{ "bigint" , typeof(Int64) },
				{ "double precision" , typeof(Double) },
				{ "numeric" , typeof(Decimal) },
				{ "money" , typeof(decimal) },
				{ "text", typeof(string) },
				{ "character varying", typeof(string) },
				{ "character", typeof(string) },
				{ "citext", typeof(string) },
				{ "json", typeof(string) },
				{ "jsonb", typeof(string) },
				{ "xml", typeof(string) },
				{ "uuid", typeof(Guid) },
				{ "bytea", typeof(byte[]) },
				{ "string", typeof(string) },
				{ "timestamp without time zone", typeof(DateTime) },
				{ "timestamp with time zone", typeof(DateTime) },
				{ "date", typeof(DateTime) },
				{ "time without time zone", typeof(TimeSpan) },
				{ "time with time zone", typeof(DateTimeOffset) },
				{ "interval", typeof(TimeSpan) },
				{ "bit", typeof(Boolean) },
				{ "bit varying", typeof(System.Collections.BitArray) },
				{ "name", typeof(string) },
				{ "oid", typeof(uint) },
				{ "xid", typeof(uint) },
				{ "cid", typeof(uint) }
			};

			/// <summary>
			/// Returns typeof(object) for any type name not listed, for example array or geometric
			/// types, so unknown columns still appear in the schema.
			/// </summary>
			public static Type GetMappedType(string nativeDataType)
			{
				if (!DataTypes.ContainsKey(nativeDataType))
					return typeof(object);
				return DataTypes[nativeDataType];
			}
		}

		/// <summary>
		/// Shared culture for every Convert.ToString call, so that value-to-text conversion does
		/// not depend on the current thread culture.
		/// </summary>
		private static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
	}
}
