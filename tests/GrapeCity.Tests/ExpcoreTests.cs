using System;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Export.Excel.Page;
using NPOI.HSSF.UserModel;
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

        // The page export's workbook (057 Records: ExcelWorkbook over its blank template, ExcelWorksheet, CellRange2)
        // writes cell values that NPOI reads back from the .xls. A right-to-left workbook gives each new sheet its view
        // (WINDOW2); a left-to-right sheet gets it from the export layer above when it sets the sheet's window.
        [Fact]
        public void ExcelWorkbook_WritesCellValuesThatNpoiReadsBack()
        {
            var type = Library.GetType("GrapeCity.ActiveReports.Core.Export.Excel.Page.Records.ExcelWorkbook", true);
            var workbook = Activator.CreateInstance(type, FileFormat.Xls, true, "Sheet", true);
            var sheet = Call(workbook, "AddWorksheet", "Totals", 0);
            Call(Call(sheet, "AddRange", 1, 1, 1, 1), "SetValue", "Region");
            Call(Call(sheet, "AddRange", 2, 1, 2, 1), "SetValue", 42.5);

            var stream = new MemoryStream();
            Call(workbook, "SaveToStream", stream, new Uri("report.xls", UriKind.Relative));

            var read = new HSSFWorkbook(new MemoryStream(stream.ToArray()));
            var readSheet = read.GetSheet("Totals");
            Assert.NotNull(readSheet);
            Assert.True(readSheet.IsRightToLeft);
            Assert.Equal("Region", readSheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(42.5, readSheet.GetRow(1).GetCell(1).NumericCellValue);
        }
    }
}
