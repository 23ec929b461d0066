using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;
using UglyToad.PdfPig;
using Xunit;
using CorePage = GrapeCity.ActiveReports.Core.Document.Page;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The library's example program (examples/Example): the section report it builds in code and the page
    /// report file it opens, both over the table of cars it makes. The licence checks stay in force: the section report's run
    /// begins behind it (RunImpl), as SecloopTests does, the page document's behind PageDocument.Render (GetRenderableReport).
    /// </summary>
    public class ViewwinTests
    {
        private static string DataFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        [Fact]
        public void ExampleSectionReportRunsToPagesOfTheCars()
        {
            var report = Example.Reports.SectionReport(Example.Reports.Cars());

            Assert.Throws<LicenseException>(() => report.Run(false));
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            var texts = report.Document.Pages.Cast<CorePage>()
                .SelectMany(p => p.CanvasItems.Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text)).ToList();

            Assert.Single(texts, "Car list");
            Assert.Contains("Alfa", texts);
            Assert.Contains("Volvo", texts);
            Assert.Contains("30,000", texts);
            Assert.Contains("Page 1 of " + report.Document.Pages.Count, texts);
        }

        [Fact]
        public void ExamplePageReportRendersTheTableItIsHanded()
        {
            var document = Example.Reports.PageReport(DataFile("pages.rdlx"), Example.Reports.Cars());
            var pdfExtension = (IRenderingExtension)Activator.CreateInstance(typeof(PageReport).Assembly.GetType("GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension", true));
            var streams = new MemoryStreamProvider();
            Assert.Throws<LicenseException>(() => document.Render(pdfExtension, streams));
            var report = (IReport)typeof(PageDocument).GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null)
                .Invoke(document, new object[] { false, false });
            pdfExtension.Render(report, streams, new System.Collections.Specialized.NameValueCollection());

            var bytes = new MemoryStream();
            using (var stream = streams.GetPrimaryStream().OpenStream()) { stream.Position = 0; stream.CopyTo(bytes); }
            using (var pdf = PdfDocument.Open(bytes.ToArray()))
            {
                var text = string.Concat(pdf.GetPages().Select(p => p.Text));
                Assert.True(pdf.NumberOfPages > 1);
                Assert.Contains("Total 585000", text);
                Assert.Contains("Alfa", text);
                Assert.Contains("Volvo", text);
            }
        }

        /// <summary>
        /// The section report's rich-text engine, 007's RichTextDocument with its RTF decoder and text layout: the
        /// RichTextBox asks SectionReport.RichTextService (077's RichTextService, loaded by name through
        /// WinCoreTools.GetServices) for it and draws its RTF on the page with RenderToPage. The report loads the service
        /// on Windows only, so the test loads it the same way: the control words set the text, bold and colour, the
        /// RTF the document writes reads back the same, HTML goes in through HtmlDocumentLoader, and the text is drawn.
        /// </summary>
        [Fact]
        public void RichTextServiceReadsRtfAndDrawsItsTextOnThePage()
        {
            var services = new object[6];
            typeof(GrapeCity.ActiveReports.Tools.WinCoreTools).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            var service = (IRichTextService)services[2];
            Assert.IsType(typeof(SectionReport).Assembly.GetType("GrapeCity.ActiveReports.Win.Services.RichTextService", true), service);
            using (var rich = service.CreateRichText())
            {
                rich.RTF = @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}{\colortbl;\red255\green0\blue0;}\f0\fs24 Hello \b bold\b0  \cf1 red\cf0\par Second\tab line\par}";
                var text = rich.Text;
                Assert.StartsWith("Hello bold red", text);
                Assert.Contains("Second\tline", text);
                Assert.True(rich.GetFont(6, 4).Bold);
                Assert.False(rich.GetFont(0, 5).Bold);
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Color)rich.GetTextColor(11, 3)).ToArgb());
                using (var again = service.CreateRichText())
                {
                    again.RTF = rich.RTF;
                    Assert.Equal(text, again.Text);
                    Assert.True(again.GetFont(6, 4).Bold);
                }
                using (var html = service.CreateRichText())
                {
                    html.Html = "<p>Hi <b>there</b><br>next</p>";
                    Assert.Equal("\rHi there\r\rnext\r", html.Text);
                    Assert.True(html.GetFont(4, 5).Bold);
                    Assert.False(html.GetFont(1, 2).Bold);
                }

                var page = new Page { Units = Units.Inches, Width = 8.5f, Height = 11f };
                var canvas = new DrawCanvas(GrapeCity.ActiveReports.Core.Document.DeviceInfo.Default, GdiTextLayoutService.Instance, GdiImageConverterService.Instance, page);
                rich.RenderToPage(canvas, new System.Drawing.PointF(1, 1), 4, 0, 2);
                var drawn = string.Join("|", page.CanvasItems.Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text).Where(t => t != null));
                Assert.Contains("Hello", drawn);
                Assert.Contains("red", drawn);
                Assert.Contains("Second", drawn);
            }
        }

        /// <summary>
        /// An icon, whose first bytes match none of the known image headers, goes through the GDI image converter and
        /// comes out as the PNG asked for.
        /// </summary>
        [Fact]
        public void IconGoesThroughTheGdiImageConverterAsPng()
        {
            var icon = new MemoryStream();
            System.Drawing.SystemIcons.Application.Save(icon);
            icon.Position = 0;
            var png = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png;
            var converted = GdiImageConverterService.Instance.Convert(icon, new[] { png }, false);
            Assert.Equal(png, converted.ImageFormat);
            using (var image = System.Drawing.Image.FromStream(converted.MemoryStream))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
        }

        /// <summary>
        /// Text set with Windows line breaks: each "\r\n" ends one paragraph, so no empty paragraph comes between the lines.
        /// </summary>
        [Fact]
        public void RichTextServiceTakesAWindowsLineBreakAsOneParagraph()
        {
            var services = new object[6];
            typeof(GrapeCity.ActiveReports.Tools.WinCoreTools).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            using (var rich = ((IRichTextService)services[2]).CreateRichText())
            {
                rich.Text = "one\r\ntwo\r\nthree";
                Assert.StartsWith("one\rtwo\rthree", rich.Text);
            }
        }

        /// <summary>
        /// HTML font sizes given relative to the base size 3: size "+1" gives larger text than size 3, "-1" smaller.
        /// </summary>
        [Fact]
        public void RichTextServiceTakesARelativeHtmlFontSizeFromTheBaseSize()
        {
            var services = new object[6];
            typeof(GrapeCity.ActiveReports.Tools.WinCoreTools).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            using (var rich = ((IRichTextService)services[2]).CreateRichText())
            {
                rich.Html = "<p><font size='3'>a</font><font size='+1'>b</font><font size='-1'>c</font></p>";
                Assert.Equal("\rabc\r", rich.Text);
                Assert.True(rich.GetFont(2, 1).Size > rich.GetFont(1, 1).Size);
                Assert.True(rich.GetFont(3, 1).Size < rich.GetFont(1, 1).Size);
            }
        }

        /// <summary>
        /// Example.exe viewer from its start, in a process of its own, its licence dialog answered OK as a user does (a
        /// small host compiled here runs the program's Main and presses the dialog's OK): the licence provider ends the
        /// program, exit 0. At that end Mono finalizes the toolbar's zoom box host, which disposed the box: the relayout
        /// crashed the process (FATAL UNHANDLED EXCEPTION, exit 255) in about every other run, hence several runs.
        /// </summary>
        [Fact]
        public void ExampleViewerEndsAsItsLicenceProviderEndsIt()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = Path.Combine(folder, "ViewwinTests-" + Guid.NewGuid().ToString("N") + ".exe");
            var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll", Path.Combine(folder, "Example.exe") }, host) { GenerateExecutable = true };
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
using System.Linq;
using System.Windows.Forms;
static class Host
{
    [System.STAThread]
    static int Main(string[] args)
    {
        var ok = new Timer { Interval = 200 };
        ok.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == ""LicenseDialog"")
            .SelectMany(f => f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Concat(new[] { c })))
            .OfType<Button>().Where(b => b.Text == ""OK"").ToList().ForEach(b => b.PerformClick());
        ok.Start();
        return Example.Program.Main(args);
    }
}");
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<System.CodeDom.Compiler.CompilerError>()));
            try
            {
                for (int run = 0; run < 4; run++)
                {
                    var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + host + "\" viewer")
                        { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    start.EnvironmentVariables["MONO_IOMAP"] = "all";
                    using (var process = System.Diagnostics.Process.Start(start))
                    {
                        var output = process.StandardOutput.ReadToEndAsync();
                        var error = process.StandardError.ReadToEnd();
                        Assert.True(process.WaitForExit(120000));
                        Assert.Contains("Page report: pages", output.Result);
                        Assert.DoesNotContain("FATAL", error);
                        Assert.Equal(0, process.ExitCode);
                    }
                }
            }
            finally
            {
                File.Delete(host);
            }
        }

        [Fact]
        public void ExampleEndsWithUsageOrTheLibrarysMessageForAFileThatIsNoReport()
        {
            Assert.Equal(1, Example.Program.Main(new string[0]));
            Assert.Equal(1, Example.Program.Main(new[] { "designer", "a.rpx", "--page", "extra" }));
            var error = new StringWriter();
            var old = Console.Error;
            Console.SetError(error);
            try { Assert.Equal(2, Example.Program.Main(new[] { "viewer", DataFile("notareport.rdlx") })); }
            finally { Console.SetError(old); }
            Assert.Contains("notareport.rdlx: Unrecognized file format.", error.ToString());
            Assert.Contains("There is no license detected for the SectionReport component.", error.ToString());

            // A plain text file is no XML: the reader's message, the same exit.
            var notes = Path.Combine(Path.GetTempPath(), "ViewwinTests-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(notes, "Notes, not a report.");
            error = new StringWriter();
            Console.SetError(error);
            try { Assert.Equal(2, Example.Program.Main(new[] { "viewer", notes })); }
            finally { Console.SetError(old); File.Delete(notes); }
            Assert.Contains(Path.GetFileName(notes) + ": Data at the root level is invalid", error.ToString());

            // A file that is not there: one line naming it, the same exit.
            error = new StringWriter();
            Console.SetError(error);
            try { Assert.Equal(2, Example.Program.Main(new[] { "viewer", notes })); }
            finally { Console.SetError(old); }
            Assert.Contains(notes + ": Could not find file", error.ToString());
        }

        /// <summary>
        /// Find in rich text: a search that ignores case finds a word whose first letter is of the other case, and a
        /// whole-word search (its flags take in reverse and case) finds the words before and after a line break and the
        /// text's last word.
        /// </summary>
        [Fact]
        public void RichTextServiceFindsAWordOfAnyCaseAndAWholeWordAtALineBreak()
        {
            var services = new object[6];
            typeof(GrapeCity.ActiveReports.Tools.WinCoreTools).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            using (var rich = ((IRichTextService)services[2]).CreateRichText())
            {
                rich.Text = "Hello world\r\nnext line";
                var none = GrapeCity.ActiveReports.SectionReportModel.RichTextBox.FindOptions.None;
                var wholeWord = GrapeCity.ActiveReports.SectionReportModel.RichTextBox.FindOptions.WholeWord;
                Assert.Equal(0, rich.Find("hello", 0, none));
                Assert.Equal(6, rich.Find("WORLD", 0, none));
                var end = rich.Text.Length - 1;
                Assert.Equal(6, rich.Find("world", end, wholeWord));
                Assert.Equal(12, rich.Find("next", end, wholeWord));
                Assert.Equal(17, rich.Find("line", end, wholeWord));
            }
        }

        /// <summary>
        /// RTF with a JPEG picture and a colour table that has a space between its entries reads in: the text round the
        /// picture stays and the colour is the table's.
        /// </summary>
        [Fact]
        public void RichTextServiceReadsAJpegPictureAndASpaceInTheColourTable()
        {
            string hex;
            using (var bitmap = new System.Drawing.Bitmap(4, 4))
            using (var jpeg = new MemoryStream())
            {
                bitmap.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                hex = BitConverter.ToString(jpeg.ToArray()).Replace("-", "");
            }
            var services = new object[6];
            typeof(GrapeCity.ActiveReports.Tools.WinCoreTools).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            using (var rich = ((IRichTextService)services[2]).CreateRichText())
            {
                rich.RTF = @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}{\colortbl; \red255\green0\blue0;}\f0 before \cf1 red\cf0{\pict\jpegblip\picw4\pich4 " + hex + @"}after\par}";
                Assert.StartsWith("before red", rich.Text);
                Assert.Contains("after", rich.Text);
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Color)rich.GetTextColor(7, 3)).ToArgb());
            }
        }

        /// <summary>An exporter that writes its first bytes and then refuses the rest as not supported.</summary>
        public sealed class RefusingExport
        {
            public void Export(GrapeCity.ActiveReports.Document.SectionDocument document, MemoryStream stream)
            {
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                throw new NotSupportedException("Shapes are not supported.");
            }
        }

        /// <summary>
        /// The copy to the clipboard exports the chosen pages through an exporter found by name: one that refuses the
        /// export as not supported still gives back its stream with what it wrote (the refusal came wrapped by the call
        /// through reflection and crashed the copy).
        /// </summary>
        [Fact]
        public void ClipboardCopyKeepsTheStreamOfAnExporterThatRefusesAsNotSupported()
        {
            var document = new GrapeCity.ActiveReports.Document.SectionDocument();
            document.Pages.Add(new Page { Units = Units.Inches, Width = 8.5f, Height = 11f });
            var copy = typeof(GrapeCity.ActiveReports.Win.SectionDocumentExtension).GetMethod("SetClipboard", BindingFlags.Static | BindingFlags.NonPublic);
            var stream = (MemoryStream)copy.Invoke(null, new object[] { document, typeof(ViewwinTests).Assembly, typeof(RefusingExport).FullName, 0, 1 });
            Assert.Equal(new byte[] { 1, 2, 3 }, stream.ToArray());
        }
    }
}
