/*
 * Reads the table, view and foreign-key layout of a SQLite database into a DataSchema. Two SQL
 * queries are run over the same connection. Column rows are grouped into Table objects, with each
 * SQLite declared type mapped to a .NET type. Foreign-key rows are then resolved against those
 * tables and their columns. The connection is closed whether or not reading succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using static System.String;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// SQLiteSchemaProvider.
	/// </summary>
	public sealed class SQLiteSchemaProvider : IDbSchemaProvider
	{
		/// <summary>
		/// Gets Map of SQLite data types to .NET Core native data types.
		/// </summary>
		private static readonly Dictionary<string, Type> DataTypeMap = new(StringComparer.OrdinalIgnoreCase)
		{
			{ "NULL", typeof(object) },
			{ "BLOB", typeof(byte[]) },
			{ "INTEGER", typeof(long) },
			{ "REAL", typeof(double) },
			{ "TEXT", typeof(string) }
		};

		/// <summary>
		/// Gets Schema of SQLite DB.
		/// </summary>
		/// <param name="connection">Connection to DB.</param>
		/// <returns>Schema model with queried data.</returns>
		public DataSchema GetSchema(DbConnection connection)
		{
			DataSchema? data = null;
			string _ = connection.Database;

			var tableAndColumn = connection.CreateCommand();
			tableAndColumn.CommandText = SchemaTableQuery.Query;

			var keys = connection.CreateCommand();
			keys.CommandText = ForeignKeyQuery.Query;

			try
			{
				using var reader1 = tableAndColumn.ExecuteReader();
				using var reader2 = keys.ExecuteReader();
				var query = reader1.ReadAll().Select(a => new
				{
					TableType = (TableType)Enum.Parse(typeof(TableType), a.GetString(SchemaTableQuery.Type), ignoreCase: true),
					Name = a.GetString(SchemaTableQuery.Name),
					Column = a.GetString(SchemaTableQuery.ColumnName),
					IsPrimary = a.GetString(SchemaTableQuery.ConstraintType) != "0",
					DataType = MapDataType(a.GetString(SchemaTableQuery.DataType))
				}).ToList();

				// Rows arrive sorted by table name and column id, so each group's columns keep
				// their declared order. The first row gives the table type, and the schema part of
				// the name is empty.
				var tables = query
					.GroupBy(a => a.Name)
					.Select(a => new Table(new DbName(a.First().Name, ""), a.First().TableType, a.Select(col => new Column(col.Column, col.DataType, col.IsPrimary)).ToList()))
					.ToList();

				// A null destination column means the key names no column in its referenced table,
				// so the first primary-key column found for that table is used. Every First call
				// here throws if the table, key or column is not among the rows read above.
				var foreignKeys = reader2.ReadAll().Select(a => new
				{
					FirstTableName = new DbName(a.GetString(ForeignKeyQuery.FirstTable), ""),
					FirstColumn = a.GetString(ForeignKeyQuery.FirstColumn),
					SecondTableName = new DbName(a.GetString(ForeignKeyQuery.SecondTable), ""),
					SecondColumn = a.IsDBNull(a.GetOrdinal(ForeignKeyQuery.SecondColumn))
						? query.First(q => q.Name == a.GetString(ForeignKeyQuery.SecondTable) && q.IsPrimary).Column
						: a.GetString(ForeignKeyQuery.SecondColumn)
				}).Select(key => new ForeignKey(tables.First(t => t.Name.Equals(key.FirstTableName)), tables.First(t => t.Name.Equals(key.SecondTableName)), new[]
					{
						tables.First(t => t.Name.Equals(key.FirstTableName)).Columns.First(c => c.Name == key.FirstColumn)
					}, new[]
					{
						tables.First(t => t.Name.Equals(key.SecondTableName)).Columns.First(c => c.Name == key.SecondColumn)
					}));

				data = new DataSchema(tables, foreignKeys);
			}
			finally
			{
				// The connection is closed on success and on failure, so callers get it back
				// closed.
				connection.Close();
			}

			return data;
		}

		/// <summary>
		/// Normalize data type name to .NET Core native representation.
		/// </summary>
		/// <param name="originalDataTypeName">Original data type name.</param>
		/// <returns>Type.</returns>
		private static Type MapDataType(string? originalDataTypeName)
			=> string.IsNullOrEmpty(originalDataTypeName) ? typeof(object) : DataTypeMap.TryGetValue(originalDataTypeName, out var type) ? type : typeof(object);

		/// <summary>
		/// Column names of SQLite schema data.
		/// </summary>
		private static class SchemaTableQuery
		{
			public const string Query =
				"SELECT m.name as table_name, m.type as tableType, p.name as column_name, p.type, p.pk \n\t\t\t\t\tFROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table' or m.type = 'view' \n\t\t\t\t\tORDER BY m.name, p.cid";

			public const string Name = "table_name";
			public const string Type = "tableType";
			public const string ColumnName = "column_name";
			public const string DataType = "type";
			public const string ConstraintType = "pk";
		}

		/// <summary>
		/// Foreign Keys.
		/// </summary>
		private static class ForeignKeyQuery
		{
			/// <summary>
			/// The join condition m.name != p."table" leaves out foreign keys that refer back to
			/// their own table.
			/// </summary>
			public const string Query =
				"SELECT \n\t\t\t\t\tm.name as KeySourceTable,\n\t\t\t\t\tp.\"from\" as KeySourceColumn,\n\t\t\t\t\tp.\"table\" as KeyDestinationTable,\n\t\t\t\t\tp.\"to\" as KeyDestinationColumn\n\t\t\t\tFROM\n\t\t\t\t\tsqlite_master m\n\t\t\t\t\tJOIN pragma_foreign_key_list(m.name) p ON m.name != p.\"table\"\n\t\t\t\tWHERE m.type = 'table' or m.type = 'view'\n\t\t\t\tORDER BY m.name";

			/// <summary>
			/// "First" is the table and column that hold the key, and "Second" is the table and
			/// column it refers to.
			/// </summary>
			public const string FirstTable = "KeySourceTable";
			public const string FirstColumn = "KeySourceColumn";
			public const string SecondTable = "KeyDestinationTable";
			public const string SecondColumn = "KeyDestinationColumn";
		}
	}
}
