using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report class (issue 12 job 1 and job 4): PageReport loads an RDLX file through its
    /// own constructor, and a file that is no report ends in the library's ReportException.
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
        public void NonReportFileEndsInReportException()
        {
            Assert.Throws<ReportException>(() => new PageReport(new FileInfo(DataFile("notareport.rdlx"))));
        }
    }
}
