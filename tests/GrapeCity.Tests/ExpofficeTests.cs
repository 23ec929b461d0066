using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The office and data exports of a page report: the report is processed with its data by ReportProcessor (as the
    /// page document does) and handed to an export's rendering extension, which writes to a stream provider; the output
    /// is read back by plain readers.
    /// </summary>
    public class ExpofficeTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Process(int rows, Func<int, string> make = null)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator)
                .DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "pages.rdlx")));
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add(make?.Invoke(i) ?? "Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static string Render(IRenderingExtension extension, IReport report, NameValueCollection settings = null)
        {
            var streams = new MemoryStreamProvider();
            extension.Render(report, streams, settings ?? new NameValueCollection());
            using (var reader = new StreamReader(streams.GetPrimaryStream().OpenStream()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void Csv_WritesTheReportFieldsThenTheTableRows()
        {
            var lines = Render(new CsvRenderingExtension(), Process(3)).Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal(new[] { "Total", "Total 120", "MakeCell,PriceCell", "Car1,10", "Car2,20", "Car3,30" }, lines);
        }

        [Fact]
        public void Json_WritesTheTableDetailsAsObjects()
        {
            var json = Render(new JsonRenderingExtension(), Process(2));

            var compact = string.Concat(json.Where(c => !char.IsWhiteSpace(c)));
            Assert.Equal("{Total:\"Total60\",CarTable:{Detail_Collection:[{MakeCell:\"Car1\",PriceCell:10},{MakeCell:\"Car2\",PriceCell:20}]}}", compact);
        }

        [Fact]
        public void Xml_WritesTheTableDetailsWithTheirValues()
        {
            var xml = XDocument.Parse(Render(new XmlRenderingExtension(), Process(3)));

            Assert.Equal("Total 120", (string)xml.Root.Attribute("Total"));
            var details = xml.Root.Element("CarTable").Element("Detail_Collection").Elements("Detail").ToList();
            Assert.Equal(new[] { "Car1", "Car2", "Car3" }, details.Select(d => (string)d.Attribute("MakeCell")));
            Assert.Equal(new[] { "10", "20", "30" }, details.Select(d => (string)d.Attribute("PriceCell")));
        }

        [Fact]
        public void Csv_QuotesAValueHoldingABareLineFeed()
        {
            var csv = Render(new CsvRenderingExtension(), Process(1, i => "Car\n" + i));

            Assert.EndsWith("MakeCell,PriceCell\r\n\"Car\n1\",10", csv);
        }

        [Fact]
        public void Xml_WritesAControlCharacterAsACharacterReference_AlsoThroughAStylesheet()
        {
            var identity = Path.Combine(Path.GetTempPath(), "identity-" + Guid.NewGuid() + ".xslt");
            File.WriteAllText(identity, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>"
                + "<xsl:template match='@*|node()'><xsl:copy><xsl:apply-templates select='@*|node()'/></xsl:copy></xsl:template></xsl:stylesheet>");
            try
            {
                Assert.Contains("MakeCell=\"Car&#x1;1\"", Render(new XmlRenderingExtension(), Process(1, i => "Car\u0001" + i)));
                Assert.Contains("MakeCell=\"Car&#x1;1\"", Render(new XmlRenderingExtension(), Process(1, i => "Car\u0001" + i), new NameValueCollection { { "XslStylesheet", identity } }));
            }
            finally
            {
                File.Delete(identity);
            }
        }

        [Fact]
        public void Csv_WithoutARowsDelimiter_IsRefusedBeforeAnyOutput()
        {
            var streams = new MemoryStreamProvider();

            Assert.Throws<ArgumentOutOfRangeException>(() => new CsvRenderingExtension().Render(Process(1), streams, new NameValueCollection { { "RowsDelimiter", "" } }));
            Assert.Null(streams.GetPrimaryStream());
        }

        [Fact]
        public void Txt_LaysThePageOutOnItsCharacterGrid()
        {
            var lines = Render(new TxtRenderingExtension(), Process(2)).Split('\n');

            // 257-twip rows: the body starts 0.5in (3 rows) below the header. 120-twip columns: the price column starts at 2in (column 24) and its numbers stand right in its 12 columns.
            Assert.Equal(new[] { "Car list", "", "", "Total 60", "Car1" + new string(' ', 30) + "10", "Car2" + new string(' ', 30) + "20", "" }, lines);
        }

        [Fact]
        public void SectionText_AQuoteInAValueIsDoubledInsideTheValuesQuotes()
        {
            var output = new MemoryStream();

            new GrapeCity.ActiveReports.Export.Xml.Section.TextExport().Export(RunSectionReport("Car \"used\"").Document, output);

            Assert.Equal("\"Car \"\"used\"\"\",20", Encoding.ASCII.GetString(output.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None)[1]);
        }

        private static SectionReport RunSectionReport(string secondName = "Car, used")
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Price");
            table.Rows.Add("Car1", "10");
            table.Rows.Add(secondName, "20");
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform, DataSource = table };
            var detail = (GrapeCity.ActiveReports.SectionReportModel.Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtName", DataField = "Name", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.25f) });
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtPrice", DataField = "Price", Location = new System.Drawing.PointF(2.5f, 0), Size = new System.Drawing.SizeF(1, 0.25f) });
            // The section loop's own licence check stays in force; the run begins behind it (as SecloopTests).
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report;
        }

        [Fact]
        public void SectionText_WritesEachRowsTextBoxesAsOneDelimitedLine()
        {
            var report = RunSectionReport();
            var output = new MemoryStream();

            new GrapeCity.ActiveReports.Export.Xml.Section.TextExport().Export(report.Document, output);
            var lines = Encoding.ASCII.GetString(output.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);

            // A value holding the delimiter is enclosed in the quotation symbol; the unlicensed run's page ends with the
            // evaluation notice.
            Assert.Equal(new[] { "Car1,10", "\"Car, used\",20" }, lines.Take(2));
            Assert.Contains("evaluation", lines[2]);
        }

        [Fact]
        public void SectionText_AnEmptyFilePath_IsRefusedWithItsOwnMessage()
        {
            var error = Assert.Throws<ArgumentException>(() => new GrapeCity.ActiveReports.Export.Xml.Section.TextExport().Export(new GrapeCity.ActiveReports.Document.SectionDocument(), string.Empty));

            Assert.Equal("filePath", error.ParamName);
            Assert.StartsWith("The argument cannot be empty.", error.Message);
        }
    
        [Theory]
        [InlineData(GrapeCity.SpreadBuilder.FileFormat.Xls97Plus)]
        [InlineData(GrapeCity.SpreadBuilder.FileFormat.Xlsx)]
        public void SectionExcel_PutsEachRowsTextBoxesIntoCellsOfOneRow(GrapeCity.SpreadBuilder.FileFormat format)
        {
            var report = RunSectionReport();
            var output = new MemoryStream();

            new GrapeCity.ActiveReports.Export.Excel.Section.XlsExport { FileFormat = format }.Export(report.Document, output);
            output.Position = 0;
            var sheet = NPOI.SS.UserModel.WorkbookFactory.Create(output).GetSheetAt(0);
            var rows = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Where(c => c.CellType == NPOI.SS.UserModel.CellType.String && c.StringCellValue.Trim().Length > 0).ToList())
                .Where(cells => cells.Count > 0).ToList();

            // Each detail row's two text boxes stand in one sheet row, the name left of the price; the unlicensed
            // run's evaluation notice comes last.
            Assert.Equal(new[] { "Car1", "10" }, rows[0].Select(c => c.StringCellValue));
            Assert.Equal(new[] { "Car, used", "20" }, rows[1].Select(c => c.StringCellValue));
            Assert.Equal(rows[0][1].ColumnIndex, rows[1][1].ColumnIndex);
            Assert.Contains("evaluation", rows.Last().Last().StringCellValue);
        }

        [Fact]
        public void SectionExcel_PlacesAShapeAsAPictureOnTheSheet()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (GrapeCity.ActiveReports.SectionReportModel.Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.Shape { Name = "shp", Location = new System.Drawing.PointF(1, 0), Size = new System.Drawing.SizeF(1, 0.3f) });
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            var output = new MemoryStream();

            new GrapeCity.ActiveReports.Export.Excel.Section.XlsExport { FileFormat = GrapeCity.SpreadBuilder.FileFormat.Xlsx }.Export(report.Document, output);
            output.Position = 0;

            // The shape is drawn as SVG; the export rasterises it and anchors the PNG at the shape's cell.
            var picture = Assert.Single(NPOI.SS.UserModel.WorkbookFactory.Create(output).GetAllPictures().Cast<NPOI.SS.UserModel.IPictureData>());
            Assert.Equal("png", picture.SuggestFileExtension());
        }

        [Fact]
        public void SectionExcel_AnEmptyFilePath_IsRefused()
        {
            var error = Assert.Throws<ArgumentException>(() => new GrapeCity.ActiveReports.Export.Excel.Section.XlsExport().Export(new GrapeCity.ActiveReports.Document.SectionDocument(), string.Empty));

            Assert.Equal("filePath", error.Message);
        }
    }
}
