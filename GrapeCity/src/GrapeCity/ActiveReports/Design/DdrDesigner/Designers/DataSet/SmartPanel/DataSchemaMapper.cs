/*
 * Converts schema and data table objects from the Extensibility data model into the Query
 * Designer's own types. MapDataSchema and MapDataTable are the two entry points, and the private
 * helpers each map one piece. The sequences handed to the constructors are deferred LINQ Select
 * projections, so every enumeration builds fresh target objects.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using GrapeCity.ActiveReports.Extensibility.Data;
    using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

    internal static class DataSchemaMapper
    {
        public static DataSchema MapDataSchema(Extensibility.Data.SchemaModel.DataSchema dataSchema)
        {
            return new DataSchema(MapTables(dataSchema.Tables), MapForeignKeys(dataSchema.ForeignKeys));
        }

        private static IEnumerable<Table> MapTables(IEnumerable<Extensibility.Data.SchemaModel.Table> tables)
        {
            return tables.Select(t => MapTable(t));
        }

        private static IEnumerable<ForeignKey> MapForeignKeys(IEnumerable<Extensibility.Data.SchemaModel.ForeignKey> foreignKeys)
        {
            // Source and destination tables are mapped again through MapTable, so a key's
            // endpoints are separate Table objects from those produced by MapTables.
            return foreignKeys.Select(fk => new ForeignKey(MapTable(fk.Source), MapTable(fk.Destination), MapColumns(fk.SourceColumns), MapColumns(fk.DestinationColumns)));
        }

        private static Table MapTable(Extensibility.Data.SchemaModel.Table table)
        {
            return new Table(MapDbName(table.Name), MapTableType(table.TableType), MapColumns(table.Columns));
        }

        private static IEnumerable<Column> MapColumns(IEnumerable<Extensibility.Data.SchemaModel.Column> columns)
        {
            // Column name and data type are copied unchanged; only table names are rebuilt as
            // DbName with their schema.
            return columns.Select(c => new Column(c.Name, c.DataType, c.IsPrimaryKey));
        }

        /// <summary>
        /// Only Table and View have a counterpart, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static TableType MapTableType(Extensibility.Data.SchemaModel.TableType tableType)
        {
            switch (tableType)
            {
                case Extensibility.Data.SchemaModel.TableType.Table:
                    return TableType.Table;
                case Extensibility.Data.SchemaModel.TableType.View:
                    return TableType.View;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tableType), tableType, null);
            }
        }

        private static DbName MapDbName(Extensibility.Data.SchemaModel.DbName name)
        {
            return new DbName(name.Name, name.Schema);
        }

        public static QueryDesigner.Implementation.Data.DataTable MapDataTable(Extensibility.Data.DataTable dataTable)
        {
            return new QueryDesigner.Implementation.Data.DataTable(MapDataColumn(dataTable.Columns), MapDataRows(dataTable.Rows));
        }

        private static IEnumerable<QueryDesigner.Implementation.Data.DataRow> MapDataRows(IEnumerable<Extensibility.Data.DataRow> rows)
        {
            // Row values are passed through as they are, with no per-column conversion.
            return rows.Select(r => new QueryDesigner.Implementation.Data.DataRow(r.Values));
        }

        private static IEnumerable<QueryDesigner.Implementation.Data.DataColumn> MapDataColumn(IEnumerable<Extensibility.Data.DataColumn> columns)
        {
            return columns.Select(c => new QueryDesigner.Implementation.Data.DataColumn(c.Name, c.DataType));
        }
    }
}
