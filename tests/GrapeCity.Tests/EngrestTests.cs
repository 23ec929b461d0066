using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The rest of the engine's jobs (issues 12 and 13) as a caller runs them: PageReport saves a loaded RDLX
    /// definition as RDLX-JSON and loads it again through its own constructor, and ReportCombiner joins two page
    /// reports into one report with a section each.
    /// </summary>
    public class EngrestTests
    {
        private static string DataFile(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        [Fact]
        public void PageReport_SavesRdlxJsonAndLoadsItAgain()
        {
            var copy = Path.Combine(Path.GetTempPath(), "EngrestTests-" + Guid.NewGuid().ToString("N") + ".rdlx-json");
            try
            {
                new PageReport(new FileInfo(DataFile("cars.rdlx"))).Save(new FileInfo(copy));
                Assert.StartsWith("{", File.ReadAllText(copy).TrimStart());

                var report = new PageReport(new FileInfo(copy)).Report;
                var set = report.DataSets.Cast<DataSet>().Single();
                Assert.Equal("CarList", set.Name);
                Assert.Equal(new[] { "Make", "Price" }, set.Fields.Cast<Field>().Select(f => f.Name));
                var items = report.Body.ReportItems.Cast<ReportItem>().ToDictionary(i => i.Name);
                Assert.Equal("=Fields!Price.Value * 2", ((TextBox)items["PriceBox"]).Value.ToString());
                Assert.Equal("CarList", ((Table)items["CarTable"]).DataSetName);
                Assert.Equal("Car list", ((TextBox)report.PageHeader.ReportItems.Cast<ReportItem>().Single()).Value.ToString());
            }
            finally
            {
                File.Delete(copy);
            }
        }

        [Fact]
        public void ReportCombiner_JoinsTwoReportsIntoSections()
        {
            var combiner = new ReportCombiner();
            combiner.AddReport(new PageReport(new FileInfo(DataFile("cars.rdlx"))));
            combiner.AddReport(new PageReport(new FileInfo(DataFile("cars.rdlx"))));

            var report = combiner.BuildReport().Report;

            Assert.Equal(2, report.ReportSections.Count);
            var sets = report.DataSets.Cast<DataSet>().Select(s => s.Name).ToList();
            Assert.Equal(2, sets.Distinct().Count());
            Assert.Contains("CarList", sets);
        }

        [Fact]
        public void ReportCombiner_RefusesAReportWithAMaster()
        {
            var child = new PageReport(new FileInfo(DataFile("cars.rdlx")));
            child.Report.MasterReport = "master.rdlx-master";
            var combiner = new ReportCombiner();
            combiner.AddReport(child);

            Assert.Throws<NotSupportedException>(() => combiner.BuildReport());
        }
    }
}
