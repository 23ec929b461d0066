using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The data layer as the report engine opens a data set: the data source's provider name picks the
    /// provider and its adapter from the registry, the adapter takes the connection string with the
    /// report's folder, and a handler may hand the data in through LocateDataSource (program 080).
    /// </summary>
    public class DataLayerTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>The report's resource locator: only its base folder is read by the adapters.</summary>
        private sealed class ReportFolder : ResourceLocator
        {
            public ReportFolder(string folder) => BaseUri = new Uri(folder + Path.DirectorySeparatorChar);

            public override Resource GetResource(ResourceInfo resourceInfo) =>
                new Resource(File.OpenRead(Path.Combine(BaseUri.LocalPath, resourceInfo.Name)), BaseUri);
        }

        /// <summary>Opens a connection the way the engine's DataProvidersFactoryExtensions.CreateConnection does.</summary>
        private static DbConnection Connect(string dataProvider, string connectionString, Action<LocateDataSourceArgs> locateDataSource = null)
        {
            IDataProvidersFactory factories = new CustomDataProvidersFactory(new DataProviderInfo[0]);
            var factory = factories.GetFactory(dataProvider);
            var adapter = factories.GetAdapter(dataProvider);
            var connection = factory.CreateConnection();
            if (adapter != null && adapter.IsSetConnectionStringSupported)
            {
                // The engine makes the context (its constructor is internal) with the report's locator.
                var context = (DbConnectionAdapterContext)Activator.CreateInstance(typeof(DbConnectionAdapterContext),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new ReportFolder(DataFolder) }, null);
                adapter.SetConnectionString(connection, connectionString, context);
            }
            else
                connection.ConnectionString = connectionString;
            if (locateDataSource != null && adapter is IDbConnectionAdapterWithDataSource withDataSource)
                withDataSource.SetDataSourceLocator(connection, locateDataSource);
            return connection;
        }

        /// <summary>Runs the query and reads the data set's fields by name, as the engine's records adapter does.</summary>
        private static string[] Query(DbConnection connection, string commandText, params string[] fields)
        {
            var command = connection.CreateCommand();
            // As the engine does: some providers give a command without its connection.
            if (command.Connection == null)
                command.Connection = connection;
            command.CommandText = commandText;
            using (var reader = command.ExecuteReader())
            {
                var ordinals = fields.Select(reader.GetOrdinal).ToArray();
                var rows = new System.Collections.Generic.List<string>();
                while (reader.Read())
                    rows.Add(string.Join("|", ordinals.Select(reader.GetValue)));
                return rows.ToArray();
            }
        }

        [Theory]
        [InlineData("CSV", "path=cars.csv;hasheaders=True;columnsseparator=,", "")]
        [InlineData("JSON", "jsondoc=cars.json", "$.cars[*]")]
        public void FileBesideTheReportGivesTheDataSetRows(string dataProvider, string connectionString, string commandText)
        {
            using (var connection = Connect(dataProvider, connectionString))
            {
                connection.Open();
                var rows = Query(connection, commandText, "model", "type", "seats");

                Assert.Equal(new[] { "A001|Sedan|5", "A002|Pickup truck|2" }, rows);
            }
        }

        [Fact]
        public void DataTableHandedInThroughLocateDataSource()
        {
            var table = new DataTable();
            table.Columns.Add("model");
            table.Columns.Add("type");
            table.Rows.Add("model:A001", "type:Sedan");
            table.Rows.Add("model:A002", "type:Pickup truck");
            string asked = null;

            using (var connection = Connect("DATASET", "", args => { asked = args.Name; args.SetData(table); }))
            {
                var rows = Query(connection, "Cars", "model", "type");

                Assert.Equal("Cars", asked);
                Assert.Equal(new[] { "model:A001|type:Sedan", "model:A002|type:Pickup truck" }, rows);
            }
        }

        [Fact]
        public void MissingDataEndsInTheProvidersOwnError()
        {
            using (var connection = Connect("DATASET", ""))
                Assert.Throws<DataSetProviderException>(() => Query(connection, "Cars", "model"));
            using (var connection = Connect("CSV", "path=nothing-here.csv;hasheaders=True"))
                Assert.Throws<CsvDataProviderException>(() => Query(connection, "", "model"));
            Assert.Null(new CustomDataProvidersFactory(new DataProviderInfo[0]).GetFactory("NO-SUCH-PROVIDER"));
        }

        [Fact]
        public void SectionReportDataSourcesReadTheFileThroughTheReportsLocator()
        {
            var folder = new ReportFolder(DataFolder);
            var csv = new CsvDataSource { ConnectionString = "path=cars.csv;hasheaders=True;columnsseparator=," };
            var json = new JsonDataSource { ConnectionString = "jsondoc=cars.json", JsonPath = "$.cars[*]" };
            var read = new System.Collections.Generic.List<string>();

            csv.MoveFirst(folder);
            Assert.Equal(new[] { "model", "type", "seats" }, csv.GetColumns());
            for (; !csv.EOF; csv.MoveNext())
                read.Add(csv.Field("model") + "|" + csv.Field("seats") + "|" + csv.Field("missing"));
            json.MoveFirst(folder);
            for (; !json.EOF; json.MoveNext())
                read.Add(json.Field("model") + "|" + json.Field("seats"));

            Assert.Equal(new[] { "A001|5|", "A002|2|", "A001|5", "A002|2" }, read);
        }

        /// <summary>
        /// With calculated fields, AllFields is a copy of the report's fields with them added; a bound field stays
        /// found by name in it, also after a field before it was removed.
        /// </summary>
        [Fact]
        public void AllFieldsFindsTheBoundFieldsBesideTheCalculatedOnes()
        {
            var report = new SectionReport();
            report.Fields.Add("model");
            report.Fields.Add("type");
            report.Fields.Add("seats");
            report.Fields.Remove("model");
            report.CalculatedFields.Add(new Field { Name = "total", Formula = "seats * 2" });

            var all = report.AllFields();

            var names = new[] { "type", "seats", "total" };
            Assert.Equal(names, all.Cast<Field>().Select(f => f.Name));
            Assert.Equal(names, names.Select(name => all[name]?.Name));
        }

        /// <summary>
        /// A shared data source file named by a path relative to the working folder is loaded like one named by its
        /// full path.
        /// </summary>
        [Fact]
        public void SharedDataSourceLoadsFromARelativePath()
        {
            var path = "DataLayerTests-" + Guid.NewGuid().ToString("N") + ".rds";
            File.WriteAllText(path, "<RptDataSource><Name>Cars</Name><ConnectionProperties><DataProvider>CSV</DataProvider>"
                + "<ConnectString>Path=cars.csv</ConnectString></ConnectionProperties></RptDataSource>");
            try
            {
                var source = GrapeCity.ActiveReports.Rendering.Tools.DataSourceTools.LoadSharedDataSource(path);
                Assert.Equal("Cars", source.Name);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// A query with a parameter made into a command by the section report's query executor (its chart and Excel
        /// data): the command carries the parameter and its value (the evaluated query had lost its parameters).
        /// </summary>
        [Fact]
        public void QueryExecutorsCommandCarriesTheQueryParameters()
        {
            var query = new GrapeCity.ActiveReports.PageReportModel.Query { CommandText = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Cars") };
            query.QueryParameters.Add(new GrapeCity.ActiveReports.PageReportModel.QueryParameter { Name = "@Make", Value = "Ford" });
            var connection = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties { DataProvider = "DATASET", ConnectString = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("") };
            var executorType = typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Internal.QueryExecutor", true);
            var executor = Activator.CreateInstance(executorType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new CustomDataProvidersFactory(new DataProviderInfo[0]), null }, null);

            var command = (IDbCommand)executorType.GetMethod("CreateCommand", new[] { connection.GetType(), query.GetType(), typeof(Tuple<string, string>) })
                .Invoke(executor, new object[] { connection, query, null });

            Assert.Equal("Ford", ((IDataParameter)command.Parameters["@Make"])?.Value);
        }
    }
}
