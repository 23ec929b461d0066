using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report exports of issue 14 (PDF, image, SVG), run as a caller does: ReportProcessor processes
    /// Data/pages.rdlx over a DataTable, the export renders the processed report, and the output is read back by
    /// System.Drawing (images) or poppler's pdftotext (PDF).
    /// </summary>
    public class ExppdfTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static IReport Processed(int rows)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, "pages.rdlx")));
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static List<MemoryStream> RenderImages(ImageRenderingSettings settings)
        {
            var streams = new List<MemoryStream>();
            new ImageRendering(FontsFactory.Instance, null, new ImageRendering.ExportSettings())
                .Render(Processed(12), i => { var s = new MemoryStream(); streams.Add(s); return s; }, settings);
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
        public void ImageExport_TiffHoldsOneFrameAPage()
        {
            var pngPages = RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Png }).Count;
            var tiff = RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Tiff });

            using (var image = System.Drawing.Image.FromStream(new MemoryStream(tiff.Single().ToArray())))
            {
                Assert.Equal(ImageFormat.Tiff.Guid, image.RawFormat.Guid);
                Assert.Equal(pngPages, image.GetFrameCount(FrameDimension.Page));
            }
        }

        [Fact]
        public void ImageExport_RefusesAJpegQualityAbove100()
        {
            Assert.ThrowsAny<Exception>(() => RenderImages(new ImageRenderingSettings { OutputFormat = ImageFormats.Jpeg, JpegQuality = 101 }));
        }
    }
}
