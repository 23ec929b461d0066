/*
 * Connection for CSV data whose commands are CsvDbCommand instances bound to it. Its schema has a
 * single table named "default", and that table's columns are discovered by executing a reader and
 * reading each field's name and type.
 */
using System.Data.Common;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal sealed class CsvDbConnection : TextDbConnection
    {
        protected override DbCommand CreateDbCommand() => new CsvDbCommand(string.Empty, this);

        /// <summary>
        /// Parses ConnectionString anew on each access, so later changes to it are seen.
        /// </summary>
        internal CsvConnectionString ParsedConnectionString => new CsvConnectionString(ConnectionString);

        protected override string[] GetSchemaTables() => new[]{"default"};

        protected override ColumnInfo[] GetSchemaTableColumns(string tableName)
        {
            using (var command = CreateDbCommand())
            using (var reader = command.ExecuteReader())
            {
                var columns = new ColumnInfo[reader.FieldCount];
                for (int index = 0; index < reader.FieldCount; index++)
                {
                    columns[index] = new ColumnInfo(reader.GetName(index), reader.GetFieldType(index));
                }

                return columns;
            }
        }
    }
}
