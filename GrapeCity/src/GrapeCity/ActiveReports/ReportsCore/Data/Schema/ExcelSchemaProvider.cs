/*
 * Builds a DataSchema from the collection that connection.GetSchema() returns with no arguments,
 * reading each row as one column.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.Schema
{
    /// <summary>
    /// This schema provider will fill schema of database.
    /// </summary>
    public class ExcelSchemaProvider : IDbSchemaProvider
    {
        /// <summary>
        /// Get schema of connection.
        /// </summary>
        public DataSchema GetSchema(DbConnection connection)
        {
            // Rows are grouped by field 1 as the table name, and field 0 gives the column name;
            // every column is typed string and no foreign keys are produced.
            return new DataSchema(from table in connection.GetSchema().Rows.Cast<DataRow>().GroupBy(row => row[1].ToString())
                                  select new Table(new DbName(table.Key), TableType.Table, from column in table.ToList()
                                                                                           select new Column(column[0].ToString(), typeof(string), false)), Enumerable.Empty<ForeignKey>());
        }
    }
}
