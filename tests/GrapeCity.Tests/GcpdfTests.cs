using System.Diagnostics;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Export.Pdf.Section;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.FontResolver;
using UglyToad.PdfPig.Outline;
using Xunit;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report's PDF export (060's Core.Export.Pdf.Section.PdfExport on the document library stand-in):
    /// pages drawn through the section DrawCanvas are exported, and poppler's pdftotext reads the file back.
    /// </summary>
    public class GcpdfTests
    {
        private static readonly IDocumentFontsFactory Fonts = new CustomDocumentFontsFactory(new GrapeCity.ActiveReports.Drawing.Core.FontsFactory());

        private static Page PageWith(string text)
        {
            var page = new Page { Units = Units.Inches, Width = 8.5f, Height = 11f };
            var canvas = new DrawCanvas(DeviceInfo.Default, new GcTextLayoutService(DeviceInfo.Default, Fonts), new GcImageConverterService(Fonts), page);
            canvas.Font = new Font("DejaVu Sans", 14);
            canvas.DrawText(text, 1f, 1f, 5f, 0.5f);
            canvas.DrawLine(1f, 1.6f, 6f, 1.6f);
            return page;
        }

        private static string Export(PdfSettings settings, params string[] texts) => Export(settings, null, texts);

        private static string Export(PdfSettings settings, BookmarksCollection bookmarks, params string[] texts)
        {
            var path = Path.Combine(Path.GetTempPath(), "gcpdf-" + Path.GetRandomFileName() + ".pdf");
            var pages = System.Array.ConvertAll(texts, PageWith);
            new PdfExport(Fonts, new PdfExport.ExportSettings()).Export(pages, bookmarks, null, path, settings);
            return path;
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

        [Fact]
        public void Export_WritesEachPagesTextsOnItsOwnPage()
        {
            var path = Export(new PdfSettings(), "Quarterly totals", "Second page 42");

            Assert.Contains("Quarterly totals", PdfToText(path, 1).Text);
            var second = PdfToText(path, 2).Text;
            Assert.Contains("Second page 42", second);
            Assert.DoesNotContain("Quarterly", second);
            File.Delete(path);
        }

        [Fact]
        public void Export_WritesBookmarkLabelsAsANestedOutlineToTheirPagesAndOffsets()
        {
            var bookmarks = new BookmarksCollection();
            bookmarks.Add(new Bookmark { Label = "Group\\First", PageNumber = 1, Offset = 1f });
            bookmarks.Add(new Bookmark { Label = "Group\\Second", PageNumber = 2, Offset = 2f });
            var path = Export(new PdfSettings(), bookmarks, "one", "two");

            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                Assert.True(pdf.TryGetBookmarks(out var outline, false));
                var group = Assert.Single(outline.Roots);
                Assert.Equal("Group", group.Title);
                var leaves = group.Children.Cast<DocumentBookmarkNode>().ToList();
                Assert.Equal(new[] { "First", "Second" }, leaves.Select(n => n.Title));
                Assert.Equal(new[] { 1, 2 }, leaves.Select(n => n.PageNumber));
                // 2 inches below the top of a 792 pt page.
                Assert.Equal(648, leaves[1].Destination.Coordinates.Top.GetValueOrDefault(), 1);
            }
            File.Delete(path);
        }

        [Fact]
        public void Export_WithAUserPassword_OpensOnlyWithIt()
        {
            var settings = new PdfSettings();
            settings.Security.Encrypt = true;
            settings.Security.UserPassword = "s3cret";
            var path = Export(settings, "Locked text");

            Assert.NotEqual(0, PdfToText(path, 1).Code);
            var opened = PdfToText(path, 1, "s3cret");
            Assert.Equal(0, opened.Code);
            Assert.Contains("Locked text", opened.Text);
            File.Delete(path);
        }
    }
}
