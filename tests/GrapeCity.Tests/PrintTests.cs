using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using Xunit;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.Tests
{
    /// <summary>
    /// Printing on the machine's printer: the cups-pdf queue that .ci/run sets up as the default
    /// printer writes each job as a PDF under $HOME/PDF, read back by pdftotext. The section report's own run and the
    /// viewer control stay behind their licence checks: the tests begin behind them, as ViewerControlTests do.
    /// </summary>
    public class PrintTests
    {
        private static readonly Assembly Library = typeof(PageReport).Assembly;
        private static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");

        private static void OnUiThread(Action body)
        {
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(4)));
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>The UI thread's context that the viewer's parts post to (as in ViewerControlTests): Pump runs it.</summary>
        private sealed class UiQueue : System.Threading.SynchronizationContext
        {
            private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            private readonly int _thread = System.Threading.Thread.CurrentThread.ManagedThreadId;

            public override void Post(System.Threading.SendOrPostCallback d, object state) => _queue.Add(() => d(state));

            public override void Send(System.Threading.SendOrPostCallback d, object state)
            {
                if (System.Threading.Thread.CurrentThread.ManagedThreadId == _thread) { d(state); return; }
                using (var done = new System.Threading.ManualResetEventSlim())
                {
                    _queue.Add(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public void RunPosted()
            {
                while (_queue.TryTake(out var work))
                    work();
            }
        }

        private static void Pump(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddMinutes(2);
            while (!done() && DateTime.UtcNow < end)
            {
                (System.Threading.SynchronizationContext.Current as UiQueue)?.RunPosted();
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            (System.Threading.SynchronizationContext.Current as UiQueue)?.RunPosted();
            Application.DoEvents();
        }

        private static IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>A section report of cars, a text box a row, run behind its licence check (as ViewerTests do).</summary>
        private static SectionDocument CarsDocument(int rows)
        {
            var cars = new DataTable();
            cars.Columns.Add("Make");
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i);
            var section = new SectionReport();
            var detail = (Detail)section.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtMake", DataField = "Make", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            section.DataSource = cars;
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false });
            return section.Document;
        }

        /// <summary>
        /// The sheets a page of the document takes on the default printer's paper: off Windows the document's printer is
        /// virtual, so the report's paper is not set on the printer, and a page larger than the printer's own paper is
        /// printed in tiles (a Letter page on cups-pdf's A4 takes two sheets).
        /// </summary>
        private static int SheetsPerPage(SectionDocument document)
        {
            var paper = new System.Drawing.Printing.PrinterSettings().DefaultPageSettings.PaperSize;
            int Tiles(float page, int sheet) => (int)Math.Ceiling((page * 100 - 1) / sheet);
            return Tiles(document.Pages[0].Width, paper.Width) * Tiles(document.Pages[0].Height, paper.Height);
        }

        /// <summary>The PDF files cups-pdf has written so far.</summary>
        private static HashSet<string> Printed()
            => new HashSet<string>(Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder, "*.pdf") : new string[0]);

        /// <summary>
        /// Waits for the one new PDF that cups-pdf writes for a job and gives its text, a string a sheet. (The sheets come
        /// out blank here, and not for the page's scale. A section page in the default GDI mode draws its text with
        /// DrawString in a layout rectangle; on libgdiplus' print Graphics (PageUnit Display, DpiX 300, empty
        /// VisibleClipBounds) the glyphs land at one unit a point while the rectangle's clip is taken at one unit a
        /// hundredth of an inch (0.72 point), so text in a rectangle lower on the sheet is clipped away: the page leaves
        /// nothing at any scale from 1 to 1/1250, printing or not, while on a 300 DPI bitmap "Car1" shows at one inch.
        /// With PageUnit Point the same call draws. In CrossPlatform mode the sheet shows the page right-sized, its text
        /// drawn as images, which pdftotext cannot read.)
        /// </summary>
        private static string[] NewPdfPages(HashSet<string> before)
        {
            string file = null;
            var end = DateTime.UtcNow.AddSeconds(90);
            while (file == null && DateTime.UtcNow < end)
            {
                file = Printed().Except(before).FirstOrDefault();
                if (file == null)
                    System.Threading.Thread.Sleep(250);
            }
            Assert.True(file != null, "no PDF was written to " + PdfFolder);
            // cups-pdf writes the file and then closes it: wait until its size stays the same.
            long size = -1;
            while (size != new FileInfo(file).Length)
            {
                size = new FileInfo(file).Length;
                System.Threading.Thread.Sleep(500);
            }
            using (var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var text = p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return text.Split('\f').Take(text.Split('\f').Length - 1).ToArray();
            }
        }

        /// <summary>The viewer's parts, joined as the Viewer's constructor joins them (as in ViewerControlTests), on a shown form.</summary>
        private sealed class ViewerParts : IDisposable
        {
            public readonly Form Form = new Form { Size = new Size(900, 700) };
            public readonly ViewerModel Model = new ViewerModel();
            public readonly WindowsApplicationContext Context;
            public readonly ViewerViewModel ViewModel;
            public readonly ViewerApi Api;
            public readonly ToolStrip Toolbar;
            private readonly System.Threading.SynchronizationContext _saved = System.Threading.SynchronizationContext.Current;

            public ViewerParts()
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new UiQueue());
                Model.IsRunningInsideVisualStudio = () => false;
                Model.IsWpf = false;
                Context = WindowsApplicationContext.CreateViewerContext(Model);
                ViewModel = new ViewerViewModel(Context, Model);
                var pane = (Control)Create("GrapeCity.ActiveReports.Viewer.Win.Views.ReportPaneView", Context, ViewModel.PrimaryReportPane, null);
                pane.Dock = DockStyle.Fill;
                Toolbar = (ToolStrip)Create("GrapeCity.ActiveReports.Viewer.Win.Views.MainToolstrip");
                Toolbar.GetType().GetMethod("BindToModel", new[] { typeof(ToolbarViewModel), typeof(bool), typeof(ViewerModel) }).Invoke(Toolbar, new object[] { ViewModel.Toolbar, false, Model });
                Api = new ViewerApi(Model, ViewModel, Context, () => { });
                // The constructor's last step: the print dialog style that ActiveReports.config's Viewer.PrintDialogStyle names.
                IConfigurationManager configuration = new ReportingConfiguration(new DefaultConfigurationProvider());
                if (configuration.Settings["Viewer.PrintDialogStyle"] == "Standard")
                    Model.PrintingSettings |= PrintingSettings.UseStandardDialog;
                Form.Controls.Add(pane);
                Form.Controls.Add(Toolbar);
                Form.Show();
                Application.DoEvents();
            }

            private static object Create(string type, params object[] args)
                => Activator.CreateInstance(Library.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

            public void Dispose()
            {
                Api.Dispose();
                Form.Dispose();
                System.Threading.SynchronizationContext.SetSynchronizationContext(_saved);
            }
        }

        private static bool HasDarkPixel(Bitmap shot)
            => Enumerable.Range(0, shot.Width / 2).SelectMany(x => Enumerable.Range(0, shot.Height / 2).Select(y => shot.GetPixel(x * 2, y * 2))).Any(p => p.R < 80 && p.G < 80 && p.B < 80);

        /// <summary>
        /// Answers Mono's managed print dialog (System.Windows.Forms.PrintDialog) when it opens: gives the printers it
        /// lists to the answer, which returns the button to press.
        /// </summary>
        private static Timer Answer(Func<List<Control>, string> answer, List<string> printers)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Print" && f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
                if (dialog == null)
                    return;
                var controls = Descendants(dialog).ToList();
                printers.AddRange(controls.OfType<ComboBox>().SelectMany(c => c.Items.Cast<object>().Select(i => i.ToString())));
                var button = answer(controls);
                controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// SectionDocument.Print (PrintExtension) with the standard dialog: Cancel prints nothing and returns false; OK
        /// sends every page to the chosen printer, a page of the report a sheet of the PDF.
        /// </summary>
        [Fact]
        public void SectionDocumentPrintsThroughTheStandardDialogToThePrinter() => OnUiThread(() =>
        {
            var document = CarsDocument(80);
            int pages = document.Pages.Count;
            Assert.True(pages > 2);
            var settings = PrintingSettings.ShowPrintDialog | PrintingSettings.UseStandardDialog;
            var printers = new List<string>();
            var before = Printed();

            var timer = Answer(_ => "Cancel", printers);
            Assert.False(document.Print(settings));
            timer.Stop();
            Assert.Contains("PDF", printers);

            timer = Answer(_ => "OK", printers);
            Assert.True(document.Print(settings));
            timer.Stop();
            Assert.Equal(pages * SheetsPerPage(document), NewPdfPages(before).Length);
        });

        /// <summary>
        /// The viewer's Print button, as a user clicks it: with ActiveReports.config's Viewer.PrintDialogStyle
        /// Standard the viewer takes the managed print dialog (Mono's), which lists the cups-pdf printer; the page
        /// range chosen there (2 to 2) is what the printer gets: one page, printed on the viewer's printing thread.
        /// </summary>
        [Fact]
        public void ViewersPrintButtonOpensThePrintDialogAndPrintsThePagesChosen() => OnUiThread(ViewersPrintOnItsThread);

        private static void ViewersPrintOnItsThread()
        {
            var printers = new List<string>();
            var dialogs = 0;
            using (var viewer = new ViewerParts())
            {
                var document = CarsDocument(80);
                viewer.Api.LoadDocument(document);
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Model.CurrentPane.CurrentPageIndex == 0);
                Assert.True(viewer.Model.Document.PageCount > 2);
                var before = Printed();
                var timer = Answer(controls =>
                {
                    dialogs++;
                    controls.OfType<RadioButton>().Single(r => r.Text == "Pa&ges").Checked = true;
                    var range = controls.OfType<System.Windows.Forms.TextBox>().Where(t => t.Parent.Text == "Print range").OrderBy(t => t.Left).ToList();
                    range[0].Text = "2";
                    range[1].Text = "2";
                    return "OK";
                }, printers);
                viewer.Toolbar.Items["tsbPrint"].PerformClick();
                timer.Stop();
                Assert.Equal(1, dialogs);
                Assert.Contains("PDF", printers);
                Assert.Empty(viewer.Model.Errors);

                // The print runs on its own thread: the UI thread's messages are run meanwhile.
                Pump(() => Printed().Except(before).Any());
                Assert.Equal(SheetsPerPage(document), NewPdfPages(before).Length);
            }
        }

        /// <summary>
        /// The print preview: the page setup window that the print helpers hand to the advanced print dialog's
        /// Advanced button (SetupPage, as PrintExtension builds it for a section document). It opens with the first
        /// printed page drawn in its preview.
        /// </summary>
        [Fact]
        public void PrintPreviewOpensWithTheFirstPageDrawn() => OnUiThread(() =>
        {
            var saved = System.Threading.SynchronizationContext.Current;
            var queue = new UiQueue();
            System.Threading.SynchronizationContext.SetSynchronizationContext(queue);
            try
            {
                var document = CarsDocument(80);
                Type Internal(string name) => Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal." + name, true);
                object Call(string name, params object[] args) => Internal("ReportPrintHelpers").GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                    .Single(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(null, args);
                var printContext = Activator.CreateInstance(Internal("RdfPrintContext"), Activator.CreateInstance(Internal("SectionDocumentModel"), document));
                var appContext = Call("CreatePrintContext");
                var report = Call("CreateReport", document, appContext);
                var setupPage = (Action<System.Drawing.Printing.PrinterSettings>)Call("SetupPage", printContext, report, appContext);

                string title = null;
                var drawn = false;
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    queue.RunPosted();
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PageSetupForm");
                    if (form == null)
                        return;
                    title = form.Text;
                    // The preview control's picture of the page.
                    var previews = Descendants(form).Where(c => c.GetType().Name == "PreviewControl").SelectMany(Descendants).OfType<PictureBox>();
                    if (previews.Any(p => p.Image is Bitmap image && HasDarkPixel(image)))
                    {
                        drawn = true;
                        form.CancelButton.PerformClick();
                    }
                };
                timer.Start();
                setupPage(new System.Drawing.Printing.PrinterSettings());
                timer.Stop();
                Assert.Equal("Page Setup", title);
                Assert.True(drawn);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(saved);
            }
        });

        private sealed class BlankPage : PageView
        {
            public override GrapeCity.Viewer.Common.Size Size => new GrapeCity.Viewer.Common.Size(1, 1);
            public override CachedPageView AsCachable(GrapeCity.Viewer.Common.Implementation.CacheFormat format) => null;
        }

        private sealed class CountingRenderer : IDocumentRenderer
        {
            public readonly List<int> Indexes = new List<int>();

            public PageView RenderPage(int index)
            {
                Indexes.Add(index);
                return new BlankPage();
            }
        }

        /// <summary>Printing the selection (a range other than all or some pages) ends at the document's last page
        /// instead of asking for pages past it without end.</summary>
        [Fact]
        public void PrintingTheSelectionEndsAtTheLastPage()
        {
            var renderer = new CountingRenderer();
            var printer = new GrapeCity.ActiveReports.Win.Printing.Printer();
            printer.PrinterSettings.MinimumPage = 1;
            printer.PrinterSettings.MaximumPage = 3;
            printer.PrinterSettings.FromPage = 2;
            printer.PrinterSettings.ToPage = 2;
            printer.PrinterSettings.PrintRange = PrintRange.Selection;
            var pages = (IEnumerable<object>)typeof(DocumentPrinter).GetMethod("GetPrintPages", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new DocumentPrinter(renderer, printer), null);

            Assert.InRange(pages.Take(10).Count(), 1, 2);
            Assert.All(renderer.Indexes, index => Assert.InRange(index, 1, 2));
        }

        /// <summary>Pages laid out on sheets (the print preview's document) keep each bookmark on its page: with one page
        /// a sheet, the source's bookmark on page 2 (pages count from 1) stays on sheet 2.</summary>
        [Fact]
        public void LaidOutPagesKeepEachBookmarkOnItsPage()
        {
            Type Internal(string name) => Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal." + name, true);
            var source = (DocumentModel)Activator.CreateInstance(Internal("SectionDocumentModel"), new SectionDocument());
            Func<int, DocumentModel.PaperInfo> paper = i => new DocumentModel.PaperInfo(new GrapeCity.Viewer.Common.Size(8.5, 11), false);
            var laidOut = (DocumentModel)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Common.PageProcessor.PageProcessorDocument", true),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { source, Activator.CreateInstance(Internal("PageInfoLayout"), paper) }, null);

            var bookmarks = new GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode(string.Empty);
            bookmarks.Add("Second", 2, new RectangleF(0, 0, 1, 1));
            source.Bookmarks = bookmarks;

            Assert.Equal(2, laidOut.Bookmarks.Kids.Single().Page);
        }

        /// <summary>Margins converted to the GDI margins and back keep each side (both take left, right, top, bottom).</summary>
        [Fact]
        public void MarginsKeepEachSideThroughTheGdiMargins()
        {
            var conversions = Library.GetType("GrapeCity.ActiveReports.Win.Internal.PrinterConversions", true);
            var toGdi = conversions.GetMethod("ToGdi", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(GrapeCity.ActiveReports.Printing.Margins) }, null);
            var toCommon = conversions.GetMethod("ToCommon", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(System.Drawing.Printing.Margins) }, null);

            var gdi = (System.Drawing.Printing.Margins)toGdi.Invoke(null, new object[] { new GrapeCity.ActiveReports.Printing.Margins(10, 20, 30, 40) });
            Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { gdi.Left, gdi.Right, gdi.Top, gdi.Bottom });
            var common = (GrapeCity.ActiveReports.Printing.Margins)toCommon.Invoke(null, new object[] { new System.Drawing.Printing.Margins(10, 20, 30, 40) });
            Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { common.Left, common.Right, common.Top, common.Bottom });
        }

        /// <summary>A printer that is not available gives the portrait Letter size, 8.5 by 11 inches.</summary>
        [Fact]
        public void AnUnavailablePrintersPaperIsPortraitLetter()
        {
            var document = new System.Drawing.Printing.PrintDocument();
            document.PrinterSettings.PrinterName = "";
            var provider = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Win.Internal.PrintDocumentPaperSizeProvider", true), document);

            Assert.Equal(8.5f, (float)provider.GetType().GetProperty("PaperWidth").GetValue(provider));
            Assert.Equal(11f, (float)provider.GetType().GetProperty("PaperHeight").GetValue(provider));
        }

        /// <summary>Character wrap with no height bound (0) measures the whole text, as with an unlimited height.</summary>
        [Fact]
        public void CharWrapWithoutAHeightBoundMeasuresEveryLine()
        {
            var metrics = GrapeCity.ActiveReports.Win.Services.RTextMetricsFactory.Instance.CreateMetricsProvider();
            var format = new GrapeCity.ActiveReports.Drawing.StringFormatEx { WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap };
            var size = metrics.MeasureString(new GrapeCity.ActiveReports.Drawing.FontInfo("DejaVu Sans", 10), "First\nSecond", format, 5 * 1440, 0);
            (metrics as IDisposable)?.Dispose();

            Assert.Equal("First\nSecond".Length, size.CharsFitted);
            Assert.True(size.Fitted);
        }

        /// <summary>A paper kind chosen on a printer that is not installed is the one read back and saved with the
        /// printer's settings, not the first paper size of the list.</summary>
        [Fact]
        public void PaperKindChosenOnAVirtualPrinterIsReadBackAndSaved()
        {
            var printer = new GrapeCity.ActiveReports.Win.Printing.Printer { PrinterName = "<none>" };
            printer.PaperKind = PaperKind.A4;
            var saved = new MemoryStream();
            printer.SaveSettings(new BinaryWriter(saved));
            saved.Position = 0;
            var loaded = new GrapeCity.ActiveReports.Win.Printing.Printer { PrinterName = "<none>" };
            loaded.LoadSettings(new BinaryReader(saved));

            Assert.Equal(PaperKind.A4, printer.PaperKind);
            Assert.Equal(PaperKind.A4, loaded.PaperKind);
        }

        /// <summary>Null text is measured as empty text: no characters fitted, and no error.</summary>
        [Fact]
        public void NullTextIsMeasuredAsEmptyText()
        {
            var metrics = GrapeCity.ActiveReports.Win.Services.RTextMetricsFactory.Instance.CreateMetricsProvider();
            var size = metrics.MeasureString(new GrapeCity.ActiveReports.Drawing.FontInfo("DejaVu Sans", 10), null, new GrapeCity.ActiveReports.Drawing.StringFormatEx(), 5 * 1440, 0);
            (metrics as IDisposable)?.Dispose();

            Assert.Equal(0, size.CharsFitted);
        }

        /// <summary>Pages laid two to a sheet without auto-rotate turn by their own orientation: on portrait paper the
        /// landscape page 2 turns a quarter further than the portrait pages, beside it and on the next sheet.</summary>
        [Fact]
        public void PagesLaidTwoToASheetTurnByTheirOwnOrientation()
        {
            var options = GrapeCity.ActiveReports.Printing.PrintOptions.CreateDefault();
            options.PageScaling = GrapeCity.ActiveReports.Printing.PageScaling.MultiplePages;
            var portrait = new DocumentModel.PaperInfo(new GrapeCity.Viewer.Common.Size(8.5, 11), false);
            var landscape = new DocumentModel.PaperInfo(new GrapeCity.Viewer.Common.Size(11, 8.5), true);
            Func<int, DocumentModel.PaperInfo> pages = i => i == 1 ? landscape : portrait;
            var layout = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.MultiPageLayout", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { options, portrait, pages }, null);

            var rotations = new[] { 0, 1 }
                .SelectMany(sheet => ((System.Collections.IEnumerable)layout.GetType().GetMethod("GetPageLayout").Invoke(layout, new object[] { sheet })).Cast<object>())
                .Select(item => (int)item.GetType().GetField("Rotate").GetValue(item));

            Assert.Equal(new[] { 3, 0, 3, 3 }, rotations.ToArray());
        }
    }
}
