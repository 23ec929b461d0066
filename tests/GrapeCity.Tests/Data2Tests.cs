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
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Xunit;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using Record = GrapeCity.Enterprise.Data.DataEngine.Record;
using EngineLocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report's data sets run as the engine runs them: the definition is loaded by PersistenceFilter, and the
    /// engine's data entry (EngineDataProcessor, RecordSetFactory's command builder, the providers factory's
    /// CreateCommand: factory and adapter from the registry, the report's folder, LocateDataSource for a DataTable as
    /// program 080 hands it in) opens each data set's data source; the engine's RecordsAdapter reads the rows into
    /// records by the data set's fields (data fields renamed, calculated fields evaluated, one calculated field
    /// inlined into another).
    /// </summary>
    public class Data2Tests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static Report Load()
        {
            var file = Path.Combine(DataFolder, "datasets.rdlx");
            return new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar))).DeserializeRoot(new FileInfo(file));
        }

        /// <summary>
        /// The engine's data entry (internal) as the parameters manager and the slicers call it: EngineDataProcessor's
        /// record set function over the report with a DataTreeBuilderConfig as PageDocument makes it (the configured
        /// providers and LocateDataSource); its command builder opens the data source's provider, and RecordsAdapter
        /// reads the rows.
        /// </summary>
        internal static Func<IDataSet, IEnumerable<Record>> RecordSetFn(Report report, DataTreeBuilderConfig config)
        {
            var create = typeof(EngineDataProcessor).GetMethod("CreateGetRecordSetFn", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(Report), typeof(ResourceLocator), typeof(DataTreeBuilderConfig) }, null);
            return (Func<IDataSet, IEnumerable<Record>>)create.Invoke(null, new object[] { report, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)), config });
        }

        private static string[] Run(Report report, string dataSetName, Func<EngineLocateDataSourceArgs, object> locateDataSource = null)
        {
            var dataSet = report.DataSets.Cast<DataSet>().Single(d => d.Name == dataSetName);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = locateDataSource };
            var records = RecordSetFn(report, config)(dataSet);
            return records.Select(r => string.Join("|", dataSet.Fields.Cast<Field>().Select(f => r[f.Name].ToObject()))).ToArray();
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
            Assert.Equal(new[] { "T9|Van|T9 Van|T9 Van!" }, Run(report, "FromTable", args => { asked = args.Name; return table; }));
            Assert.Equal("Cars", asked);
        }

        [Fact]
        public void AFilterOnALocatedTableDoesNotStayForTheNextQuery()
        {
            var report = Load();
            var table = new DataTable();
            table.Columns.Add("model");
            table.Columns.Add("type");
            table.Rows.Add("T9", "Van");
            table.Rows.Add("S1", "Sedan");
            var dataSet = report.DataSets.Cast<DataSet>().Single(d => d.Name == "FromTable");

            dataSet.Query.CommandText = "Cars[filter=type='Van']";
            Assert.Equal(new[] { "T9|Van|T9 Van|T9 Van!" }, Run(report, "FromTable", args => table));
            dataSet.Query.CommandText = "Cars";
            Assert.Equal(new[] { "T9|Van|T9 Van|T9 Van!", "S1|Sedan|S1 Sedan|S1 Sedan!" }, Run(report, "FromTable", args => table));
        }

        [Fact]
        public void WithNoProvidersHandedInTheEnginesDefaultRegistryOpensTheDataSource()
        {
            var report = Load();
            var dataSet = report.DataSets.Cast<DataSet>().Single(d => d.Name == "FromCsv");
            Assert.Equal(new[] { "A001", "A002" }, RecordSetFn(report, new DataTreeBuilderConfig())(dataSet).Select(r => r["Model"].ToObject()));
        }

        [Fact]
        public void DataSourcesThatCannotBeOpenedEndInTheEnginesError()
        {
            var report = Load();
            report.DataSources.Cast<DataSource>().Single(d => d.Name == "CsvCars").ConnectionProperties.DataProvider = "NOSUCH";
            var error = Assert.Throws<DataProcessingException>(() => Run(report, "FromCsv"));
            Assert.Equal(DataProcessingException.ErrorCodes.DataProviderNotFound, error.ErrorCode);
            Assert.Equal("Data provider 'NOSUCH' not found.", error.Message);

            report.DataSources.Cast<DataSource>().Single(d => d.Name == "JsonCars").ConnectionProperties.ConnectString = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("=\"jsondoc=\" & ");
            error = Assert.Throws<DataProcessingException>(() => Run(report, "FromJson"));
            Assert.Equal(DataProcessingException.ErrorCodes.InvalidConnectionStringExpression, error.ErrorCode);
            Assert.Equal("JsonCars", error.Data["DataSourceName"]);
        }

        [Fact]
        public void CalculatedFieldsThatReferToEachOtherEndInTheEnginesError()
        {
            var error = Assert.Throws<InvalidOperationException>(() => Run(Load(), "Cycle"));
            Assert.Contains("cyclic", error.Message);
        }
    }
}
