using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using SectionPdfExport = GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport;
using PagePdfExport = GrapeCity.ActiveReports.Export.Pdf.Page.PdfExport;
using PagePdfSettings = GrapeCity.ActiveReports.Export.Pdf.Page.PdfSettings;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report exports (PDF, image, SVG), run as a caller does: ReportProcessor processes
    /// Data/pages.rdlx over a DataTable, the export renders the processed report, and the output is read back by
    /// System.Drawing (images) or poppler's pdftotext (PDF).
    /// </summary>
    public class ExppdfTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Processed(int rows, bool letter = false)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "pages.rdlx")));
            if (letter)
            {
                report.PageWidth = "8.5in";
                report.PageHeight = "11in";
            }
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static List<MemoryStream> RenderImages(ImageRenderingSettings settings, int rows = 12, bool letter = false)
        {
            var streams = new List<MemoryStream>();
            new ImageRendering(FontsFactory.Instance, null, new ImageRendering.ExportSettings())
                .Render(Processed(rows, letter), i => { var s = new MemoryStream(); streams.Add(s); return s; }, settings);
            return streams;
        }

        [Fact]
        public void ImageExport_WritesOnePngAPageAtThePageSize()
        {
            var pages = RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Png, DpiX = 96, DpiY = 96, BackgroundColor = System.Drawing.Color.White });

            Assert.True(pages.Count > 1);
            foreach (var page in pages)
                using (var image = System.Drawing.Image.FromStream(new MemoryStream(page.ToArray())))
                {
                    Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
                    Assert.Equal(384, image.Width);
                    Assert.Equal(288, image.Height);
                }
        }

        [Fact]
        public void SvgExport_WritesOneSvgAPageAtThePageSize()
        {
            var pages = new Dictionary<string, MemoryStream>();
            new GrapeCity.ActiveReports.Export.Svg.Page.SvgRenderingExtension(FontsFactory.Instance, null, new GrapeCity.ActiveReports.Export.Svg.Page.SvgRenderingExtension.ExportSettings())
                .Render(Processed(12), name => pages[name] = new MemoryStream(), new GrapeCity.ActiveReports.Export.Svg.Page.SvgSettings { WriteEachPageInSeparateStream = true, IncludePageMargins = true });

            Assert.Equal(RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Png }).Count, pages.Count);
            foreach (var page in pages.Values)
            {
                var svg = System.Xml.Linq.XDocument.Load(new MemoryStream(page.ToArray())).Root;
                Assert.Equal("svg", svg.Name.LocalName);
                Assert.Equal("384", svg.Attribute("width").Value);
                Assert.Equal("288", svg.Attribute("height").Value);
                // The page's drawing (an embedded image in this build) holds the report's dark text.
                var href = svg.Descendants().Single(e => e.Name.LocalName == "image").Attributes().Single(a => a.Name.LocalName == "href").Value;
                using (var image = new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String(href.Substring(href.IndexOf(',') + 1)))))
                    Assert.Contains(Enumerable.Range(0, image.Width * image.Height), i => image.GetPixel(i % image.Width, i / image.Width).GetBrightness() < 0.3f);
            }
        }

        [Fact]
        public void ImageExport_TiffHoldsOneFrameAPage()
        {
            var pngPages = RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Png }).Count;
            // Into a file, as a caller saves it (the writer's stream is the generator's to flush and close).
            var file = Path.Combine(Path.GetTempPath(), "ExppdfTests-" + Guid.NewGuid().ToString("N") + ".tiff");
            try
            {
                new ImageRendering(FontsFactory.Instance, null, new ImageRendering.ExportSettings())
                    .Render(Processed(12), i => File.Create(file), new ImageRenderingSettings { OutputFormat = ImageFormats.Tiff });

                using (var image = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
                {
                    Assert.Equal(ImageFormat.Tiff.Guid, image.RawFormat.Guid);
                    Assert.Equal(pngPages, image.GetFrameCount(FrameDimension.Page));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Letter pages with a page header at 150 dpi and more: the header's clip (a rectangle path) is more than libgdiplus
        /// turns into a mask, so the stand-in sets it as a rectangle region.
        /// </summary>
        [Fact]
        public void ImageExport_LetterPagesWithAPageHeader_TiffHoldsAFrameAPageAt150To300Dpi()
        {
            foreach (short dpi in new short[] { 150, 200, 300 })
                using (var image = System.Drawing.Image.FromStream(new MemoryStream(Assert.Single(RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Tiff, DpiX = dpi, DpiY = dpi }, 80, true)).ToArray())))
                {
                    Assert.Equal(3, image.GetFrameCount(FrameDimension.Page));
                    for (int frame = 0; frame < 3; frame++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, frame);
                        Assert.Equal(new System.Drawing.Size(dpi * 17 / 2, dpi * 11), image.Size);
                    }
                }
        }

        [Fact]
        public void ImageExport_RefusesAJpegQualityAbove100()
        {
            Assert.ThrowsAny<Exception>(() => RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Jpeg, JpegQuality = 101 }));
        }

        private static SectionReport SectionRun(int rows)
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            for (int i = 1; i <= rows; i++)
                table.Rows.Add("Item" + i);
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.25f) });
            report.DataSource = table;
            // The section loop's own licence check stays in force; the run begins behind it (as SecloopTests).
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report;
        }

        private static (int Code, string Text) PdfToText(string path, int page, string password = null)
        {
            var args = $"-f {page} -l {page} " + (password == null ? "" : $"-upw {password} ") + $"\"{path}\" -";
            using (var p = Process.Start(new ProcessStartInfo("pdftotext", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var text = p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, text);
            }
        }

        private static string PagePdf(PagePdfSettings settings)
        {
            var path = Path.Combine(Path.GetTempPath(), "exppdf2-" + Path.GetRandomFileName() + ".pdf");
            using (var stream = File.Create(path))
                new PagePdfExport(FontsFactory.Instance, null, new PagePdfExport.ExportSettings()).Export(Processed(12), stream, settings);
            return path;
        }

        private static int PdfPages(string path) =>
            int.Parse(RunTool("pdfinfo", $"\"{path}\"").Split('\n').First(l => l.StartsWith("Pages:")).Substring(6).Trim());

        private static string RunTool(string tool, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var text = p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void PagePdfExport_WritesThePagesTextsWithAPassword()
        {
            var settings = new PagePdfSettings();
            settings.SecurityInfo.Encrypt = true;
            settings.SecurityInfo.UserPassword = "pw";
            var path = PagePdf(settings);

            Assert.NotEqual(0, PdfToText(path, 1).Code);
            var first = PdfToText(path, 1, "pw");
            Assert.Equal(0, first.Code);
            Assert.Contains("Car list", first.Text);
            Assert.Contains("Car1", first.Text);
            Assert.DoesNotContain("Car12", first.Text);
            var pages = RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Png }).Count;
            Assert.Contains("Car12", string.Concat(Enumerable.Range(2, pages - 1).Select(n => PdfToText(path, n, "pw").Text)));
        }

        [Fact]
        public void PagePdfExport_PutsTheDocumentToAddBeforeTheReportFirst_AndRefusesItForPdfA()
        {
            var report = PagePdf(new PagePdfSettings());
            var settings = new PagePdfSettings();
            settings.DocumentInfo.DocumentToAddBeforeReport = report;
            var merged = PagePdf(settings);

            Assert.Equal(2 * PdfPages(report), PdfPages(merged));
            Assert.Contains("Car list", PdfToText(merged, PdfPages(report) + 1).Text);

            settings.RenderingInfo.Version = GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.PdfA2b;
            Assert.Throws<InvalidOperationException>(() => PagePdf(settings));
        }

        // The viewer's export creates the extension by this name, takes its settings and hands them back as names and values.
        private static IRenderingExtension PdfExtension() =>
            (IRenderingExtension)Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension", true));

        [Fact]
        public void PdfRenderingExtension_WritesThePagesWithItsSettingsToTheStreamProvider()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pdfext-" + Path.GetRandomFileName()));
            var streams = new FileStreamProvider(folder, "cars");
            var extension = PdfExtension();
            var settings = new NameValueCollection(((IConfigurable)extension).GetSupportedSettings(false).GetSettings()) { ["Title"] = "Car prices" };
            extension.Render(Processed(12), streams, settings);

            var path = streams.GetPrimaryStream().Uri.LocalPath;
            Assert.EndsWith(".pdf", path);
            Assert.Contains("Car prices", RunTool("pdfinfo", $"\"{path}\""));
            var first = PdfToText(path, 1).Text;
            Assert.Contains("Car1", first);
            Assert.DoesNotContain("Car12", first);
            Assert.Contains("Car12", string.Concat(Enumerable.Range(2, PdfPages(path) - 1).Select(n => PdfToText(path, n).Text)));
        }

        [Fact]
        public void PdfRenderingExtension_RefusesAnUnknownMetadataNamespace()
        {
            var settings = new NameValueCollection { { "AdditionalMetadataNamespace", "urn:unknown" }, { "AdditionalMetadataKey", "k" }, { "AdditionalMetadataValue", "v" } };
            var error = Assert.Throws<ArgumentException>(() => PdfExtension().Render(Processed(1), new MemoryStreamProvider(), settings));
            Assert.Contains("urn:unknown", error.Message);
        }

        [Fact]
        public void SectionTiffExport_WritesOneFrameAPageAtItsResolution()
        {
            var report = SectionRun(60);
            var stream = new MemoryStream();
            new GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport { DpiX = 50, DpiY = 50 }.Export(report.Document, stream);

            using (var image = System.Drawing.Image.FromStream(new MemoryStream(stream.ToArray())))
            {
                Assert.Equal(ImageFormat.Tiff.Guid, image.RawFormat.Guid);
                Assert.Equal(report.Document.Pages.Count, image.GetFrameCount(FrameDimension.Page));
                Assert.Equal((int)Math.Ceiling(report.Document.Pages[0].Size.Width * 50), image.Width);
                Assert.Equal((int)Math.Ceiling(report.Document.Pages[0].Size.Height * 50), image.Height);
                // The first page's rows are drawn (dark text on the white page).
                using (var page = new System.Drawing.Bitmap(image))
                    Assert.Contains(Enumerable.Range(0, page.Width * page.Height / 4), i => page.GetPixel(i % page.Width, i / page.Width).GetBrightness() < 0.3f);
            }
        }

        [Fact]
        public void SectionTiffExport_TakesARangeWithANumberPastIntAsNoRangeAndWritesEveryPage()
        {
            var report = SectionRun(60);
            var stream = new MemoryStream();
            new GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport { DpiX = 20, DpiY = 20 }.Export(report.Document, stream, "1,99999999999");

            using (var image = System.Drawing.Image.FromStream(new MemoryStream(stream.ToArray())))
                Assert.Equal(report.Document.Pages.Count, image.GetFrameCount(FrameDimension.Page));
        }

        [Fact]
        public void SectionPdfExport_RefusesUnlicensedAndBehindTheCheckWritesThePagesTextsWithAPassword()
        {
            var report = SectionRun(60);
            var export = new SectionPdfExport();
            var path = Path.Combine(Path.GetTempPath(), "exppdf-" + Path.GetRandomFileName() + ".pdf");
            using (var stream = File.Create(path))
            {
                Assert.Throws<System.ComponentModel.LicenseException>(() => export.Export(report.Document, stream));
                export.Security.Encrypt = true;
                export.Security.UserPassword = "pw";
                typeof(SectionPdfExport).GetMethod("ExportCore", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(export, new object[] { report.Document, stream, null });
            }

            Assert.True(report.Document.Pages.Count > 1);
            Assert.NotEqual(0, PdfToText(path, 1).Code);
            var first = PdfToText(path, 1, "pw");
            Assert.Equal(0, first.Code);
            Assert.Contains("Item1", first.Text);
            Assert.DoesNotContain("Item60", first.Text);
            // Item60 stands on a later page (the unlicensed document also carries the evaluation notice).
            Assert.Contains("Item60", string.Concat(Enumerable.Range(2, report.Document.Pages.Count - 1).Select(n => PdfToText(path, n, "pw").Text)));
        }
    }
}
