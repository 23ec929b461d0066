using System;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Export.Excel.Page;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The exports' lowest layers, each output read back by an independent reader.
    /// </summary>
    public class ExpcoreTests
    {
        private static readonly Assembly Library = typeof(FileFormat).Assembly;

        private static object Call(object target, string name, params object[] args)
            => target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);

        // The page export's workbook (057 Records: ExcelWorkbook over its blank template, ExcelWorksheet, CellRange2).
        // A right-to-left workbook gives each new sheet its view (WINDOW2); a left-to-right sheet gets it from the
        // export layer above when it sets the sheet's window.
        private static object NewWorkbook()
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Core.Export.Excel.Page.Records.ExcelWorkbook", true);
            return Activator.CreateInstance(type, FileFormat.Xls, true, "Sheet", true);
        }

        private static ISheet SaveAndRead(object workbook, string sheetName)
        {
            var stream = new MemoryStream();
            Call(workbook, "SaveToStream", stream, new Uri("report.xls", UriKind.Relative));
            return new HSSFWorkbook(new MemoryStream(stream.ToArray())).GetSheet(sheetName);
        }

        [Fact]
        public void ExcelWorkbook_WritesCellValuesThatNpoiReadsBack()
        {
            var workbook = NewWorkbook();
            var sheet = Call(workbook, "AddWorksheet", "Totals", 0);
            Call(Call(sheet, "AddRange", 1, 1, 1, 1), "SetValue", "Region");
            Call(Call(sheet, "AddRange", 2, 1, 2, 1), "SetValue", 42.5);

            var read = SaveAndRead(workbook, "Totals");
            Assert.NotNull(read);
            Assert.True(read.IsRightToLeft);
            Assert.Equal("Region", read.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(42.5, read.GetRow(1).GetCell(1).NumericCellValue);
        }

        [Fact]
        public void ExcelWorkbook_MergesARangeOnceAndKeepsACellsNumberFormat()
        {
            var workbook = NewWorkbook();
            var sheet = Call(workbook, "AddWorksheet", "Totals", 0);
            var title = Call(sheet, "AddRange", 1, 1, 1, 3);
            Call(title, "SetValue", "Quarter");
            Call(title, "Merge");
            Call(title, "Merge");
            var amount = Call(sheet, "AddRange", 2, 1, 1, 1);
            Call(amount, "SetValue", 1234.5);
            Call(amount, "SetNumberFormat", "0.00");

            var read = SaveAndRead(workbook, "Totals");
            Assert.Equal(1, read.NumMergedRegions);
            Assert.Equal("A1:C1", read.GetMergedRegion(0).FormatAsString());
            Assert.Equal("Quarter", read.GetRow(0).GetCell(0).StringCellValue);
            var cell = read.GetRow(1).GetCell(0);
            Assert.Equal(1234.5, cell.NumericCellValue);
            Assert.Equal("0.00", cell.CellStyle.GetDataFormatString());
        }

        // An https address (no "www." part) was taken for a file path and written with a file moniker.
        [Fact]
        public void ExcelWorkbook_WritesAnHttpsAddressAsAWebLink()
        {
            var workbook = NewWorkbook();
            var sheet = Call(workbook, "AddWorksheet", "Links", 0);
            Call(Call(sheet, "AddRange", 1, 1, 1, 1), "AddHyperlink", "https://example.org/cars", "Cars");

            var link = SaveAndRead(workbook, "Links").GetRow(0).GetCell(0).Hyperlink;
            Assert.Equal(HyperlinkType.Url, link.Type);
            Assert.Equal("https://example.org/cars", link.Address);
        }
    }
}
