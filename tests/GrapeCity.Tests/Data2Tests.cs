using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Xunit;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using Record = GrapeCity.Enterprise.Data.DataEngine.Record;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report's data sets run as the engine runs them: the definition is loaded by PersistenceFilter, each
    /// data set's data source opens its provider's connection (the engine's CreateConnection: factory and adapter
    /// from the registry, the report's folder, LocateDataSource for a DataTable as program 080 hands it in), and
    /// the engine's RecordsAdapter reads the rows into records by the data set's fields (data fields renamed,
    /// calculated fields evaluated, one calculated field inlined into another).
    /// </summary>
    public class Data2Tests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>The engine's expression context, here with no globals: only the record's fields are read.</summary>
        private sealed class NoGlobals : IExpressionContext
        {
            public CultureInfo Culture => CultureInfo.InvariantCulture;
            public object GetValue(string name) => null;
            public object Invoke(string name, object[] args) => null;
        }

        private static Report Load()
        {
            var file = Path.Combine(DataFolder, "datasets.rdlx");
            return new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar))).DeserializeRoot(new FileInfo(file));
        }

        private static string[] Run(Report report, string dataSetName, Action<LocateDataSourceArgs> locateDataSource = null)
        {
            var dataSet = report.DataSets.Cast<DataSet>().Single(d => d.Name == dataSetName);
            var source = report.DataSources.Cast<DataSource>().Single(d => d.Name == dataSet.Query.DataSourceName);
            var provider = source.ConnectionProperties.DataProvider;
            IDataProvidersFactory factories = new CustomDataProvidersFactory(new DataProviderInfo[0]);
            var adapter = factories.GetAdapter(provider);
            var connection = factories.GetFactory(provider).CreateConnection();
            var context = (DbConnectionAdapterContext)Activator.CreateInstance(typeof(DbConnectionAdapterContext),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)) }, null);
            var connectString = source.ConnectionProperties.ConnectString.EvalConstString();
            if (adapter != null && adapter.IsSetConnectionStringSupported)
                adapter.SetConnectionString(connection, connectString, context);
            else
                connection.ConnectionString = connectString;
            if (locateDataSource != null)
                ((IDbConnectionAdapterWithDataSource)adapter).SetDataSourceLocator(connection, locateDataSource);
            var command = connection.CreateCommand();
            if (command.Connection == null)
                command.Connection = connection;
            command.CommandText = dataSet.Query.CommandText.EvalConstString();

            // RecordsAdapter.GetRecords is the engine's (internal) entry: the record set factory calls it per data set.
            var getRecords = typeof(RecordsAdapter).GetMethod("GetRecords", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                var records = (IEnumerable<Record>)getRecords.Invoke(null, new object[] { command, dataSet, new NoGlobals(), CancellationToken.None, null });
                return records.Select(r => string.Join("|", dataSet.Fields.Cast<Field>().Select(f => r[f.Name].ToObject()))).ToArray();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void DataSetsRunAgainstCsvJsonAndALocatedDataTable()
        {
            var report = Load();
            var table = new DataTable();
            table.Columns.Add("model");
            table.Columns.Add("type");
            table.Rows.Add("T9", "Van");
            string asked = null;
            var expected = new[] { "A001|Sedan|A001 Sedan|A001 Sedan!", "A002|Pickup truck|A002 Pickup truck|A002 Pickup truck!" };

            Assert.Equal(expected, Run(report, "FromCsv"));
            Assert.Equal(expected, Run(report, "FromJson"));
            Assert.Equal(new[] { "T9|Van|T9 Van|T9 Van!" }, Run(report, "FromTable", args => { asked = args.Name; args.SetData(table); }));
            Assert.Equal("Cars", asked);
        }

        [Fact]
        public void CalculatedFieldsThatReferToEachOtherEndInTheEnginesError()
        {
            var error = Assert.Throws<InvalidOperationException>(() => Run(Load(), "Cycle"));
            Assert.Contains("cyclic", error.Message);
        }
    }
}
