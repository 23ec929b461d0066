using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Reads the tables, views, columns, primary and foreign keys of the connected Oracle user
	/// from the data dictionary views.
	/// </summary>
	public sealed class OracleSchemaProvider : IDbSchemaProvider
	{
		private static class FKInfo
		{
			public const string Query = @"SELECT a.TABLE_NAME AS KeySourceTable, a.COLUMN_NAME AS KeySourceColumn,
					b.TABLE_NAME AS KeyDestinationTable, b.COLUMN_NAME AS KeyDestinationColumn
				FROM USER_CONSTRAINTS k
					JOIN USER_CONS_COLUMNS a ON a.CONSTRAINT_NAME = k.CONSTRAINT_NAME
					JOIN USER_CONS_COLUMNS b ON b.CONSTRAINT_NAME = k.R_CONSTRAINT_NAME AND b.POSITION = a.POSITION
				WHERE k.CONSTRAINT_TYPE = 'R'
				ORDER BY a.TABLE_NAME";
			public const string FirstTable = "KeySourceTable";
			public const string FirstColumn = "KeySourceColumn";
			public const string SecondTable = "KeyDestinationTable";
			public const string SecondColumn = "KeyDestinationColumn";
		}

		private static class TableInfo
		{
			public const string Query = @"SELECT o.OBJECT_NAME AS table_name, o.OBJECT_TYPE AS tableType, c.COLUMN_NAME AS column_name, c.DATA_TYPE AS type,
					CASE WHEN EXISTS (SELECT 1 FROM USER_CONSTRAINTS k JOIN USER_CONS_COLUMNS cc ON cc.CONSTRAINT_NAME = k.CONSTRAINT_NAME
						WHERE k.CONSTRAINT_TYPE = 'P' AND cc.TABLE_NAME = c.TABLE_NAME AND cc.COLUMN_NAME = c.COLUMN_NAME) THEN '1' ELSE '0' END AS pk
				FROM USER_OBJECTS o JOIN USER_TAB_COLUMNS c ON c.TABLE_NAME = o.OBJECT_NAME
				WHERE o.OBJECT_TYPE IN ('TABLE', 'VIEW')
				ORDER BY o.OBJECT_NAME, c.COLUMN_ID";
			public const string Name = "table_name";
			public const string Type = "tableType";
			public const string ColumnName = "column_name";
			public const string DataType = "type";
			public const string ConstraintType = "pk";
		}

		public DataSchema GetSchema(DbConnection connection)
		{
			var read = connection.CreateCommand();
			read.CommandText = TableInfo.Query;
			var readForeign = connection.CreateCommand();
			readForeign.CommandText = FKInfo.Query;
			try
			{
				List<Table> tables;
				using (var reader = read.ExecuteReader())
				{
					tables = reader.ReadAll().Select(record => (
						Type: (TableType)Enum.Parse(typeof(TableType), record.GetString(TableInfo.Type), true),
						Name: record.GetString(TableInfo.Name),
						Column: new Column(record.GetString(TableInfo.ColumnName), MapDataType(record.GetString(TableInfo.DataType)), record.GetString(TableInfo.ConstraintType) == "1")
					)).ToList()
						.GroupBy(i => i.Name)
						.Select(g => new Table(new DbName(g.Key, ""), g.First().Type, g.Select(i => i.Column).ToList()))
						.ToList();
				}
				List<ForeignKey> foreignKeys;
				using (var reader = readForeign.ExecuteReader())
				{
					foreignKeys = reader.ReadAll().Select(record => (
						Source: tables.FirstOrDefault(t => t.Name.Name == record.GetString(FKInfo.FirstTable)),
						SourceColumn: record.GetString(FKInfo.FirstColumn),
						Destination: tables.FirstOrDefault(t => t.Name.Name == record.GetString(FKInfo.SecondTable)),
						DestinationColumn: record.GetString(FKInfo.SecondColumn)
					)).ToList()
						.Where(i => i.Source != null && i.Destination != null)
						.Select(i => new ForeignKey(i.Source, i.Destination,
							i.Source.Columns.Where(c => c.Name == i.SourceColumn),
							i.Destination.Columns.Where(c => c.Name == i.DestinationColumn)))
						.ToList();
				}
				return new DataSchema(tables, foreignKeys);
			}
			finally
			{
				connection.Close();
			}
		}

		private static Type MapDataType(string dataType)
		{
			if (string.IsNullOrEmpty(dataType))
				return typeof(object);
			// TIMESTAMP types carry their precision in the name, as in TIMESTAMP(6).
			if (dataType.StartsWith("TIMESTAMP", StringComparison.OrdinalIgnoreCase))
				return typeof(DateTime);
			switch (dataType.ToUpperInvariant())
			{
				case "CHAR":
				case "NCHAR":
				case "VARCHAR2":
				case "NVARCHAR2":
				case "CLOB":
				case "NCLOB":
				case "LONG":
					return typeof(string);
				case "NUMBER":
					return typeof(decimal);
				case "FLOAT":
				case "BINARY_DOUBLE":
					return typeof(double);
				case "BINARY_FLOAT":
					return typeof(float);
				case "DATE":
					return typeof(DateTime);
				case "BLOB":
				case "RAW":
				case "LONG RAW":
					return typeof(byte[]);
				default:
					return typeof(object);
			}
		}
	}
}
