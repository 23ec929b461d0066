using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.QrCode;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report with a QR barcode and a table (Data/qrtable.rdlx) renders as a caller renders it: ReportProcessor
    /// processes it over a DataTable, the image export draws the page (the QR symbol is read back by ZXing.Net's decoder)
    /// and the text export lays out the table's rows.
    /// </summary>
    public class EngfinTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Process(int rows, Action<CustomReportItem> editQr = null)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator)
                .DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "qrtable.rdlx")));
            editQr?.Invoke((CustomReportItem)report.Body.ReportItems[0]);
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        [Fact]
        public void PageReport_DrawsTheQrCodeOfItsExpressionAndTheTableRows()
        {
            var pages = new List<MemoryStream>();
            new ImageRendering(FontsFactory.Instance, null, new ImageRendering.ExportSettings())
                .Render(Process(3), i => { var s = new MemoryStream(); pages.Add(s); return s; },
                    new ImageRenderingSettings { OutputFormat = ImageFormats.Png, DpiX = 192, DpiY = 192, BackgroundColor = Color.White });

            using (var page = new Bitmap(new MemoryStream(Assert.Single(pages).ToArray())))
                Assert.Equal("CARS 3 TOTAL 60", Decode(page));

            var streams = new MemoryStreamProvider();
            new TxtRenderingExtension().Render(Process(3), streams, new NameValueCollection());
            using (var reader = new StreamReader(streams.GetPrimaryStream().OpenStream()))
            {
                var rows = reader.ReadToEnd().Split('\n').Where(l => l.StartsWith("Car")).Select(l => string.Join(" ", l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
                Assert.Equal(new[] { "Car1 10", "Car2 20", "Car3 30" }, rows);
            }
        }

        /// <summary>
        /// A value too long for the QR version and error level the item fixes (version 1 at level H holds 10 alphanumeric
        /// characters, the value has 15) is refused by the encoder: the item draws its invalid-data text in place of the
        /// symbol, and the rest of the page renders (PDF export, read back by poppler's pdftotext).
        /// </summary>
        [Fact]
        public void PageReport_QrValueTooLongForItsFixedVersion_DrawsTheInvalidDataText()
        {
            var report = Process(3, qr =>
            {
                qr.CustomProperties.Add(new CustomPropertyDefinition("dd:QRCodeOptions.Version", "1"));
                qr.CustomProperties.Add(new CustomPropertyDefinition("dd:QRCodeOptions.ErrorLevel", "H"));
            });
            var path = Path.Combine(Path.GetTempPath(), "engfin-" + Path.GetRandomFileName() + ".pdf");
            using (var stream = File.Create(path))
                new GrapeCity.ActiveReports.Export.Pdf.Page.PdfExport(FontsFactory.Instance, null, new GrapeCity.ActiveReports.Export.Pdf.Page.PdfExport.ExportSettings())
                    .Export(report, stream, new GrapeCity.ActiveReports.Export.Pdf.Page.PdfSettings());
            using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", $"\"{path}\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var text = string.Join(" ", p.StandardOutput.ReadToEnd().Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                p.WaitForExit();
                Assert.StartsWith("Invalid barcode data Car1", text);
                Assert.Contains("Car3", text);
            }
        }

        /// <summary>
        /// A section report's Barcode control in PDF417 with its default options (error level -1: chosen by the encoder)
        /// draws its field's value as a symbol that ZXing.Net's PDF417 reader reads back (section TIFF export).
        /// </summary>
        [Fact]
        public void SectionReport_Pdf417WithDefaultOptions_DrawsTheFieldValue()
        {
            var table = new DataTable();
            table.Columns.Add("Code");
            table.Rows.Add("ENGFIN-17");
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform, DataSource = table };
            var detail = (GrapeCity.ActiveReports.SectionReportModel.Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Height = 1.2f;
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.Barcode { Name = "Code", DataField = "Code", Style = BarCodeStyle.Pdf417, Location = new PointF(0.2f, 0.1f), Size = new SizeF(3f, 1f) });
            // The section loop's own licence check stays in force; the run begins behind it (as SecloopTests).
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            var stream = new MemoryStream();
            new GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport { DpiX = 200, DpiY = 200 }.Export(report.Document, stream);

            using (var page = new Bitmap(new MemoryStream(stream.ToArray())))
                Assert.Equal("ENGFIN-17", new PDF417Reader().decode(Binary(page)).Text);
        }

        /// <summary>
        /// The Micro QR error correction level read back from its format bits: the Bits of Low, Medium and Quartile
        /// (1, 0 and 3) each give that level, and 2, a code no level here has, is refused.
        /// </summary>
        [Fact]
        public void ErrorCorrectionLevelForTheBitsOfEachLevel_IsThatLevel()
        {
            var level = typeof(ReportProcessor).Assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.ErrorCorrectionLevel", true);
            var forBits = level.GetMethod("forBits");
            foreach (var name in new[] { "Low", "Medium", "Quartile" })
            {
                var each = level.GetField(name).GetValue(null);
                Assert.Same(each, forBits.Invoke(null, new[] { level.GetProperty("Bits").GetValue(each) }));
            }
            Assert.IsType<ArgumentException>(Assert.Throws<TargetInvocationException>(() => forBits.Invoke(null, new object[] { 2 })).InnerException);
        }

        private static string Decode(Bitmap page) => new QRCodeReader().decode(Binary(page)).Text;

        private static BinaryBitmap Binary(Bitmap page)
        {
            var luminance = new byte[page.Width * page.Height];
            for (int y = 0; y < page.Height; y++)
                for (int x = 0; x < page.Width; x++)
                    luminance[y * page.Width + x] = (byte)(page.GetPixel(x, y).GetBrightness() * 255);
            var source = new RGBLuminanceSource(luminance, page.Width, page.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            return new BinaryBitmap(new HybridBinarizer(source));
        }
    }
}
