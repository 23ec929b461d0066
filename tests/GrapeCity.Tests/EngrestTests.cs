using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using UglyToad.PdfPig;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The rest of the engine's jobs as a caller runs them: PageReport saves a loaded RDLX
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

        /// <summary>
        /// A CSV data set's empty CommandText goes through the RDLX-JSON copy: loaded again, the copy renders what the
        /// RDLX renders (its query text read back null, and the report-wide count over the data set ended the render in
        /// a NullReferenceException). The render begins behind the licence check, in PageDocument.GetRenderableReport, as
        /// ViewwinTests does.
        /// </summary>
        [Fact]
        public void PageReport_RdlxJsonCopyOfACsvDataSetRendersAsTheRdlx()
        {
            var report = new PageReport(new StringReader(File.ReadAllText(DataFile("webclassic-csv.rdlx")).Replace("<Table Name=",
                "<Textbox Name=\"CountBox\"><Value>=\"Cars: \" &amp; Count(Fields!Model.Value, \"FromCsv\")</Value><Top>0.5in</Top><Width>2in</Width><Height>0.25in</Height></Textbox><Table Name=")));
            // Both copies beside cars.csv, which the data source names by a relative path.
            var name = DataFile("EngrestTests-" + Guid.NewGuid().ToString("N"));
            try
            {
                report.Save(new FileInfo(name + ".rdlx"));
                report.Save(new FileInfo(name + ".rdlx-json"));

                var text = PdfText(name + ".rdlx");
                Assert.Contains("Cars: 2", text);
                Assert.Equal(text, PdfText(name + ".rdlx-json"));
            }
            finally
            {
                File.Delete(name + ".rdlx");
                File.Delete(name + ".rdlx-json");
            }
        }

        /// <summary>
        /// An instance of a class the report declares (Classes, instance name Notes) is found from an expression as
        /// Code.notes: names in expressions are not case-sensitive.
        /// </summary>
        [Fact]
        public void PageReport_FindsAClassInstanceWhateverTheCaseOfItsName()
        {
            // Beside cars.csv, which the data source names by a relative path.
            var name = DataFile("EngrestTests-" + Guid.NewGuid().ToString("N") + ".rdlx");
            File.WriteAllText(name, File.ReadAllText(DataFile("cars.rdlx"))
                .Replace("<Body>", "<Classes><Class><ClassName>System.Text.StringBuilder</ClassName><InstanceName>Notes</InstanceName></Class></Classes><Body>")
                .Replace("<Value>=Fields!Price.Value * 2</Value>", "<Value>=\"Capacity \" &amp; Code.notes.Capacity</Value>"));
            try
            {
                Assert.Contains("Capacity 16", PdfText(name));
            }
            finally
            {
                File.Delete(name);
            }
        }

        private static string PdfText(string file)
        {
            var document = new PageDocument(new PageReport(new FileInfo(file)));
            var report = (IReport)typeof(PageDocument).GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null)
                .Invoke(document, new object[] { false, false });
            var streams = new MemoryStreamProvider();
            ((IRenderingExtension)Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension", true)))
                .Render(report, streams, new NameValueCollection());
            var bytes = new MemoryStream();
            using (var stream = streams.GetPrimaryStream().OpenStream()) { stream.Position = 0; stream.CopyTo(bytes); }
            using (var pdf = PdfDocument.Open(bytes.ToArray()))
                return string.Concat(pdf.GetPages().Select(p => p.Text));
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
        public void ReportCombiner_TakesTheFirstReportsPageBehindAPageBreak()
        {
            var child = new PageReport(new FileInfo(DataFile("cars.rdlx")));
            child.Report.PageWidth = "11in";
            var combiner = new ReportCombiner { Mode = CombineMode.SubReports };
            combiner.AddReport(child, new LocationOptions { PageBreakBefore = true });

            var report = combiner.BuildReport().Report;

            Assert.Equal("11in", report.PageWidth.ToString());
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
