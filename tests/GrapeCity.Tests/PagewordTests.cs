using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Export.Word;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;
using Color = System.Drawing.Color;
using PageSize = DocumentFormat.OpenXml.Wordprocessing.PageSize;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report's Word (.docx) export: pages.rdlx processed with a DataTable of cars (as ExpxlsTests does) written by
    /// the Word rendering extension (created by the name the viewer's export uses) as .docx (its Open XML renderer) and as .doc
    /// (Word HTML); DocumentFormat.OpenXml and HtmlAgilityPack read them back.
    /// </summary>
    public class PagewordTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Process(int rows) => Process(Path.Combine(DataFolder, "pages.rdlx"), rows);

        private static IReport Process(string path, int rows)
        {
            var locator = new DefaultResourceLocator(new Uri(Path.GetDirectoryName(path) + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator)
                .DeserializeRoot(new FileInfo(path));
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static IRenderingExtension Extension() =>
            (IRenderingExtension)Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension", true));

        // The export through the rendering extension, as the viewer's export runs it by name; the primary stream's bytes.
        private static MemoryStream Export(IReport report, NameValueCollection settings, out string extension)
        {
            var streams = new MemoryStreamProvider();
            Extension().Render(report, streams, settings);
            extension = Path.GetExtension(streams.GetPrimaryStream().Uri.ToString());
            var bytes = new MemoryStream();
            using (var stream = streams.GetPrimaryStream().OpenStream())
                stream.CopyTo(bytes);
            bytes.Position = 0;
            return bytes;
        }

        [Fact]
        public void Docx_HoldsTheBodyTextsTheTableRowsAndTheRepeatedPageHeader()
        {
            using (var stream = Export(Process(3), new NameValueCollection { ["FileFormat"] = "OOXML" }, out var extension))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                Assert.Equal(".docx", extension);
                Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator().Validate(document));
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
        public void Docx_WritesAGroupedTablesDetailsOnceUnderTheirGroups()
        {
            // The cars table grouped on Price >= 30, with a group footer summing the prices.
            XNamespace rdl = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            var definition = XDocument.Load(Path.Combine(DataFolder, "pages.rdlx"));
            XElement Cell(string value) => new XElement(rdl + "TableCell", new XElement(rdl + "ReportItems", new XElement(rdl + "Textbox",
                new XAttribute("Name", "Footer" + value.Length), new XElement(rdl + "Value", value))));
            definition.Root.Descendants(rdl + "Details").Single().AddBeforeSelf(new XElement(rdl + "TableGroups", new XElement(rdl + "TableGroup",
                new XElement(rdl + "Grouping", new XAttribute("Name", "Dear"), new XElement(rdl + "GroupExpressions", new XElement(rdl + "GroupExpression", "=Fields!Price.Value >= 30"))),
                new XElement(rdl + "Footer", new XElement(rdl + "TableRows", new XElement(rdl + "TableRow", new XElement(rdl + "Height", "0.25in"),
                    new XElement(rdl + "TableCells", Cell("Sum"), Cell("=Sum(Fields!Price.Value)"))))))));
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pageword-" + Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, "grouped.rdlx");
            definition.Save(path);

            using (var stream = Export(Process(path, 5), new NameValueCollection { ["FileFormat"] = "OOXML" }, out _))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                var rows = document.MainDocumentPart.Document.Body.Elements<Table>().Single().Elements<TableRow>()
                    .Select(r => string.Join(" ", r.Elements<TableCell>().Select(c => c.InnerText))).ToArray();
                Assert.Equal(new[] { "Car1 10", "Car2 20", "Sum 30", "Car3 30", "Car4 40", "Car5 50", "Sum 120" }, rows);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Docx_PutsAPictureOfThePageHeaderIntoTheHeaderPart()
        {
            // pages.rdlx with a red 4x4 PNG embedded and shown in the page header below the title.
            XNamespace rdl = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            var definition = XDocument.Load(Path.Combine(DataFolder, "pages.rdlx"));
            byte[] png;
            using (var bitmap = new Bitmap(4, 4))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                bitmap.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            definition.Root.Add(new XElement(rdl + "EmbeddedImages", new XElement(rdl + "EmbeddedImage", new XAttribute("Name", "Dot"),
                new XElement(rdl + "MIMEType", "image/png"), new XElement(rdl + "ImageData", Convert.ToBase64String(png)))));
            definition.Root.Element(rdl + "PageHeader").Element(rdl + "ReportItems").Add(new XElement(rdl + "Image", new XAttribute("Name", "Logo"),
                new XElement(rdl + "Source", "Embedded"), new XElement(rdl + "Value", "Dot"), new XElement(rdl + "Top", "0.25in"),
                new XElement(rdl + "Width", "0.25in"), new XElement(rdl + "Height", "0.25in")));
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pageword-" + Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, "picture.rdlx");
            definition.Save(path);

            using (var stream = Export(Process(path, 1), new NameValueCollection { ["FileFormat"] = "OOXML" }, out _))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                var header = document.MainDocumentPart.HeaderParts.Single();
                var imageData = header.Header.Descendants<DocumentFormat.OpenXml.Vml.ImageData>().Single();
                var image = (ImagePart)header.GetPartById(imageData.RelationshipId);
                Assert.Equal("image/png", image.ContentType);
                using (var data = image.GetStream())
                using (var bitmap = new Bitmap(data))
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(2, 2).ToArgb());
                var shape = (DocumentFormat.OpenXml.Vml.Shape)imageData.Parent;
                Assert.Equal("width:18pt;height:18pt", shape.Style.Value);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Docx_SetsItemsThatStandSideBySideInOneTableRowAtTheirPlaces()
        {
            // The total narrowed to 1.5in with a second text box beside it, 0.5in to its right.
            XNamespace rdl = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            var definition = XDocument.Load(Path.Combine(DataFolder, "pages.rdlx"));
            var items = definition.Root.Element(rdl + "Body").Element(rdl + "ReportItems");
            items.Elements(rdl + "Textbox").Single().Element(rdl + "Width").Value = "1.5in";
            items.Add(new XElement(rdl + "Textbox", new XAttribute("Name", "Side"), new XElement(rdl + "Value", "Beside"),
                new XElement(rdl + "Left", "2in"), new XElement(rdl + "Width", "1in"), new XElement(rdl + "Height", "0.25in")));
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pageword-" + Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, "side.rdlx");
            definition.Save(path);

            using (var stream = Export(Process(path, 1), new NameValueCollection { ["FileFormat"] = "OOXML" }, out _))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                var band = document.MainDocumentPart.Document.Body.Elements<Table>().First();
                Assert.Equal(new[] { "2160", "720", "1440" }, band.GetFirstChild<TableGrid>().Elements<DocumentFormat.OpenXml.Wordprocessing.GridColumn>().Select(c => c.Width.Value));
                Assert.Equal(new[] { "Total 20", "", "Beside" }, band.Elements<TableRow>().Single().Elements<TableCell>().Select(c => c.InnerText));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Docx_WritesTheNoRowsTextOfAnEmptyListGridThatGrowsUp()
        {
            // A list of two rows growing up over the cars, processed with no cars: its no-rows text stands in its place.
            XNamespace rdl = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
            var definition = XDocument.Load(Path.Combine(DataFolder, "pages.rdlx"));
            definition.Root.Element(rdl + "Body").Element(rdl + "ReportItems").Add(new XElement(rdl + "List", new XAttribute("Name", "Grid"),
                new XElement(rdl + "DataSetName", "CarList"), new XElement(rdl + "NoRows", "No cars"), new XElement(rdl + "RowsOrColumnsCount", "2"),
                new XElement(rdl + "GrowDirection", "Up"), new XElement(rdl + "Top", "0.5in"), new XElement(rdl + "Width", "3in"), new XElement(rdl + "Height", "0.5in"),
                new XElement(rdl + "ReportItems", new XElement(rdl + "Textbox", new XAttribute("Name", "MakeItem"), new XElement(rdl + "Value", "=Fields!Make.Value"),
                    new XElement(rdl + "Width", "1in"), new XElement(rdl + "Height", "0.25in")))));
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pageword-" + Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, "grid.rdlx");
            definition.Save(path);

            using (var stream = Export(Process(path, 0), new NameValueCollection { ["FileFormat"] = "OOXML" }, out _))
            using (var document = WordprocessingDocument.Open(stream, false))
                Assert.Contains(document.MainDocumentPart.Document.Body.Descendants<TableCell>(), c => c.InnerText == "No cars");
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Docx_IsEncryptedWithTheSettingsPassword()
        {
            using (var stream = Export(Process(2), new NameValueCollection { ["FileFormat"] = "OOXML", ["Password"] = "secret" }, out _))
            {
                Assert.ThrowsAny<Exception>(() => WordprocessingDocument.Open(new MemoryStream(stream.ToArray()), false));
                var package = new NPOI.POIFS.FileSystem.POIFSFileSystem(new MemoryStream(stream.ToArray()));
                var decryptor = NPOI.POIFS.Crypt.Decryptor.GetInstance(new NPOI.POIFS.Crypt.EncryptionInfo(package));
                Assert.False(decryptor.VerifyPassword("wrong"));
                Assert.True(decryptor.VerifyPassword("secret"));
                // NPOI's stream reads -1 at its end (Stream.CopyTo takes that for a count).
                var docx = new MemoryStream();
                var data = decryptor.GetDataStream(package);
                var buffer = new byte[4096];
                for (int n; (n = data.Read(buffer, 0, buffer.Length)) > 0;)
                    docx.Write(buffer, 0, n);
                docx.Position = 0;
                using (var document = WordprocessingDocument.Open(docx, false))
                    Assert.Contains(document.MainDocumentPart.Document.Body.Descendants<TableCell>(), c => c.InnerText == "Car2");
            }
        }

        [Fact]
        public void Doc_WritesEachLaidOutPageAsASectionWithItsHeaderAndItsRows()
        {
            string html;
            using (var stream = Export(Process(12), new NameValueCollection(), out var extension))
            {
                Assert.Equal(".doc", extension);
                html = new StreamReader(stream).ReadToEnd();
            }
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(html);
            var pages = document.DocumentNode.Descendants("div").Where(d => d.GetAttributeValue("class", "").StartsWith("Section")).ToList();
            Assert.True(pages.Count > 1, "12 rows of 0.25in do not fit one 3in page");
            var texts = pages.Select(p => p.Descendants("div").Select(d => HtmlAgilityPack.HtmlEntity.DeEntitize(d.InnerText)).ToList()).ToList();
            Assert.All(texts, page => Assert.Equal("Car list", page[0]));
            Assert.Equal("Total 1560", texts[0][1]);
            var makes = texts.SelectMany(page => page.Where(t => t.StartsWith("Car") && t != "Car list")).ToList();
            Assert.Equal(Enumerable.Range(1, 12).Select(i => "Car" + i), makes);
            Assert.All(texts.Skip(1), page => Assert.DoesNotContain("Car1", page));
        }

        [Fact]
        public void Export_EndsAMistakeItChecksInItsOwnError()
        {
            // No report: the export's own message from its string table, before any stream is made.
            var streams = new MemoryStreamProvider();
            var noReport = Assert.Throws<ArgumentException>(() => Extension().Render(null, streams, new NameValueCollection()));
            Assert.Equal("report", noReport.ParamName);
            Assert.StartsWith("The report to export must not be null.", noReport.Message);
            Assert.Null(streams.GetPrimaryStream());

            // A resolution of 0 for the .docx: the Open XML renderer's validation refuses it.
            var zeroDpi = Assert.Throws<GrapeCity.ActiveReports.Rendering.Tools.ValidationException>(() =>
                Extension().Render(Process(1), new MemoryStreamProvider(), new NameValueCollection { ["FileFormat"] = "OOXML", ["DpiX"] = "0" }));
            Assert.Equal("'DpiX' must be greater than 0", zeroDpi.Message);
        }
    }
}
