using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Export.Html.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Data;
using HtmlAgilityPack;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page HTML export: a page report (Data/pages.rdlx with a picture added to its page header) is processed with
    /// its data and rendered by HtmlRenderingExtension into files; the page is read back by HtmlAgilityPack.
    /// </summary>
    public class PagehtmlTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private static readonly XNamespace Rdl = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";

        /// <summary>pages.rdlx with a red picture embedded in the report and shown in the page header, in a new folder.</summary>
        private static string WriteReportWithPicture(string folder)
        {
            var doc = XDocument.Load(Path.Combine(DataFolder, "pages.rdlx"));
            string png;
            using (var bitmap = new Bitmap(4, 4))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                bitmap.Save(ms, ImageFormat.Png);
                png = Convert.ToBase64String(ms.ToArray());
            }
            doc.Root.Add(new XElement(Rdl + "EmbeddedImages", new XElement(Rdl + "EmbeddedImage", new XAttribute("Name", "Dot"),
                new XElement(Rdl + "MIMEType", "image/png"), new XElement(Rdl + "ImageData", png))));
            doc.Root.Element(Rdl + "PageHeader").Element(Rdl + "ReportItems").Add(new XElement(Rdl + "Image", new XAttribute("Name", "Logo"),
                new XElement(Rdl + "Source", "Embedded"), new XElement(Rdl + "Value", "Dot"), new XElement(Rdl + "Top", "0.25in"),
                new XElement(Rdl + "Width", "0.25in"), new XElement(Rdl + "Height", "0.25in")));
            var path = Path.Combine(folder, "picture.rdlx");
            doc.Save(path);
            return path;
        }

        private static IReport Process(string path, int rows)
        {
            var locator = new DefaultResourceLocator(new Uri(Path.GetDirectoryName(path) + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(path));
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => cars };
            return new ReportProcessor(report, locator, config).Process(false);
        }

        private static HtmlDocument Render(string folder, int rows, NameValueCollection settings, out string pagePath)
        {
            var output = Directory.CreateDirectory(Path.Combine(folder, "out"));
            var streams = new FileStreamProvider(output, "pages");
            new HtmlRenderingExtension().Render(Process(WriteReportWithPicture(folder), rows), streams, settings);
            pagePath = streams.GetPrimaryStream().Uri.LocalPath;
            var doc = new HtmlDocument();
            doc.Load(pagePath);
            return doc;
        }

        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pagehtml-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void Html_PageReport_HoldsItsTextsAndLinksItsPictureFile()
        {
            var folder = NewFolder();
            var doc = Render(folder, 3, new NameValueCollection { { "StyleStream", "false" } }, out var pagePath);

            var texts = doc.DocumentNode.SelectNodes("//body//div[not(div)]").Select(d => HtmlEntity.DeEntitize(d.InnerText).Trim()).Where(t => t.Length > 0).ToList();
            Assert.Equal(new[] { "Car list", "Total 120", "Car1", "10", "Car2", "20", "Car3", "30" }, texts.Take(8));
            Assert.Contains("Evaluation", texts.Last());
            Assert.All(doc.DocumentNode.Descendants(), n => Assert.Equal(n.Attributes.Count, n.Attributes.Select(a => a.Name).Distinct().Count()));
            var css = string.Concat(doc.DocumentNode.SelectNodes("//head/style").Select(s => s.InnerText));
            var pictures = Regex.Matches(css, @"url\('([^']+)'\)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Single(pictures);
            var picture = Path.Combine(Path.GetDirectoryName(pagePath), Uri.UnescapeDataString(pictures[0]));
            Assert.True(File.Exists(picture), picture);
            using (var bitmap = new Bitmap(picture))
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void Html_Paginated_RepeatsThePageHeaderOnEachPage()
        {
            var folder = NewFolder();
            var doc = Render(folder, 12, new NameValueCollection { { "RenderMode", "Paginated" }, { "EmbedImages", "true" } }, out var pagePath);

            var pages = doc.DocumentNode.SelectNodes("//div[contains(concat(' ', @class, ' '), ' page ')]");
            Assert.True(pages.Count > 1, pages.Count.ToString());
            Assert.All(pages, p => Assert.Contains("Car list", p.InnerText));
            Assert.Contains("Car12", doc.DocumentNode.InnerText);
            Assert.Equal(new[] { "pages.html", "pages.css" }, Directory.GetFiles(Path.GetDirectoryName(pagePath)).Select(Path.GetFileName).OrderByDescending(n => n));
        }

        [Fact]
        public void Email_MailMessage_LaysOutTheItemsInTableCellsAndLinksThePicture()
        {
            var extension = new EmailRenderingExtension();
            extension.Render(Process(WriteReportWithPicture(NewFolder()), 2), new MemoryStreamProvider(), new NameValueCollection());

            var view = extension.MailMessage.AlternateViews.Single();
            var doc = new HtmlDocument();
            doc.LoadHtml(new StreamReader(view.ContentStream).ReadToEnd());
            var cells = doc.DocumentNode.SelectNodes("//td").Select(td => HtmlEntity.DeEntitize(td.InnerText).Trim()).ToList();
            Assert.Contains("Car2", cells);
            Assert.Contains("Total 60", cells);
            var picture = view.LinkedResources.Single();
            Assert.Equal("cid:" + picture.ContentId, doc.DocumentNode.SelectSingleNode("//img").GetAttributeValue("src", ""));
            using (var bitmap = new Bitmap(picture.ContentStream))
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
        }
    }
}
