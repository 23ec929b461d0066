using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The Excel data export: pages.rdlx processed with a DataTable of cars (as ExpofficeTests does) goes through the
    /// data export's rendering extension, created by the name the viewer's export uses, to .xlsx read back by NPOI and
    /// to CSV files read as text.
    /// </summary>
    public class XlsdataTests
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

        private static MemoryStreamProvider Export(IReport report, NameValueCollection settings)
        {
            var extension = (IRenderingExtension)Activator.CreateInstance(
                typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice", true));
            var streams = new MemoryStreamProvider();
            extension.Render(report, streams, settings);
            return streams;
        }

        private static MemoryStream Bytes(StreamInfo info)
        {
            var bytes = new MemoryStream();
            using (var stream = info.OpenStream())
            {
                stream.Position = 0;
                stream.CopyTo(bytes);
            }
            bytes.Position = 0;
            return bytes;
        }

        // The cells of a sheet, row by row: texts as they read, numbers as numbers.
        private static List<List<object>> Rows(ISheet sheet) =>
            Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Select(c => c.CellType == CellType.Numeric ? (object)c.NumericCellValue : c.StringCellValue).ToList())
                .ToList();

        [Fact]
        public void Xlsx_PutsTheReportFieldsAndEachTableOnTheirOwnSheet()
        {
            var streams = Export(Process(3), new NameValueCollection());

            Assert.EndsWith(".xlsx", streams.GetPrimaryStream().Uri.ToString());
            var book = WorkbookFactory.Create(Bytes(streams.GetPrimaryStream()));
            Assert.Equal(2, book.NumberOfSheets);
            // Unlicensed: the evaluation message stands in the row after each sheet's last record (the report's position).
            var fields = Rows(book.GetSheetAt(0));
            Assert.Equal(new object[] { "Total" }, fields[0]);
            Assert.Equal(new object[] { "Total 120" }, fields[1]);
            Assert.Contains("Evaluation", (string)fields[2][0]);
            var table = book.GetSheetAt(1);
            Assert.Equal("CarTable", table.SheetName);
            var rows = Rows(table);
            Assert.Equal(new object[] { "MakeCell", "PriceCell" }, rows[0]);
            Assert.Equal(new[] { new object[] { "Car1", 10.0 }, new object[] { "Car2", 20.0 }, new object[] { "Car3", 30.0 } }, rows.Skip(1).Take(3).Select(r => r.ToArray()));
            Assert.Contains("Evaluation", (string)rows[4][0]);
            Assert.Equal(5, rows.Count);
        }

        [Fact]
        public void Xlsx_WithAPasswordOpensOnlyWithIt()
        {
            var streams = Export(Process(2), new NameValueCollection { ["Password"] = "secret" });

            var file = new POIFSFileSystem(Bytes(streams.GetPrimaryStream()));
            var decryptor = Decryptor.GetInstance(new EncryptionInfo(file));
            Assert.False(decryptor.VerifyPassword("wrong"));
            Assert.True(decryptor.VerifyPassword("secret"));
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook(decryptor.GetDataStream(file));
            Assert.Equal("Car2", Rows(book.GetSheetAt(1))[2][0]);
        }

        [Fact]
        public void Csv_WritesAFileForEachTableWithTheGivenDelimiter()
        {
            var streams = Export(Process(2), new NameValueCollection { ["FileFormat"] = "Csv", ["ColumnsDelimiter"] = ";" });

            var files = streams.GetSecondaryStreams().Select(s => Encoding.UTF8.GetString(Bytes(s).ToArray()).TrimStart('\uFEFF')).ToList();
            Assert.Equal(new[] { "Total\r\nTotal 60", "MakeCell;PriceCell\r\nCar1;10\r\nCar2;20" }, files);
        }
    }
}
