/*
 * Builds a DataSchema from three ADO.NET schema collections of a connection: tables, their columns
 * and foreign keys. GetSchema first gathers tables and raw foreign key rows through
 * FillSchemaPrototype. It then indexes the tables by name and turns each foreign key row into a
 * ForeignKey that links two of those tables. The provider must supply the 'table_name',
 * 'column_name', 'data_type', 'table_from' and 'table_to' fields.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// This schema provider will fill schema of database.
    /// </summary>
    internal class DbConnectionSchemaProvider : IDbSchemaProvider
    {
        /// <summary>
        /// Get schema of connection.
        /// </summary>
        public DataSchema GetSchema(DbConnection connection)
        {
            (List<Table> tables, List<ForeignKeyRow> prototypes) = FillSchemaPrototype(connection);
            // Duplicate table names make ToDictionary throw ArgumentException.
            var tablesMap = tables.ToDictionary(table => table.Name);
            // Rows that repeat a source table and column keep only the first, so a column that
            // points at two targets yields one key with the first target. Only source columns are
            // set. The query is deferred, so a missing source or target table throws
            // KeyNotFoundException only when it is enumerated.
            var foreignKeys = prototypes
                .GroupBy(row => new { row.Source, row.ColumnName })
                .Select(group => group.First())
                .Select(row =>
                    new
                    {
                        prototype = row,
                        tables = new
                        {
                            source = tablesMap[new DbName(row.Source)],
                            target = tablesMap[new DbName(row.Target)]
                        }
                    })
                .Select(entry =>
                    new ForeignKey(
                        entry.tables.source,
                        entry.tables.target,
                        entry.tables.source.Columns.Where(column => column.Name == entry.prototype.ColumnName),
                        Array.Empty<Column>()));
            return new DataSchema(tablesMap.Values, foreignKeys);
        }

        private Tuple<List<Table>, List<ForeignKeyRow>> FillSchemaPrototype(DbConnection connection)
        {
            var result = new List<Table>();

            var tablesSchema = connection.GetSchema("Tables");
            foreach (DataRow tableRow in tablesSchema.Rows)
            {
                var table = tableRow["table_name"].ToString();
                // Issues one Columns query per table, restricted by that table's name. A data_type
                // of IDataReader is mapped to Table to mark a nested table, and any other value
                // that is not a Type throws InvalidCastException.
                var columns = connection.GetSchema("Columns", new string[] { table })
                    .Rows
                    .OfType<DataRow>()
                    .Select(columnRow => new Column(columnRow["column_name"].ToString(), columnRow["data_type"] is Type t && t == typeof(System.Data.IDataReader) ? typeof(Table) : (Type)columnRow["data_type"], false))
                    .ToList();
                result.Add(new Table(
                    new DbName(table),
                    TableType.Table,
                    columns));
            }

            var foreignKeySchema = connection.GetSchema("Foreign Keys");
            var foreignKeys = foreignKeySchema
                .Rows
                .OfType<DataRow>()
                .Select(row => new ForeignKeyRow(row["table_from"].ToString(), row["table_to"].ToString(), row["column_name"].ToString()))
                .ToList();

            return new Tuple<List<Table>, List<ForeignKeyRow>>(result, foreignKeys);
        }

        /// <summary>
        /// Holds one raw foreign key row by table and column name until GetSchema can resolve its
        /// tables.
        /// </summary>
        private class ForeignKeyRow
        {
            public ForeignKeyRow(string source, string target, string columnName)
            {
                Source = source;
                Target = target;
                ColumnName = columnName;
            }

            public string Source { get; }
            public string Target { get; }
            public string ColumnName { get; }
        }
    }
}
