using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	public sealed class SQLiteSchemaProvider : IDbSchemaProvider
	{
		private static class FKInfo
		{
			/// <summary>
			/// Returns one row per referencing column of each key, so a composite key yields
			/// several rows. The join condition drops self-referencing keys.
			/// </summary>
			public const string Query = @"SELECT 
					m.name as KeySourceTable,
					p.""from"" as KeySourceColumn,
					p.""table"" as KeyDestinationTable,
					p.""to"" as KeyDestinationColumn
				FROM
					sqlite_master m
					JOIN pragma_foreign_key_list(m.name) p ON m.name != p.""table""
				WHERE m.type = 'table' or m.type = 'view'
				ORDER BY m.name";
			public const string FirstTable = "KeySourceTable";
			public const string FirstColumn = "KeySourceColumn";
			public const string SecondTable = "KeyDestinationTable";
			public const string SecondColumn = "KeyDestinationColumn";
		}

		private static class TableInfo
		{
			/// <summary>
			/// Ordering by table and then by cid keeps each table's columns in declared order
			/// through the later grouping.
			/// </summary>
			public const string Query = @"SELECT m.name as table_name, m.type as tableType, p.name as column_name, p.type, p.pk 
					FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table' or m.type = 'view' 
					ORDER BY m.name, p.cid";
			public const string Name = "table_name";
			public const string Type = "tableType";
			public const string ColumnName = "column_name";
			public const string DataType = "type";
			/// <summary>
			/// SQLite reports pk as the column's position in the primary key, so any value other
			/// than "0" marks a key column, later columns of a composite key included.
			/// </summary>
			public const string ConstraintType = "pk";
		}

		public DataSchema GetSchema(DbConnection connection)
		{
			DataSchema schema = null;
			// The connection is opened, and Database read, before any command is created.
			if (connection.State != System.Data.ConnectionState.Open)
				connection.Open();
			_ = connection.Database;
			var read = connection.CreateCommand();
			read.CommandText = TableInfo.Query;
			var readForeign = connection.CreateCommand();
			readForeign.CommandText = FKInfo.Query;
			try
			{
				using var reader = read.ExecuteReader();
				using var readerForeign = readForeign.ExecuteReader();
				// The type text from sqlite_master ("table" or "view") is parsed without regard to
				// case, and Enum.Parse throws if no TableType member matches. A column counts as
				// primary when its pk value is any text other than "0".
				var columns = reader.ReadAll().Select(record => (
					Type: (TableType)Enum.Parse(typeof(TableType), record.GetString(TableInfo.Type), true), 
					Name: record.GetString(TableInfo.Name),
					Column: record.GetString(TableInfo.ColumnName),
					IsPrimary: record.GetString(TableInfo.ConstraintType) != "0",
					DataType: MapDataType(record.GetString(TableInfo.DataType))
				)).ToList();
				// GroupBy keeps tables in first-seen order, and the name and type come from the
				// first row of each group. Each DbName gets an empty schema part, which the
				// foreign key lookups below also use.
				var tables = columns.GroupBy(i => i.Name).Select(g => new Table(new DbName(g.First().Name, ""), g.First().Type, g.Select(gg => new Column(gg.Column, gg.DataType, gg.IsPrimary)).ToList())).ToList();
				// A NULL "to" column means the key points at the parent's primary key. The target
				// column is then the first primary column listed for that table; for example,
				// REFERENCES Author resolves to Author's id if id is its key. First throws if that
				// table has no primary column. Each row becomes one ForeignKey with a single
				// column pair.
				var foreignKeys = readerForeign.ReadAll().Select(record => (
					firstTable: new DbName(record.GetString(FKInfo.FirstTable), ""),
					firstColumn: record.GetString(FKInfo.FirstColumn),
					secondTable: new DbName(record.GetString(FKInfo.SecondTable), ""),
					secondColumn: record.IsDBNull(record.GetOrdinal(FKInfo.SecondColumn))
						? columns.First(c => c.Name == record.GetString(FKInfo.SecondTable) && c.IsPrimary).Column
						: record.GetString(FKInfo.SecondColumn)
				)).Select(i => new ForeignKey(
					tables.First(t => t.Name.Equals(i.firstTable)),
					tables.First(t => t.Name.Equals(i.secondTable)),
					new[] { tables.First(t => t.Name.Equals(i.firstTable)).Columns.First(c => c.Name == i.firstColumn) },
					new[] { tables.First(t => t.Name.Equals(i.secondTable)).Columns.First(c => c.Name == i.secondColumn) }
				));
				schema = new DataSchema(tables, foreignKeys);
			}
			finally
			{
				connection.Close();
			}
			return schema;
		}

		/// <summary>
		/// Only these exact affinity names match, ignoring case, so declared types such as
		/// VARCHAR(20) or INT map to object.
		/// </summary>
		private static readonly Dictionary<string, Type> DataTypeMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "NULL", typeof(object) },
			{ "BLOB", typeof(byte[]) },
			{ "INTEGER", typeof(long) },
			{ "REAL", typeof(double) },
			{ "TEXT", typeof(string) }
		};
		private static Type MapDataType(string dataType)
		{
			// A column declared without a type has empty type text and is treated as object.
			if (string.IsNullOrEmpty(dataType))
				return typeof(object);
			if (!DataTypeMap.TryGetValue(dataType, out var value))
				return typeof(object);
			return value;
		}
	}
}
