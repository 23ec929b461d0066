using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using NPOI.SS.UserModel;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report's Excel export: pages.rdlx processed with a DataTable of cars (as ExpofficeTests does) goes through
    /// the Excel rendering extension, created by the name the viewer's export uses, into a stream provider; NPOI reads
    /// the workbook back.
    /// </summary>
    public class ExpxlsTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <param name="title">The page header's value in place of pages.rdlx's "Car list".</param>
        private static IReport Process(int rows, string title = null)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = title == null
                ? new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "pages.rdlx")))
                : PersistenceFilter.DeserializeRoot(new StringReader(File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx"))
                    .Replace("<Value>Car list</Value>", "<Value>" + System.Security.SecurityElement.Escape(title) + "</Value>")), locator);
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static IRenderingExtension Extension() =>
            (IRenderingExtension)Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension", true));

        private static IWorkbook Export(IReport report, NameValueCollection settings, out string extension)
        {
            var streams = new MemoryStreamProvider();
            Extension().Render(report, streams, settings);
            extension = Path.GetExtension(streams.GetPrimaryStream().Uri.ToString());
            using (var stream = streams.GetPrimaryStream().OpenStream())
            {
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                bytes.Position = 0;
                return WorkbookFactory.Create(bytes);
            }
        }

        // The cells of a sheet, row by row, left to right: texts as they read, numbers as numbers.
        private static List<List<object>> Rows(ISheet sheet) =>
            Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Where(c => c.CellType == CellType.Numeric || c.CellType == CellType.String && c.StringCellValue.Length > 0)
                    .Select(c => c.CellType == CellType.Numeric ? (object)c.NumericCellValue : c.StringCellValue).ToList())
                .Where(cells => cells.Count > 0).ToList();

        [Theory]
        [InlineData("Xls", ".xls")]
        [InlineData("Xlsx", ".xlsx")]
        public void ExcelRenderingExtension_PutsEachTableRowIntoOneSheetRow(string format, string expectedExtension)
        {
            var book = Export(Process(12), new NameValueCollection { ["FileFormat"] = format, ["SheetMode"] = "SingleSheet" }, out var extension);

            Assert.Equal(expectedExtension, extension);
            Assert.Equal(1, book.NumberOfSheets);
            var rows = Rows(book.GetSheetAt(0));
            // The page header repeats on every page stacked on the sheet; each car's name stands left of its price.
            Assert.Equal("Car list", rows[0][0]);
            Assert.Equal(new object[] { "Total 1560" }, rows[1]);
            var cars = rows.Where(r => r[0] is string s && s.StartsWith("Car") && s != "Car list").ToList();
            Assert.Equal(Enumerable.Range(1, 12).Select(i => new object[] { "Car" + i, i * 10.0 }), cars.Select(r => r.ToArray()));
            Assert.True(rows.Count(r => "Car list".Equals(r[0])) > 1);
        }

        [Fact]
        public void ExcelRenderingExtension_PagePerSheetStartsASheetForEachPage()
        {
            var book = Export(Process(12), new NameValueCollection { ["FileFormat"] = "Xls", ["SheetMode"] = "PagePerSheet" }, out _);

            Assert.True(book.NumberOfSheets > 1);
            var first = Rows(book.GetSheetAt(0)).SelectMany(r => r).ToList();
            Assert.Contains("Car1", first);
            Assert.DoesNotContain("Car12", first);
            Assert.Contains("Car12", Rows(book.GetSheetAt(book.NumberOfSheets - 1)).SelectMany(r => r));
        }

        /// <summary>
        /// A page header with the total page count, a page a sheet: each sheet reads its page number of the total (the
        /// first sheet, written before the layout had counted the pages, read "Sheet 1 / ?").
        /// </summary>
        [Theory]
        [InlineData("Xls")]
        [InlineData("Xlsx")]
        public void ExcelRenderingExtension_WritesTheTotalPageCountOnEverySheet(string format)
        {
            var book = Export(Process(12, "=\"Sheet \" & Globals!PageNumber & \" / \" & Globals!TotalPages"),
                new NameValueCollection { ["FileFormat"] = format, ["SheetMode"] = "PagePerSheet" }, out _);

            Assert.Equal(3, book.NumberOfSheets);
            Assert.Equal(new object[] { "Sheet 1 / 3", "Sheet 2 / 3", "Sheet 3 / 3" }, Enumerable.Range(0, 3).Select(i => Rows(book.GetSheetAt(i))[0][0]));
        }

        [Fact]
        public void ExcelRenderingExtension_EncryptsTheXlsxWithTheSettingsPassword()
        {
            var extension = Extension();
            var settings = ((IConfigurable)extension).GetSupportedSettings(false);
            var security = settings.GetType().GetProperty("Security").GetValue(settings);
            security.GetType().GetProperty("Password").SetValue(security, "secret");
            var streams = new MemoryStreamProvider();
            // The viewer's export hands the settings back as names and values.
            extension.Render(Process(2), streams, settings.GetSettings());
            var bytes = new MemoryStream();
            using (var stream = streams.GetPrimaryStream().OpenStream())
                stream.CopyTo(bytes);

            Assert.ThrowsAny<Exception>(() => WorkbookFactory.Create(new MemoryStream(bytes.ToArray())));
            var package = new NPOI.POIFS.FileSystem.POIFSFileSystem(new MemoryStream(bytes.ToArray()));
            var decryptor = NPOI.POIFS.Crypt.Decryptor.GetInstance(new NPOI.POIFS.Crypt.EncryptionInfo(package));
            Assert.False(decryptor.VerifyPassword("wrong"));
            Assert.True(decryptor.VerifyPassword("secret"));
            var rows = Rows(new NPOI.XSSF.UserModel.XSSFWorkbook(decryptor.GetDataStream(package)).GetSheetAt(0));
            Assert.Contains(rows, r => r.SequenceEqual(new object[] { "Car2", 20.0 }));
        }

        [Fact]
        public void ExcelRenderingExtension_GivesXlsxColumnsTheTableColumnsWidths()
        {
            var sheet = Export(Process(2), new NameValueCollection { ["FileFormat"] = "Xlsx" }, out _).GetSheetAt(0);

            // pages.rdlx's columns are 2in and 1in: 192 and 96 pixels at 7.4 pixels a character, in 1/256 of a character.
            Assert.InRange(sheet.GetColumnWidth(0), 6500, 6800);
            Assert.InRange(sheet.GetColumnWidth(1), 3250, 3400);
        }

        [Theory]
        [InlineData("", "cannot be empty")]
        [InlineData("Cars[1]", "should not contain")]
        public void ExcelRenderingExtension_RefusesAWrongSheetNameWithAReportError(string sheetName, string message)
        {
            var streams = new MemoryStreamProvider();
            var error = Assert.Throws<ReportException>(() => Extension().Render(Process(1), streams, new NameValueCollection { ["SheetName"] = sheetName }));

            Assert.Contains("SheetName", error.Message);
            Assert.Contains(message, error.Message);
        }
    }
}
