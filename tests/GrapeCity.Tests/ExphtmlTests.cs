using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using HtmlAgilityPack;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section HTML export: a section report run over a DataTable (behind the section loop's licence check, as
    /// SecloopTests) is exported by HtmlExport, and the pages are read back by HtmlAgilityPack.
    /// </summary>
    public class ExphtmlTests
    {
        private static SectionReport RunSectionReport(int rows, bool withPicture)
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Price");
            for (int i = 1; i <= rows; i++)
                table.Rows.Add("Car" + i, (i * 10).ToString());
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform, DataSource = table };
            var detail = (Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtPrice", DataField = "Price", Location = new PointF(2.5f, 0), Size = new SizeF(1, 0.25f) });
            detail.Controls.Add(new Label { Name = "lblLink", Text = "more", HyperLink = "http://127.0.0.1/cars?a=1&b=2", Location = new PointF(5, 0), Size = new SizeF(0.5f, 0.25f) });
            if (withPicture)
            {
                var bitmap = new Bitmap(20, 10);
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Blue);
                detail.Controls.Add(new Picture { Name = "pic", Image = bitmap, Location = new PointF(4, 0), Size = new SizeF(0.5f, 0.25f) });
            }
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report;
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "exphtml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static HtmlDocument Load(string path)
        {
            var doc = new HtmlDocument();
            doc.Load(path);
            return doc;
        }

        private static string[] Texts(HtmlDocument doc) =>
            doc.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Text)
                .Select(n => HtmlEntity.DeEntitize(n.InnerText).Replace('\u00a0', ' ').Trim()).Where(t => t.Length > 0).ToArray();

        private static (double top, double left) Box(HtmlDocument doc, string text)
        {
            var style = doc.DocumentNode.Descendants("span").First(s => s.InnerText == text).GetAttributeValue("style", "");
            double Value(string name) => double.Parse(style.Split(';').First(p => p.StartsWith(name + ":")).Substring(name.Length + 1).Replace("in", ""), System.Globalization.CultureInfo.InvariantCulture);
            return (Value("top"), Value("left"));
        }

        [Fact]
        public void File_HoldsTheRowsTextsAndLinksThePictureFile()
        {
            var report = RunSectionReport(3, true);
            var folder = NewFolder();
            var path = Path.Combine(folder, "report.html");

            new HtmlExport().Export(report.Document, path);

            var doc = Load(path);
            var texts = Texts(doc);
            Assert.Contains("Car1", texts);
            Assert.Contains("30", texts);
            // The name and the price of a row stand at the same top (the second row 0.3in down), the price 2.5in to the right.
            var car2 = Box(doc, "Car2");
            var price2 = Box(doc, "20");
            Assert.Equal(car2.top, price2.top);
            Assert.InRange(car2.top, 0.3, 0.35);
            Assert.InRange(price2.left - car2.left, 2.49, 2.51);
            var images = doc.DocumentNode.Descendants("img").Select(i => i.GetAttributeValue("src", "")).ToArray();
            Assert.Equal(3, images.Length);
            // The three rows show one picture: one file, linked by each.
            Assert.Single(images.Distinct());
            Assert.EndsWith(".png", images[0]);
            using (var png = Image.FromFile(Path.Combine(folder, images[0])))
                Assert.Equal(new Size(20, 10), png.Size);
            // A label's hyperlink is the link around its text, as the report gives it.
            var link = doc.DocumentNode.Descendants("a").First(a => a.InnerText == "more");
            Assert.Equal("http://127.0.0.1/cars?a=1&b=2", HtmlEntity.DeEntitize(link.GetAttributeValue("href", "")));
        }

        [Fact]
        public void MultiPage_WritesAFileForEachPage()
        {
            var report = RunSectionReport(60, false);
            Assert.True(report.Document.Pages.Count > 1);
            var folder = NewFolder();

            new HtmlExport { MultiPage = true }.Export(report.Document, Path.Combine(folder, "report.html"));

            var files = Directory.GetFiles(folder, "*.html").Select(Path.GetFileName).OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            Assert.Equal(report.Document.Pages.Count, files.Length);
            Assert.Equal("report.html", files[0]);
            Assert.Contains("Car1", Texts(Load(Path.Combine(folder, files[0]))));
            Assert.DoesNotContain("Car60", Texts(Load(Path.Combine(folder, files[0]))));
            Assert.Contains(files.Skip(1), f => Texts(Load(Path.Combine(folder, f))).Contains("Car60"));
        }

        [Fact]
        public void Stream_EmbedsThePictureAndTakesThePageRange()
        {
            var report = RunSectionReport(60, true);
            var output = new MemoryStream();

            new HtmlExport().Export(report.Document, output, "2");

            output.Position = 0;
            var doc = new HtmlDocument();
            doc.Load(output);
            Assert.DoesNotContain("Car1", Texts(doc));
            Assert.All(doc.DocumentNode.Descendants("img"), i => Assert.StartsWith("data:image/png;base64,", i.GetAttributeValue("src", "")));
            Assert.Single(doc.DocumentNode.Descendants("div").Where(d => d.GetAttributeValue("class", "") == "page"));
        }

        [Fact]
        public void AnEmptyFilePath_IsRefused()
        {
            Assert.Throws<ArgumentException>(() => new HtmlExport().Export(new GrapeCity.ActiveReports.Document.SectionDocument(), string.Empty));
        }
    }
}
