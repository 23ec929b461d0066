using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report class: PageReport loads an RDLX file through its
    /// own constructor, and a file that is no report ends in the library's ReportException; the
    /// validation a run begins with notes overlapping items (an item dropped over another).
    /// </summary>
    public class PagerepTests
    {
        private static string DataFile(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        [Fact]
        public void PageReportLoadsAnRdlxFile()
        {
            var report = new PageReport(new FileInfo(DataFile("cars.rdlx")));

            Assert.Equal("Cars", report.Report.DataSources.Cast<GrapeCity.ActiveReports.PageReportModel.DataSource>().Single().Name);
            Assert.Equal("CarList", report.Report.DataSets.Cast<GrapeCity.ActiveReports.PageReportModel.IDataSet>().Single().Name);
        }

        [Fact]
        public void OverlappingItemsAreReportedAsInformation()
        {
            // The report's run and the designer's task list validate it: an item placed over another is noted, not refused.
            var report = new PageReport(new FileInfo(DataFile("cars.rdlx"))).Report;
            var boxes = report.Body.ReportItems.Cast<GrapeCity.ActiveReports.PageReportModel.ReportItem>().ToDictionary(i => i.Name);
            boxes["PriceBox"].Top = boxes["MakeBox"].Top;
            boxes["PriceBox"].Left = boxes["MakeBox"].Left;
            var validator = GrapeCity.ActiveReports.PageReportModel.Validator.Create(GrapeCity.ActiveReports.PageReportModel.ValidationMode.BeforeProcessing);
            validator.Validate(report);

            var entry = Assert.Single(validator.ValidationEntries, e => e.Owner == boxes["PriceBox"] || e.Owner == boxes["MakeBox"]);
            Assert.Equal(GrapeCity.ActiveReports.PageReportModel.Severity.Information, entry.Severity);
        }

        [Fact]
        public void NonReportFileEndsInReportException()
        {
            Assert.Throws<ReportException>(() => new PageReport(new FileInfo(DataFile("notareport.rdlx"))));
        }
    }
}
