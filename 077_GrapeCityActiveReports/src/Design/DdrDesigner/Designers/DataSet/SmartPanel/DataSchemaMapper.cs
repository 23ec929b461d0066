/*
 * Converts schema and data-table objects from the extensibility data model into the query
 * designer's implementation types. MapDataSchema builds a schema from mapped tables and foreign
 * keys, and each table from its name, type and columns. MapDataTable builds a table from mapped
 * columns and rows. Every collection goes through LINQ Select, which is deferred, so elements are
 * mapped only when a sequence is enumerated, and again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dt = GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using Sm = GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using IDT = GrapeCity.ActiveReports.Extensibility.Data;
using ISM = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal static class DataSchemaMapper
	{
		public static Sm.DataSchema MapDataSchema(ISM.DataSchema schema)
		{
			return new Sm.DataSchema(
				MapTables(schema.Tables),
				MapForeignKeys(schema.ForeignKeys)
			);
		}

		private static IEnumerable<Sm.Table> MapTables(IEnumerable<ISM.Table> tables) => tables.Select(table => MapTable(table));
		/// <summary>
		/// Source and destination tables are mapped afresh with MapTable, so each key gets new
		/// table objects rather than the ones MapTables produces.
		/// </summary>
		private static IEnumerable<Sm.ForeignKey> MapForeignKeys(IEnumerable<ISM.ForeignKey> foreignKeys) => foreignKeys.Select(foreignKey => new Sm.ForeignKey(MapTable(foreignKey.Source), MapTable(foreignKey.Destination), MapColumns(foreignKey.SourceColumns), MapColumns(foreignKey.DestinationColumns)));

		private static Sm.Table MapTable(ISM.Table table)
		{
			return new Sm.Table(
				MapDbName(table.Name),
				MapTableType(table.TableType),
				MapColumns(table.Columns)
			);
		}

		private static IEnumerable<Sm.Column> MapColumns(IEnumerable<ISM.Column> columns) => columns.Select(column => new Sm.Column(column.Name, column.DataType, column.IsPrimaryKey));
		private static Sm.TableType MapTableType(ISM.TableType tableType)
		{
			switch (tableType)
			{
				case ISM.TableType.Table:
					return Sm.TableType.Table;
				case ISM.TableType.View:
					return Sm.TableType.View;
				default:
					// Only Table and View have counterparts, and any other value throws. Because
					// MapTable runs inside a deferred Select, the error appears when the tables
					// are enumerated.
					throw new ArgumentOutOfRangeException(nameof(tableType), tableType, default(string));
			}
		}
		private static Sm.DbName MapDbName(ISM.DbName name)
		{
			return new Sm.DbName(name.Name, name.Schema);
		}

		public static Dt.DataTable MapDataTable(IDT.DataTable table)
		{
			return new Dt.DataTable(
				MapDataColumn(table.Columns),
				MapDataRows(table.Rows)
			);
		}

		/// <summary>
		/// Each row's Values are passed on as they are, with no conversion of individual values.
		/// </summary>
		private static IEnumerable<Dt.DataRow> MapDataRows(IEnumerable<IDT.DataRow> rows) => rows.Select(row => new Dt.DataRow(row.Values));
		private static IEnumerable<Dt.DataColumn> MapDataColumn(IEnumerable<IDT.DataColumn> columns) => columns.Select(column => new Dt.DataColumn(column.Name, column.DataType));
	}
}
