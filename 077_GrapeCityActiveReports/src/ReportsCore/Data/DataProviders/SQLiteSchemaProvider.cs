/*
 * Reads the tables, views and foreign keys of a SQLite database into a DataSchema. GetSchema runs
 * two catalog queries on the same connection. Column rows are grouped into Table objects.
 * Foreign-key rows are then resolved against those tables by name. Declared column types are
 * mapped to CLR types through a case-insensitive table, with object as the fallback. The
 * connection is closed when GetSchema ends, whether it succeeds or throws.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Represents the schema provider for SQLite database.
	/// </summary>
	public sealed class SQLiteSchemaProvider : IDbSchemaProvider
	{
		private static class TableInfo
		{
			/// <summary>
			/// Produces one row per column of every table and view, sorted by table name and then
			/// column position, so grouping keeps the declared column order.
			/// </summary>
			public const string Query = "SELECT m.name as table_name, m.type as tableType, p.name as column_name, p.type, p.pk \n\t\t\t\t\tFROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table' or m.type = 'view' \n\t\t\t\t\tORDER BY m.name, p.cid";
			public const string Name = "table_name";
			public const string Type = "tableType";
			public const string ColumnName = "column_name";
			public const string DataType = "type";
			/// <summary>
			/// SQLite's table_info reports 0 for non-key columns and the 1-based key position
			/// otherwise.
			/// </summary>
			public const string ConstraintType = "pk";
		}

		private static class FKInfo
		{
			/// <summary>
			/// Produces one row per foreign-key column pair. The join condition drops keys that
			/// reference their own table.
			/// </summary>
			public const string Query = "SELECT \n\t\t\t\t\tm.name as KeySourceTable,\n\t\t\t\t\tp.\"from\" as KeySourceColumn,\n\t\t\t\t\tp.\"table\" as KeyDestinationTable,\n\t\t\t\t\tp.\"to\" as KeyDestinationColumn\n\t\t\t\tFROM\n\t\t\t\t\tsqlite_master m\n\t\t\t\t\tJOIN pragma_foreign_key_list(m.name) p ON m.name != p.\"table\"\n\t\t\t\tWHERE m.type = 'table' or m.type = 'view'\n\t\t\t\tORDER BY m.name";

			public const string FirstTable = "KeySourceTable";
			public const string FirstColumn = "KeySourceColumn";
			public const string SecondTable = "KeyDestinationTable";
			public const string SecondColumn = "KeyDestinationColumn";
		}

		/// <summary>
		/// Only exact storage-class names match, ignoring case. For example, "integer" maps to
		/// long, while "VARCHAR(20)" or "INT" falls through to object.
		/// </summary>
		private static readonly Dictionary<string, Type> DataTypeMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{"NULL", typeof(object) },
			{"BLOB", typeof(byte[]) },
			{"INTEGER", typeof(long) },
			{"REAL", typeof(double) },
			{"TEXT", typeof(string) },
		};
		/// <summary>
		/// Retrieves the schema of the specified database connection.
		/// </summary>
		/// <param name="connection">The connection to query.</param>
		public DataSchema GetSchema(DbConnection connection)
		{
			DataSchema schema = null;
			var dbName = connection.Database;

			// ExecuteReader requires the connection to be open already. Both readers are opened
			// before either is read.
			DbCommand tableCmd = connection.CreateCommand();
			tableCmd.CommandText = TableInfo.Query;
			DbCommand FkCmd = connection.CreateCommand();
			FkCmd.CommandText = FKInfo.Query;

			try
			{
				using (var reader = tableCmd.ExecuteReader())
				using (var readerKeys = FkCmd.ExecuteReader())
				{
					// Enum.Parse throws if the sqlite_master type is not a TableType name; the
					// query only returns rows typed 'table' or 'view'. pk is read as a string, so
					// any value other than "0" marks a primary column.
					var set = reader.ReadAll().Select(a => new
					{
						TableType = (TableType)Enum.Parse(typeof(TableType), a.GetString(TableInfo.Type), true),
						Name = a.GetString(TableInfo.Name),
						Column = a.GetString(TableInfo.ColumnName),
						IsPrimary = a.GetString(TableInfo.ConstraintType) != "0",
						DataType = MapDataType(a.GetString(TableInfo.DataType))
					}).ToList();

					// Table names carry an empty schema part, which the foreign-key lookups below
					// must match through DbName equality.
					var tables = set.GroupBy(a => a.Name)
						.Select(a => new Table(new DbName(a.First().Name, ""), a.First().TableType,
							a.Select(c => new Column(c.Column, c.DataType, c.IsPrimary)).ToList()))
						.ToList();

					var keys = readerKeys.ReadAll().Select(a => new
					{
						FirstTableName = new DbName(a.GetString(FKInfo.FirstTable), ""),
						FirstColumn = a.GetString(FKInfo.FirstColumn),
						SecondTableName = new DbName(a.GetString(FKInfo.SecondTable), ""),
						SecondColumn = a.GetString(FKInfo.SecondColumn)
					}).Select(k => new ForeignKey(tables.First(t => t.Name.Equals(k.FirstTableName)),
						tables.First(t => t.Name.Equals(k.SecondTableName)),
						new[] { tables.First(t => t.Name.Equals(k.FirstTableName)).Columns.First(c => c.Name == k.FirstColumn) }
						, new[] { tables.First(t => t.Name.Equals(k.SecondTableName)).Columns.First(c => c.Name == k.SecondColumn) }));

					schema = new DataSchema(tables, keys);
				}
			}
			finally
			{
				// This closes the caller's connection, so a caller that reuses it must reopen it.
				connection.Close();
			}

			return schema;
		}

		private static Type MapDataType(string typeName)
		{
			// A column declared without a type has an empty type string and becomes object.
			if (string.IsNullOrEmpty(typeName))
				return typeof(object);
			if (!DataTypeMap.TryGetValue(typeName, out var type))
				return typeof(object);

			return type;
		}
	}
}
