using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Export.Word;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;
using PageSize = DocumentFormat.OpenXml.Wordprocessing.PageSize;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report's Word (.docx) export: pages.rdlx processed with a DataTable of cars (as ExpxlsTests does) written by
    /// the Open XML renderer; DocumentFormat.OpenXml reads the package back.
    /// </summary>
    public class PagewordTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Process(int rows)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator)
                .DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "pages.rdlx")));
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static MemoryStream Export(IReport report, WordExportSettings settings)
        {
            var stream = new MemoryStream();
            DocxRenderer.Render(report, stream, settings, new DocRenderersFactory());
            return stream;
        }

        [Fact]
        public void Docx_HoldsTheBodyTextsTheTableRowsAndTheRepeatedPageHeader()
        {
            using (var stream = Export(Process(3), new WordExportSettings()))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                var body = document.MainDocumentPart.Document.Body;
                Assert.Contains(body.Elements<Paragraph>(), p => p.InnerText == "Total 120");
                var rows = body.Elements<Table>().Single().Elements<TableRow>()
                    .Select(r => r.Elements<TableCell>().Select(c => c.InnerText).ToArray()).ToArray();
                Assert.Equal(new[] { new[] { "Car1", "10" }, new[] { "Car2", "20" }, new[] { "Car3", "30" } }, rows);

                // One Word section for the report's page: its size (4in x 3in), and the page header as the section's
                // default header, which Word repeats on every page; the body starts below it.
                var section = body.Elements<SectionProperties>().Single();
                var size = section.GetFirstChild<PageSize>();
                Assert.Equal(new uint[] { 5760, 4320 }, new[] { size.Width.Value, size.Height.Value });
                Assert.Equal(720 + 720, section.GetFirstChild<PageMargin>().Top.Value);
                var reference = section.Elements<HeaderReference>().Single();
                Assert.Equal(HeaderFooterValues.Default, reference.Type.Value);
                var header = (HeaderPart)document.MainDocumentPart.GetPartById(reference.Id);
                Assert.StartsWith("Car list", header.Header.InnerText);
            }
        }

        [Fact]
        public void Docx_RefusesAResolutionOfZeroBeforeWritingAnything()
        {
            var stream = new MemoryStream();
            var error = Assert.Throws<GrapeCity.ActiveReports.Rendering.Tools.ValidationException>(() =>
                DocxRenderer.Render(Process(1), stream, new WordExportSettings { DpiX = 0 }, new DocRenderersFactory()));
            Assert.Equal("'DpiX' must be greater than 0", error.Message);
            Assert.Equal(0, stream.Length);
        }
    }
}
