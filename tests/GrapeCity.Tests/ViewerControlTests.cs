using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using Xunit;
using ViewerDocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The WinForms viewer control (issue 15) on a shown form under Xvfb. The control checks its licence when it is made:
    /// unlicensed it shows the licence dialog and is refused. Behind the check, the tests build the control's own parts
    /// as its constructor joins them (the application context, the view model, the report pane, the main toolbar and the
    /// error panel over one ViewerModel, and the ViewerApi its LoadDocument/Export calls) and drive them as a user does.
    /// </summary>
    public class ViewerControlTests
    {
        private static readonly Assembly Library = typeof(PageReport).Assembly;

        /// <summary>Runs a test's windows on a thread of their own (STA), as ImportsTests runs the import wizard.</summary>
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
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)));
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// The UI thread's context the viewer's parts post their updates to (Mono's WindowsFormsSynchronizationContext
        /// serves only the first thread of the process that made a window): Pump runs what is posted.
        /// </summary>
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

        /// <summary>Runs the form's messages and the posted updates until the condition holds (two minutes at most).</summary>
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

        private static GrapeCity.ActiveReports.Document.SectionDocument CarsDocument(int rows)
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
            // The report's own licence check stays in force: its run begins behind it, as ViewerTests does.
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false });
            return section.Document;
        }

        /// <summary>The viewer's parts, joined as the Viewer's constructor joins them, on a shown form.</summary>
        private sealed class ViewerParts : IDisposable
        {
            public readonly Form Form = new Form { Size = new Size(900, 700) };
            public readonly ViewerModel Model = new ViewerModel();
            public readonly WindowsApplicationContext Context;
            public readonly ViewerViewModel ViewModel;
            public readonly ViewerApi Api;
            public readonly ToolStrip Toolbar;
            public readonly Control Pane;
            public readonly Control ErrorPanel;

            private readonly System.Threading.SynchronizationContext _saved = System.Threading.SynchronizationContext.Current;

            public ViewerParts()
            {
                // The UI thread's context, as Application.Run gives a program: the model posts its updates there.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new UiQueue());
                Model.IsRunningInsideVisualStudio = () => false;
                Model.IsWpf = false;
                Context = WindowsApplicationContext.CreateViewerContext(Model);
                ViewModel = new ViewerViewModel(Context, Model);
                Pane = (Control)Create("GrapeCity.ActiveReports.Viewer.Win.Views.ReportPaneView", Context, ViewModel.PrimaryReportPane, null);
                Pane.Dock = DockStyle.Fill;
                Toolbar = (ToolStrip)Create("GrapeCity.ActiveReports.Viewer.Win.Views.MainToolstrip");
                Toolbar.GetType().GetMethod("BindToModel", new[] { typeof(ToolbarViewModel), typeof(bool), typeof(ViewerModel) }).Invoke(Toolbar, new object[] { ViewModel.Toolbar, false, Model });
                ErrorPanel = (Control)Create("GrapeCity.ActiveReports.Viewer.Win.Controls.ErrorPanel", Context, Model);
                ErrorPanel.Dock = DockStyle.Top;
                ErrorPanel.GetType().GetMethod("BindToModel").Invoke(ErrorPanel, new object[] { ViewModel.ErrorPane });
                Api = new ViewerApi(Model, ViewModel, Context, () => { });
                Form.Controls.Add(Pane);
                Form.Controls.Add(ErrorPanel);
                Form.Controls.Add(Toolbar);
                Form.Show();
                Application.DoEvents();
            }

            private static object Create(string type, params object[] args)
                => Activator.CreateInstance(Library.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

            public ToolStripItem Item(string name) => Toolbar.Items[name];

            public int? Page => Model.CurrentPane.CurrentPageIndex;

            public void Dispose()
            {
                Api.Dispose();
                Form.Dispose();
                System.Threading.SynchronizationContext.SetSynchronizationContext(_saved);
            }
        }

        [Fact]
        public void ViewerWithoutLicenceShowsTheLicenceDialogAndIsRefused() => OnUiThread(ViewerWithoutLicenceShowsTheLicenceDialogAndIsRefusedOnItsThread);

        private static void ViewerWithoutLicenceShowsTheLicenceDialogAndIsRefusedOnItsThread()
        {
            var seen = new List<string>();
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                {
                    seen.Add(dialog.Text);
                    seen.AddRange(dialog.Controls.Cast<Control>().Select(c => c.Text));
                    dialog.Close();
                }
            };
            closer.Start();
            // In the program the refusal ends the process after the dialog; in a designer's context (as here) the
            // same check throws.
            var saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
            try
            {
                var refusal = Assert.Throws<LicenseException>(() => new GrapeCity.ActiveReports.Viewer.Win.Viewer());
                Assert.Contains("Viewer", refusal.Message);
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
                closer.Stop();
            }
            Assert.Contains("License Information", seen);
            Assert.Contains(seen, t => t.Contains("license not found"));
        }

        [Fact]
        public void SectionReportOpensInTheViewerAndPagesThroughIt() => OnUiThread(SectionReportOpensInTheViewerAndPagesThroughItOnItsThread);

        private static void SectionReportOpensInTheViewerAndPagesThroughItOnItsThread()
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(120));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                int pages = viewer.Model.Document.PageCount.Value;
                Assert.True(pages > 2);

                // The first page is drawn: the pane's page view paints dark (text) pixels.
                var pageView = Descendants(viewer.Pane).Single(c => c.GetType().Name == "SinglePageView");
                using (var shot = new Bitmap(pageView.Width, pageView.Height))
                {
                    pageView.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                    Assert.Contains(Enumerable.Range(0, shot.Width / 2).SelectMany(x => Enumerable.Range(0, shot.Height / 2).Select(y => shot.GetPixel(x * 2, y * 2))), p => p.R < 80 && p.G < 80 && p.B < 80);
                }

                viewer.Item("tsbNextPage").PerformClick();
                Pump(() => viewer.Page == 1);
                Assert.Equal(1, viewer.Page);
                viewer.Item("tsbLastPage").PerformClick();
                Pump(() => viewer.Page == pages - 1);
                Assert.Equal(pages - 1, viewer.Page);
                Assert.False(viewer.ViewModel.Toolbar.GoNextPage.CanExecute(null));

                // The page number box: a number and Enter go to that page.
                var number = (ToolStripTextBox)viewer.Item("tstbCurrent");
                number.Text = "2";
                typeof(ToolStripControlHost).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(KeyEventArgs) }, null)
                    .Invoke(number, new object[] { new KeyEventArgs(Keys.Enter) });
                Pump(() => viewer.Page == 1);
                Assert.Equal(1, viewer.Page);
                Assert.StartsWith("2", number.Text);

                // Find: the find dialog's model locates the text on a later page, goes there and highlights it.
                var find = viewer.ViewModel.FindDialog;
                find.SearchString = "Car97";
                find.FindNext.Execute(null);
                Pump(() => viewer.Model.Document.HighlightSearchResult != null && viewer.Page > 1);
                var found = viewer.Model.Document.HighlightSearchResult;
                Assert.NotNull(found);
                Assert.Equal("Car97", viewer.Model.Document.GetItemText(found));
                Assert.Equal(found.PageIndex, viewer.Page);
            }
        }

        [Fact]
        public void ViewersExportWritesTheDocumentsPagesInItsRange() => OnUiThread(ViewersExportWritesTheDocumentsPagesInItsRangeOnItsThread);

        private static void ViewersExportWritesTheDocumentsPagesInItsRangeOnItsThread()
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(60));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var all = new FileInfo(Path.Combine(Path.GetTempPath(), "viewercontrol-all.html"));
                var first = new FileInfo(Path.Combine(Path.GetTempPath(), "viewercontrol-first.html"));

                viewer.Api.Export(new GrapeCity.ActiveReports.Export.Html.Section.HtmlExport(), all, string.Empty);
                viewer.Api.Export(new GrapeCity.ActiveReports.Export.Html.Section.HtmlExport(), first, "1");

                // The section HTML export writes a text's lines (here a character a line) with breaks between them.
                var allText = File.ReadAllText(all.FullName).Replace("<br />", "");
                Assert.Contains("Car1", allText);
                Assert.Contains("Car60", allText);
                var firstText = File.ReadAllText(first.FullName).Replace("<br />", "");
                Assert.Contains("Car1", firstText);
                Assert.DoesNotContain("Car60", firstText);
            }
        }
    }
}
