using System;
using System.Drawing;
using System.IO;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Style;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Xunit;

namespace GrapeCity.Tests
{
    // The SpreadBuilder workbook as the report exports drive it: cells and styles set on the
    // model, saved as .xls (BIFF8) or .xlsx, then opened by an independent reader (NPOI).
    public class SpreadBuilderTests
    {
        private static Workbook NewWorkbook(FileFormat format)
        {
            var workbook = new Workbook();
            workbook.FileFormat = format;
            var sheet = workbook.Sheets.AddNew();
            sheet.Name = "Data";
            var title = sheet.Cell(0, 0);
            title.SetValue("Total");
            title.FontBold = true;
            title.Alignment = HorzAlignments.Center;
            var amount = sheet.Cell(1, 1);
            amount.SetValue(3.25);
            amount.NumberFormat = "0.00";
            amount.BorderBottomStyle = BorderLineStyle.Thin;
            return workbook;
        }

        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        [Theory]
        [InlineData(FileFormat.Xls97Plus, ".xls")]
        [InlineData(FileFormat.Xlsx, ".xlsx")]
        public void SavedWorkbookOpensWithItsValuesAndStyles(FileFormat format, string extension)
        {
            string path = TempFile(extension);
            try
            {
                NewWorkbook(format).Save(path);
                using (var stream = File.OpenRead(path))
                {
                    IWorkbook read = WorkbookFactory.Create(stream);
                    ISheet sheet = read.GetSheetAt(0);
                    Assert.Equal("Data", sheet.SheetName);
                    ICell title = sheet.GetRow(0).GetCell(0);
                    Assert.Equal("Total", title.StringCellValue);
                    Assert.True(title.CellStyle.GetFont(read).IsBold);
                    Assert.Equal(HorizontalAlignment.Center, title.CellStyle.Alignment);
                    ICell amount = sheet.GetRow(1).GetCell(1);
                    Assert.Equal(3.25, amount.NumericCellValue);
                    Assert.Equal("0.00", amount.CellStyle.GetDataFormatString());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PasswordProtectedXlsxOpensOnlyWithItsPassword()
        {
            string path = TempFile(".xlsx");
            try
            {
                var workbook = NewWorkbook(FileFormat.Xlsx);
                workbook.Security.Password = "s3cret";
                workbook.Save(path);
                using (var stream = File.OpenRead(path))
                {
                    var storage = new POIFSFileSystem(stream);
                    var info = new EncryptionInfo(storage);
                    Decryptor decryptor = Decryptor.GetInstance(info);
                    Assert.False(decryptor.VerifyPassword("wrong"));
                    Assert.True(decryptor.VerifyPassword("s3cret"));
                    var package = new MemoryStream();
                    using (Stream decrypted = decryptor.GetDataStream(storage))
                    {
                        // NPOI's decrypting stream ends with -1, which Stream.CopyTo does not take.
                        var buffer = new byte[4096];
                        int count;
                        while ((count = decrypted.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            package.Write(buffer, 0, count);
                        }
                    }
                    package.Position = 0;
                    IWorkbook read = WorkbookFactory.Create(package);
                    Assert.Equal("Total", read.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SettingAStyleAgainReplacesTheEarlierValue()
        {
            var sheet = new Workbook().Sheets.AddNew();
            var cell = sheet.Cell(0, 0);
            cell.Alignment = HorzAlignments.Left;
            cell.Alignment = HorzAlignments.Center;
            Assert.Equal(HorzAlignments.Center, cell.Alignment);
            cell.BorderDiagonalEnum = BorderDiagonalStyles.Up;
            cell.BorderDiagonalEnum = BorderDiagonalStyles.Down;
            Assert.Equal(BorderDiagonalStyles.Down, cell.BorderDiagonalEnum);
            cell.FillColor = Color.Red;
            cell.FillColor = Color.Transparent;
            Assert.Equal(0, cell.FillColor.A);
        }

        [Fact]
        public void ClearRemovesTheSheetsImages()
        {
            var sheet = new Workbook().Sheets.AddNew();
            var png = new MemoryStream();
            using (var bitmap = new Bitmap(2, 2))
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            sheet.AddImage(png.ToArray(), new GrapeCity.SpreadBuilder.Imaging.ImageInfo(), Color.Black, Color.White, 0, 0, 0, 0, 1, 0, 1, 0, null);
            Assert.Equal(1, sheet.ImagesCount);
            sheet.Clear();
            Assert.Equal(0, sheet.ImagesCount);
        }

        [Fact]
        public void AnUnknownCurrencyCultureLeavesTheValueAsText()
        {
            // 12345 names no culture: the standard currency format cannot be mapped, so the cell keeps its text.
            FormatConverter.GetExcelFormatAndValue("C2", 1033, 12345, 3.5, "3.50", out string format, out object value);
            Assert.Equal("@", format);
            Assert.Equal("3.50", value);
        }
    }
}
