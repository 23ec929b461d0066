using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders.Excel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.Json;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The CSV and JSON data providers, opened as the report's data sources open them.
    /// </summary>
    public class DataProviderTests
    {
        private static object[][] ReadCsv(string connectionString, string data, out string[] names)
        {
            using (var reader = new CsvDataReader(connectionString, path => new MemoryStream(Encoding.UTF8.GetBytes(data))))
                return ReadAll(reader, out names);
        }

        private static object[][] ReadJson(string data, string path, out string[] names)
        {
            using (var connection = JsonDataProviderFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = "jsondata=" + data;
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = path;
                using (var reader = command.ExecuteReader())
                    return ReadAll(reader, out names);
            }
        }

        private static object[][] ReadAll(IDataReader reader, out string[] names)
        {
            names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            var rows = new System.Collections.Generic.List<object[]>();
            while (reader.Read())
                rows.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray());
            return rows.ToArray();
        }

        [Fact]
        public void CsvReaderReadsTypedColumnsFromTheHeader()
        {
            var rows = ReadCsv("columnsseparator=,;hasheaders=True",
                "Name,Qty(Integer),Price(Double),Ok(Boolean)\n\"Pear, green\",2,0.25,False\nApple,3,1.5,true\n", out var names);

            Assert.Equal(new[] { "Name", "Qty", "Price", "Ok" }, names);
            Assert.Equal(new object[] { "Pear, green", 2, 0.25, false }, rows[0]);
            Assert.Equal(new object[] { "Apple", 3, 1.5, true }, rows[1]);
        }

        [Fact]
        public void CsvCellsThatDoNotFitTheirColumnBecomeNull()
        {
            var rows = ReadCsv("columnsseparator=,;hasheaders=True", "A(Integer),B\nabc,\n4\n", out _);

            Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, rows[0]); // not a number; empty
            Assert.Equal(new object[] { 4, null }, rows[1]);                   // short row
        }

        [Theory]
        [InlineData("columnsseparator=\\;;hasheaders=True", "A;B\n\"x;y\";2\n", "A,B", "x;y|2")]
        [InlineData("columnsseparator=,;hasheaders=True;datastartline=1", "skipped\nA,B\n1,2\n", "A,B", "1|2")]
        [InlineData("columnsseparator= ;joincolumnsseparators=True;hasheaders=True", "A B\n1    2\n", "A,B", "1|2")]
        [InlineData("columnsseparator=,;rowsseparator=|;joinrowsseparators=True;hasheaders=True", "A,B|1,2||3,4|", "A,B", "1|2", "3|4")]
        [InlineData("hasheaders=False;columns=A[2],B[3]", "12345\n67890\n", "A,B", "12|345", "67|890")]
        [InlineData("columnsseparator=,;hasheaders=True", "A,A,\n1,2,3\n", "A,A1,Column1", "1|2|3")]
        [InlineData("columnsseparator=,;hasheaders=True", "A,B\n\"a\"\"b\",2\n", "A,B", "a\"b|2")]
        [InlineData("columnsseparator=,;hasheaders=True", "Size,Unit\n12,\"", "Size,Unit", "12|\"")]
        public void CsvSettingsShapeTheRows(string connectionString, string data, string expectedNames, params string[] expectedRows)
        {
            var rows = ReadCsv(connectionString, data, out var names);

            Assert.Equal(expectedNames, string.Join(",", names));
            Assert.Equal(expectedRows, rows.Select(r => string.Join("|", r)).ToArray());
        }

        [Fact]
        public void CsvLocaleReadsNumbersAndDates()
        {
            var rows = ReadCsv("columnsseparator=\\;;hasheaders=True;locale=de-DE", "A(Double);B(DateTime)\n1,5;01.02.2024\n", out _);

            Assert.Equal(new object[] { 1.5, new DateTime(2024, 2, 1) }, rows[0]);
        }

        [Fact]
        public void CsvConnectionStringSurvivesARoundTrip()
        {
            var original = new CsvConnectionString("path=c:\\a\\;b.csv;HasHeaders=true;columns=A\\,B(Integer),C[5];rowsseparator=\\r\\n");

            var copy = new CsvConnectionString(original.ToString());

            Assert.Equal("c:\\a;b.csv", copy.Path);
            Assert.True(copy.HasHeaders);
            Assert.Equal("\r\n", copy.RowsSeparator);
            Assert.Equal(new[] { "A,B/Integer/0", "C/String/5" }, copy.Columns.Select(c => c.Name + "/" + c.Type + "/" + c.Width).ToArray());
        }

        [Fact]
        public void CsvColumnNamesWithBracketsSurviveARoundTrip()
        {
            var original = new CsvConnectionString("columns=Price \\(USD)(Double),Size \\[cm][4]");

            var copy = new CsvConnectionString(original.ToString());

            Assert.Equal(new[] { "Price (USD)/Double/0", "Size [cm]/String/4" }, original.Columns.Select(c => c.Name + "/" + c.Type + "/" + c.Width).ToArray());
            Assert.Equal(new[] { "Price (USD)/Double/0", "Size [cm]/String/4" }, copy.Columns.Select(c => c.Name + "/" + c.Type + "/" + c.Width).ToArray());
        }

        [Fact]
        public void ReadersWithRowsSayTheyHaveRows()
        {
            using (var reader = new CsvDataReader("columnsseparator=,;hasheaders=True", path => new MemoryStream(Encoding.UTF8.GetBytes("A,B\n1,2\n"))))
                Assert.True(reader.HasRows);
            using (var connection = JsonDataProviderFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = "jsondata=[{\"a\":1}]";
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "$[*]";
                using (var reader = command.ExecuteReader())
                    Assert.True(((System.Data.Common.DbDataReader)reader).HasRows);
            }
        }

        [Fact]
        public void ExcelReaderOverASheetWithRowsSaysItHasRows()
        {
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var sheet = book.CreateSheet("Cars");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Make");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("Car1");
            var file = new MemoryStream();
            book.Write(file);
            using (var connection = new ExcelConnection { ConnectionString = "DataSource=cars.xlsx", ResourceLocator = name => new MemoryStream(file.ToArray()) })
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "From Sheet \"Cars\" FirstRowIsHeader";
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.HasRows);
                    Assert.True(reader.Read());
                    Assert.Equal("Car1", reader.GetValue(0));
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void ExcelConnectionStringKeepsAnEqualsSignInAValue()
        {
            var builder = ExcelConnectionStringBuilder.FromString("DataSource=C:\\data\\a=b.xlsx;Key=abc==");

            Assert.Equal("C:\\data\\a=b.xlsx", builder.DataSource);
            Assert.Equal("abc==", builder.LicenseKey);
        }

        private const string Orders = "{\"orders\":[" +
            "{\"id\":1,\"name\":\"a;}\",\"items\":[{\"q\":1},{\"q\":2}]}," +
            "{\"id\":2,\"name\":\"b\",\"items\":[]}," +
            "{\"id\":3,\"name\":\"c\",\"items\":[{\"q\":7}]}]}";

        [Fact]
        public void JsonProviderReadsRecordsAndTheirNestedTables()
        {
            using (var connection = JsonDataProviderFactory.Instance.CreateConnection())
            {
                // The inline JSON holds ';' and '}' inside a string: the value still ends at its own closing brace.
                connection.ConnectionString = "jsondata=" + Orders + ";";
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "$.orders[*]";
                using (var reader = command.ExecuteReader())
                {
                    Assert.Equal(new[] { "id", "name", "items" }, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
                    Assert.Equal(typeof(IDataReader), reader.GetFieldType(2));
                    Assert.True(reader.Read());
                    Assert.Equal("a;}", reader.GetValue(1));
                    var items = ReadAll(reader.GetData(2), out var itemNames);
                    Assert.Equal(new[] { "q" }, itemNames);
                    Assert.Equal(new object[] { 1, 2 }, items.Select(r => r[0]));
                }
            }
        }

        [Theory]
        [InlineData("$.orders[0,2]", "1,3")]
        [InlineData("$.orders[-1]", "3")]
        [InlineData("$.orders[*].items[*]", "1,2,7")]
        [InlineData("$.missing[*]", "")]
        public void JsonPathSelectsTheRecords(string path, string expected)
        {
            var rows = ReadJson(Orders, path, out _);

            Assert.Equal(expected, string.Join(",", rows.Select(r => r[0])));
        }

        [Fact]
        public void JsonFieldsComeFromTheFirstRecordAndMissingValuesAreNull()
        {
            var rows = ReadJson("[{\"a\":1},{\"a\":\"x\"},{\"b\":2}]", "$[*]", out var names);

            Assert.Equal(new[] { "a" }, names);
            Assert.Equal(new object[] { 1, "x", DBNull.Value }, rows.Select(r => r[0]));
        }

        [Fact]
        public void PostgreSqlForeignKeyRunsFromTheReferencingTable()
        {
            // Orders.CustomerId references Customers.Id: the key's source is Orders, as the query designer reads it.
            var tables = new DataTable();
            foreach (var name in new[] { "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "COLUMN_NAME", "DATA_TYPE", "IS_NULLABLE", "IS_PRIMARY_KEY" })
                tables.Columns.Add(name);
            tables.Rows.Add("public", "Customers", "BASE TABLE", "Id", "integer", "NO", "1");
            tables.Rows.Add("public", "Orders", "BASE TABLE", "Id", "integer", "NO", "1");
            tables.Rows.Add("public", "Orders", "BASE TABLE", "CustomerId", "integer", "YES", "0");
            var keys = new DataTable();
            foreach (var name in new[] { "FK_NAME", "FK_TABLE_SCHEMA", "FK_TABLE_NAME", "FK_COLUMN_NAME", "PK_NAME", "PK_TABLE_SCHEMA", "PK_TABLE_NAME", "PK_COLUMN_NAME" })
                keys.Columns.Add(name);
            keys.Rows.Add("orders_customer_fk", "public", "Orders", "CustomerId", "customers_pkey", "public", "Customers", "Id");

            var key = new PostgreSQLSchemaProvider().GetSchema(new FakeConnection(tables, keys)).ForeignKeys.Single();

            Assert.Equal("Orders", key.Source.Name.Name);
            Assert.Equal(new[] { "CustomerId" }, key.SourceColumns.Select(c => c.Name));
            Assert.Equal("Customers", key.Destination.Name.Name);
            Assert.Equal(new[] { "Id" }, key.DestinationColumns.Select(c => c.Name));
        }

        /// <summary>An open connection whose commands read the key table for a foreign key query and the table table otherwise.</summary>
        private sealed class FakeConnection : DbConnection
        {
            private readonly DataTable _tables, _keys;
            public FakeConnection(DataTable tables, DataTable keys) { _tables = tables; _keys = keys; }
            public override string ConnectionString { get; set; }
            public override string Database => "";
            public override string DataSource => "";
            public override string ServerVersion => "";
            public override ConnectionState State => ConnectionState.Open;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { }
            public override void Open() { }
            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
            protected override DbCommand CreateDbCommand() => new FakeCommand(this);

            private sealed class FakeCommand : DbCommand
            {
                private readonly FakeConnection _connection;
                public FakeCommand(FakeConnection connection) { _connection = connection; }
                public override string CommandText { get; set; }
                public override int CommandTimeout { get; set; }
                public override CommandType CommandType { get; set; }
                public override bool DesignTimeVisible { get; set; }
                public override UpdateRowSource UpdatedRowSource { get; set; }
                protected override DbConnection DbConnection { get; set; }
                protected override DbParameterCollection DbParameterCollection => throw new NotSupportedException();
                protected override DbTransaction DbTransaction { get; set; }
                public override void Cancel() { }
                public override int ExecuteNonQuery() => throw new NotSupportedException();
                public override object ExecuteScalar() => throw new NotSupportedException();
                public override void Prepare() { }
                protected override DbParameter CreateDbParameter() => throw new NotSupportedException();
                protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) =>
                    (CommandText.Contains("REFERENTIAL_CONSTRAINTS") ? _connection._keys : _connection._tables).CreateDataReader();
            }
        }
    }
}
