/*
 * Converts the extensibility data model into the query designer's own types. MapDataSchema maps
 * the schema's tables and foreign keys, and MapDataTable maps a data table's columns and rows.
 * Each mapping is a LINQ Select, so the conversion runs only when the resulting sequence is
 * enumerated. An unsupported table type therefore surfaces as an exception at that point, not at
 * the MapDataSchema call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using QueryData = GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using DataRow = GrapeCity.ActiveReports.Extensibility.Data.DataRow;
using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    internal static class DataSchemaMapper
    {
        public static DataSchema MapDataSchema(Extensibility.Data.SchemaModel.DataSchema dataSchema)
        {
            return new DataSchema(MapTables(dataSchema.Tables), MapForeignKeys(dataSchema.ForeignKeys));
        }
        
        private static IEnumerable<Table> MapTables(IEnumerable<Extensibility.Data.SchemaModel.Table> tables)
        {
            // Deferred. Each enumeration of the result builds new Table objects.
            return tables.Select(t => MapTable(t));
        }
        
        private static IEnumerable<ForeignKey> MapForeignKeys(IEnumerable<Extensibility.Data.SchemaModel.ForeignKey> foreignKeys)
        {
            // Source and destination tables are mapped again instead of looked up. A foreign key's
            // tables are therefore separate instances from those in the schema's table list, even
            // when they describe the same table.
            return foreignKeys.Select(fk => new ForeignKey(MapTable(fk.Source), MapTable(fk.Destination), 
                MapColumns(fk.SourceColumns), MapColumns(fk.DestinationColumns)));
        }
        
        private static Table MapTable(Extensibility.Data.SchemaModel.Table table)
        {
            return new Table(MapDbName(table.Name), MapTableType(table.TableType), MapColumns(table.Columns));
        }

        private static IEnumerable<Column> MapColumns(IEnumerable<Extensibility.Data.SchemaModel.Column> columns)
        {
            // The column name is passed through unchanged, while table names go through MapDbName.
            return columns.Select(c => new Column(c.Name, c.DataType, c.IsPrimaryKey));
        }
        
        private static TableType MapTableType(Extensibility.Data.SchemaModel.TableType tableType)
        {
            // Only Table and Function are handled. Any other value throws
            // ArgumentOutOfRangeException, carrying the offending value.
            switch (tableType)
            {
                case Extensibility.Data.SchemaModel.TableType.Table: return TableType.Table;
                case Extensibility.Data.SchemaModel.TableType.Function: return TableType.Function;
                default: throw new ArgumentOutOfRangeException(nameof(tableType), tableType, null);
            }
        }
        
        private static DbName MapDbName(Extensibility.Data.SchemaModel.DbName dbName)
        {
            // Both the name and its schema part are carried over.
            return new DbName(dbName.Name, dbName.Schema);
        }
        
        public static QueryData.DataTable MapDataTable(DataTable dataTable)
        {
            return new QueryData.DataTable(MapDataColumn(dataTable.Columns), MapDataRows(dataTable.Rows));
        }

        private static IEnumerable<QueryData.DataRow> MapDataRows(IEnumerable<DataRow> dataRows)
        {
            // The cast requires each row's Values to be an object[] at runtime; any other type
            // makes enumeration throw InvalidCastException.
            return dataRows.Select(r => new QueryData.DataRow((object[]) r.Values));
        }

        private static IEnumerable<QueryData.DataColumn> MapDataColumn(IEnumerable<DataColumn> dataColumns)
        {
            // Only the name and data type are carried over.
            return dataColumns.Select(c => new QueryData.DataColumn(c.Name, c.DataType));
        }
    }
}
