using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GrapeCity.ActiveReports.Imports.Excel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Xunit;
using DefaultResourceLocator = GrapeCity.ActiveReports.DefaultResourceLocator;
using rdl = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The importers as the import program (075) calls them: convert, then save through PersistenceFilter; the
    /// written report is read back through the library.
    /// </summary>
    public class ImportsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ImportsTests-" + Guid.NewGuid().ToString("N"));

        public ImportsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private static PersistenceFilter Filter(string file) =>
            new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(Path.GetDirectoryName(file) + Path.DirectorySeparatorChar)));

        /// <summary>Sheet "Sales": A1 "Title" bold over the merged A1:B1, A2 "Apples" (inline), B2 3, B3 =B2*2 (6).</summary>
        internal static void WriteWorkbook(string path)
        {
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var strings = workbook.AddNewPart<SharedStringTablePart>();
                strings.SharedStringTable = new SharedStringTable(new SharedStringItem(new Text("Title")));
                var styles = workbook.AddNewPart<WorkbookStylesPart>();
                styles.Stylesheet = new Stylesheet(
                    new Fonts(new Font(), new Font(new Bold())),
                    new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })),
                    new Borders(new Border()),
                    new CellFormats(new CellFormat(), new CellFormat { FontId = 1, ApplyFont = true }));
                var sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(
                    new SheetData(
                        new Row(new Cell { CellReference = "A1", DataType = CellValues.SharedString, StyleIndex = 1, CellValue = new CellValue("0") }) { RowIndex = 1 },
                        new Row(new Cell { CellReference = "A2", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("Apples")) },
                            new Cell { CellReference = "B2", CellValue = new CellValue("3") }) { RowIndex = 2 },
                        new Row(new Cell { CellReference = "B3", CellFormula = new CellFormula("B2*2"), CellValue = new CellValue("6") }) { RowIndex = 3 }),
                    new MergeCells(new MergeCell { Reference = "A1:B1" }));
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Name = "Sales", SheetId = 1, Id = workbook.GetIdOfPart(sheet) }));
            }
        }

        [Fact]
        public void ExcelWorkbookImportsToPageReportTable()
        {
            var xlsx = new FileInfo(Path.Combine(_dir, "book.xlsx"));
            WriteWorkbook(xlsx.FullName);
            Assert.Equal(new[] { "Sales" }, ExcelConverter.GetSheets(xlsx));

            var converted = ExcelConverter.ConvertToPage(xlsx, ExcelConverter.GetSheets(xlsx), false, false).Single();
            var file = Path.Combine(_dir, converted.Key + ".rdlx");
            new PersistenceFilter(ReportComponentFactory.Instance, converted.Value, new DefaultResourceLocator()).SerializeRoot(converted.Value, new FileInfo(file));

            var report = Filter(file).DeserializeRoot(new FileInfo(file));
            var page = Assert.IsType<rdl.FixedPage>(report.Body.ReportItems.Cast<rdl.ReportItem>().Single());
            var table = Assert.IsType<rdl.Table>(page.Pages[0].ReportItems.Cast<rdl.ReportItem>().Single());
            Assert.Equal(2, table.TableColumns.Count);
            var rows = table.Header.TableRows.Cast<rdl.TableRow>().Select(r => r.TableCells.Cast<rdl.TableCell>().ToList()).ToList();
            rdl.TextBox Box(rdl.TableCell cell) => (rdl.TextBox)cell.ReportItems.Cast<rdl.ReportItem>().Single();

            Assert.Equal(new[] { 1, 2, 2 }, rows.Select(r => r.Count));
            Assert.Equal(2, rows[0][0].ColSpan);
            Assert.Equal("Title", Box(rows[0][0]).Value.ToString());
            Assert.Equal("Bold", Box(rows[0][0]).Style.FontWeight.ToString());
            Assert.Equal(new[] { "Apples", "3" }, rows[1].Select(c => Box(c).Value.ToString()));
            Assert.Equal("6", Box(rows[2][1]).Value.ToString());
            Assert.NotEqual("Bold", Box(rows[1][0]).Style.FontWeight.ToString());
        }

        [Fact]
        public void MissingOrWrongExcelSourceEndsInTheConvertersOwnErrors()
        {
            var missing = new FileInfo(Path.Combine(_dir, "missing.xlsx"));
            Assert.Throws<FileNotFoundException>(() => ExcelConverter.ConvertToRdl(missing, null, false, false));
            var notAWorkbook = new FileInfo(Path.Combine(_dir, "notes.xlsx"));
            File.WriteAllText(notAWorkbook.FullName, "not a workbook");
            Assert.Throws<ExcelImportException>(() => ExcelConverter.GetSheets(notAWorkbook));
        }
    }
}
