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
    /// The WinForms viewer control on a shown form under Xvfb. The control checks its licence when it is made:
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
            public readonly Control Sidebar;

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
                // The sidebar (thumbnails, document map ...) beside the pane, shown while the model's sidebar is not collapsed.
                Sidebar = (Control)Create("GrapeCity.ActiveReports.Viewer.Win.Views.SidebarView", ViewModel.Sidebar);
                Sidebar.Dock = DockStyle.Left;
                Sidebar.Width = 220;
                Sidebar.Visible = !ViewModel.SidebarCollapsed;
                ((INotifyPropertyChanged)ViewModel).PropertyChanged += (s, e) => Sidebar.Visible = !ViewModel.SidebarCollapsed;
                Form.Controls.Add(Pane);
                Form.Controls.Add(Sidebar);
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
            var provider = ((LicenseProviderAttribute)typeof(GrapeCity.ActiveReports.Viewer.Win.Viewer).GetCustomAttributes(typeof(LicenseProviderAttribute), true)[0]).LicenseProvider;
            while (!provider.IsGenericType || provider.GetGenericTypeDefinition().Name != "LicenseProviderBase`1")
                provider = provider.BaseType;
            bool shownBefore = provider.GetField("_showDialogDummy", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) != null;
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
            // The provider shows its dialog once a process: the designer's tests, which validate the viewer too, may
            // have shown it first.
            if (!shownBefore)
            {
                Assert.Contains("License Information", seen);
                Assert.Contains(seen, t => t.Contains("license not found"));
            }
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

        /// <summary>
        /// A page report (pages.rdlx: a 4x3 inch page, its title half an inch down and its table's rows down to about
        /// 2.5 inches) in the pane, its run begun behind the licence check as ViewerTests begins it: the page's ink spans
        /// inches at the zoom shown, as a section page does (it was drawn a twentieth of its size in the top left corner).
        /// </summary>
        [Fact]
        public void PageReportIsDrawnAtTheZoomShown() => OnUiThread(PageReportIsDrawnAtTheZoomShownOnItsThread);

        private static void PageReportIsDrawnAtTheZoomShownOnItsThread()
        {
            using (var viewer = new ViewerParts())
            {
                var cars = new DataTable();
                cars.Columns.Add("Make");
                cars.Columns.Add("Price", typeof(int));
                for (int i = 1; i <= 40; i++)
                    cars.Rows.Add("Car" + i, i * 10);
                var document = new GrapeCity.ActiveReports.Document.PageDocument(new PageReport(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pages.rdlx"))));
                document.LocateDataSource += (s, args) => args.Data = cars;
                var renderer = (GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsRenderingExtension", true), null, 0);
                var processed = document.GetType().GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
                renderer.Render((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)processed, null, new System.Collections.Specialized.NameValueCollection { { "Pagination", "true" } });
                var model = (DocumentModel)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveDocumentModel", true), document, renderer, null);
                model.PageCount = (int)renderer.GetType().GetProperty("RenderedPagesCount").GetValue(renderer);
                viewer.Model.Document = model;
                viewer.Model.CurrentPane.CurrentPageIndex = 0;
                Pump(() => viewer.Page == 0);

                var pageView = Descendants(viewer.Pane).Single(c => c.GetType().Name == "SinglePageView");
                pageView.Refresh();
                using (var shot = new Bitmap(pageView.Width, pageView.Height))
                {
                    pageView.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                    // The paper (white) and the dark pixels inside it, its border left out.
                    var white = Enumerable.Range(0, shot.Height).Where(y => Enumerable.Range(0, shot.Width).Any(x => shot.GetPixel(x, y).ToArgb() == System.Drawing.Color.White.ToArgb())).ToList();
                    var columns = Enumerable.Range(0, shot.Width).Where(x => white.Any(y => shot.GetPixel(x, y).ToArgb() == System.Drawing.Color.White.ToArgb())).ToList();
                    var ink = white.Skip(2).Take(white.Count - 4).Where(y => columns.Skip(2).Take(columns.Count - 4).Any(x => { var p = shot.GetPixel(x, y); return p.R < 80 && p.G < 80 && p.B < 80; })).ToList();
                    Assert.NotEmpty(ink);
                    double inch = 96 * viewer.Model.CurrentPane.ZoomValue;
                    Assert.True(ink.Last() - ink.First() > 1.5 * inch, $"ink from {ink.First()} to {ink.Last()} px at {inch} px an inch");
                }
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

        [Fact]
        public void ZoomInAndOutChangeTheZoomTheToolbarShows() => OnUiThread(ZoomInAndOutChangeTheZoomTheToolbarShowsOnItsThread);

        private static void ZoomInAndOutChangeTheZoomTheToolbarShowsOnItsThread()
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(40));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var zoomBox = ((ToolStripControlHost)viewer.Item("tstbCurrentZoom")).Control;
                double start = viewer.Model.CurrentPane.ZoomValue;
                string shown = zoomBox.Text;

                viewer.Item("tsbZoomIn").PerformClick();
                Pump(() => viewer.Model.CurrentPane.ZoomValue > start && zoomBox.Text != shown);
                double zoomedIn = viewer.Model.CurrentPane.ZoomValue;
                Assert.True(zoomedIn > start);
                Assert.Equal(viewer.ViewModel.Toolbar.ZoomValue, zoomBox.Text);
                Assert.NotEqual(shown, zoomBox.Text);

                viewer.Item("tsbZoomOut").PerformClick();
                viewer.Item("tsbZoomOut").PerformClick();
                Pump(() => viewer.Model.CurrentPane.ZoomValue < start);
                Assert.True(viewer.Model.CurrentPane.ZoomValue < start);
                Assert.Equal(viewer.ViewModel.Toolbar.ZoomValue, zoomBox.Text);
            }
        }

        [Fact]
        public void ThumbnailsShowEveryPageAndGoToTheChosenOne() => OnUiThread(ThumbnailsShowEveryPageAndGoToTheChosenOneOnItsThread);

        private static void ThumbnailsShowEveryPageAndGoToTheChosenOneOnItsThread()
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(120));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                int pages = viewer.Model.Document.PageCount.Value;

                // The toolbar's sidebar button opens the sidebar on its thumbnails tab.
                viewer.Item("tsbToogleSidebar").PerformClick();
                Pump(() => viewer.Sidebar.Visible);
                Assert.True(viewer.Sidebar.Visible);
                var thumbs = Descendants(viewer.Sidebar).Single(c => c.GetType().Name == "ThumbnailViewer");
                Pump(() => thumbs.Visible && (int)thumbs.GetType().GetProperty("PageCount").GetValue(thumbs) == pages);
                Assert.True(thumbs.Visible);
                Assert.Equal(pages, (int)thumbs.GetType().GetProperty("PageCount").GetValue(thumbs));

                // A thumbnail is the page drawn small: more than its paper colour.
                var getter = (Func<int, Image>)thumbs.GetType().GetProperty("PageGetter").GetValue(thumbs);
                var thumb = (Bitmap)getter(1);
                Assert.NotNull(thumb);
                var paper = thumb.GetPixel(0, 0);
                Assert.Contains(Enumerable.Range(0, thumb.Width).SelectMany(x => Enumerable.Range(0, thumb.Height).Select(y => thumb.GetPixel(x, y))), p => p.ToArgb() != paper.ToArgb());

                // Clicking a later thumbnail in view goes to its page.
                var indexAt = thumbs.GetType().GetMethod("IndexFromPoint", BindingFlags.Instance | BindingFlags.NonPublic);
                var hits = Enumerable.Range(0, thumbs.Height / 4).SelectMany(y => Enumerable.Range(0, thumbs.Width / 4).Select(x => new Point(x * 4, y * 4)))
                    .Select(p => new { Point = p, Index = (int)indexAt.Invoke(thumbs, new object[] { p.X, p.Y }) }).Where(h => h.Index > 0).ToList();
                Assert.NotEmpty(hits);
                var chosen = hits.Last();
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(thumbs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, chosen.Point.X, chosen.Point.Y, 0) });
                Pump(() => viewer.Page == chosen.Index);
                Assert.Equal(chosen.Index, viewer.Page);
            }
        }

        [Fact]
        public void DocumentMapListsTheGroupHeadersAndGoesToTheirPage() => OnUiThread(DocumentMapListsTheGroupHeadersAndGoesToTheirPageOnItsThread);

        private static void DocumentMapListsTheGroupHeadersAndGoesToTheirPageOnItsThread()
        {
            // Cars by make, each make's group header adding its text box's value as the page's bookmark.
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Model");
            for (int make = 1; make <= 4; make++)
                for (int i = 1; i <= 40; i++)
                    cars.Rows.Add("Make" + make, "Car" + i);
            var section = new SectionReport();
            var header = (GroupHeader)section.Sections.Add(SectionType.GroupHeader, "ghMake");
            var detail = (Detail)section.Sections.Add(SectionType.Detail, "Detail");
            section.Sections.Add(SectionType.GroupFooter, "gfMake");
            header.DataField = "Make";
            var makeBox = new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtMake", DataField = "Make", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) };
            header.Controls.Add(makeBox);
            header.Format += (s, e) => header.AddBookmark(makeBox.Text);
            detail.Height = 0.3f;
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtModel", DataField = "Model", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            section.DataSource = cars;
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false });

            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(section.Document);
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                viewer.Item("tsbToogleSidebar").PerformClick();
                Pump(() => viewer.Sidebar.Visible);
                var tocButton = Descendants(viewer.Sidebar).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == "btnToc");
                tocButton.PerformClick();
                var map = (TreeView)Descendants(viewer.Sidebar).Single(c => c.GetType().Name == "TocView");
                Pump(() => map.Visible && map.Nodes.Count == 4);
                Assert.True(map.Visible);
                Assert.Equal(new[] { "Make1", "Make2", "Make3", "Make4" }, map.Nodes.Cast<TreeNode>().Select(n => n.Text));

                // Choosing an entry goes to the page its group starts on.
                var make3 = map.Nodes[2];
                int make3Page = ((GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode)make3.Tag).Page - 1;
                Assert.True(make3Page > 0);
                map.SelectedNode = make3;
                Pump(() => viewer.Page == make3Page);
                Assert.Equal(make3Page, viewer.Page);
                Assert.Equal(section.Document.Bookmarks.Cast<GrapeCity.ActiveReports.Document.Section.Bookmark>().Single(b => b.Label == "Make3").PageNumber - 1, viewer.Page);
            }
        }

        /// <summary>What the program hands the export dialog for its viewer (the designer's ExportViewerFactory): the viewer's own export calls.</summary>
        private sealed class ExportViewer : GrapeCity.ActiveReports.Viewer.Win.Internal.Export.IExportViewer
        {
            private readonly ViewerParts _viewer;
            public readonly List<Exception> Errors = new List<Exception>();

            public ExportViewer(ViewerParts viewer) => _viewer = viewer;

            public void Export(GrapeCity.ActiveReports.Export.IDocumentExport export, FileInfo file) => _viewer.Api.Export(export, file, string.Empty);
            public int Refused;

            /// <summary>The viewer's export; the filter's own licence check refuses it, so the test then begins behind it (as ExppdfTests does).</summary>
            public void Export(GrapeCity.ActiveReports.Export.IDocumentExport export, FileStream stream)
            {
                try { _viewer.Api.Export(export, stream, string.Empty); }
                catch (LicenseException)
                {
                    Refused++;
                    export.GetType().GetMethod("ExportCore", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(export, new object[] { _viewer.Api.Document, stream, null });
                }
            }
            public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension export, GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamProvider streamProvider, System.Collections.Specialized.NameValueCollection settings)
                => _viewer.Api.Render(export, streamProvider, settings);
            public GrapeCity.ActiveReports.Document.SectionDocument Document => _viewer.Api.Document;
            public bool CanExport => _viewer.Api.CanExport;
            public IWin32Window Owner => _viewer.Form;
            public void HandleError(Exception exception) => Errors.Add(exception);
        }

        private static object Member(object item, string name) => item.GetType().GetProperty(name).GetValue(item);

        /// <summary>
        /// The viewer's export dialog (what the flat viewer's Export button opens in the designer) offers the section
        /// formats; PDF and a file name chosen in its save dialog write the viewer's document there.
        /// </summary>
        [Fact]
        public void ExportDialogWritesTheViewersDocumentAsPdf() => OnUiThread(ExportDialogWritesTheViewersDocumentAsPdfOnItsThread);

        private static void ExportDialogWritesTheViewersDocumentAsPdfOnItsThread()
        {
            // A folder of its own: listing a full /tmp, Mono's save dialog now and then failed to paint its file list (GDI+
            // GenericError), and with no handler for that Mono's Application.Exit closed every form.
            var target = Path.Combine(Path.GetTempPath(), "viewercontrol-export" + Guid.NewGuid().ToString("N"), "viewercontrol-export.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var viewer = new ViewerParts())
            using (var dialog = new GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportForm())
            {
                viewer.Api.LoadDocument(CarsDocument(60));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var exportViewer = new ExportViewer(viewer);
                var formats = (ComboBox)Descendants(dialog).Single(c => c.Name == "cboExportFormat");
                var saveDialog = (SaveFileDialog)typeof(GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportForm).GetField("dlgSaveFile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                var offered = new List<string>();
                var steps = new List<string>();
                bool chosen = false, saved = false;
                var end = DateTime.UtcNow.AddMinutes(1);
                Form FileDialogForm() => (Form)typeof(FileDialog).GetField("form", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(saveDialog);
                // The user picks PDF and OK, then names the file in the save dialog and saves.
                var user = new Timer { Interval = 200 };
                user.Tick += (s, e) =>
                {
                    if (DateTime.UtcNow > end)
                    {
                        steps.Add("timeout");
                        user.Stop();
                        FileDialogForm()?.Close();
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    else if (!chosen && dialog.Visible && formats.Items.Count > 0)
                    {
                        chosen = true;
                        offered.AddRange(formats.Items.Cast<object>().Select(i => i.ToString() + (string)Member(i, "Extension") + Member(i, "Enabled")));
                        formats.SelectedItem = formats.Items.Cast<object>().FirstOrDefault(i => (string)Member(i, "Extension") == ".pdf" && (bool)Member(i, "Enabled"));
                        steps.Add("format " + formats.SelectedItem);
                        if (formats.SelectedItem == null) { dialog.DialogResult = DialogResult.Cancel; return; }
                        // Clicked once the tick has returned: a timer does not tick again while its handler runs, and OK opens the save dialog.
                        dialog.BeginInvoke((Action)(() => Descendants(dialog).OfType<Button>().Single(b => b.Name == "btnOK").PerformClick()));
                    }
                    else if (chosen && !saved && FileDialogForm()?.Visible == true)
                    {
                        saved = true;
                        steps.Add("save dialog");
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(saveDialog)).Text = Path.GetFileName(target);
                        var save = (Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(saveDialog);
                        save.BeginInvoke((Action)(() => save.PerformClick()));
                    }
                };
                saveDialog.InitialDirectory = Path.GetDirectoryName(target);
                user.Start();
                try { dialog.Show(viewer.Form, exportViewer, GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportForm.ReportType.Section); }
                finally { user.Stop(); }

                Assert.True(chosen, string.Join("; ", steps));
                Assert.True(saved, string.Join("; ", steps) + " offered: " + string.Join(", ", offered));
                Assert.Empty(exportViewer.Errors);
                Assert.Equal(1, exportViewer.Refused);
                Assert.True(File.Exists(target));
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(target))
                {
                    Assert.Equal(viewer.Model.Document.PageCount.Value, pdf.NumberOfPages);
                    Assert.Contains("Car1", pdf.GetPage(1).Text);
                }
            }
            Directory.Delete(Path.GetDirectoryName(target), true);
        }

        /// <summary>
        /// The export dialog as it opens: the banner on top, the format box, the options grid and OK and Cancel each in a
        /// place of its own inside the dialog, captioned; each section format under its own name, and the section PDF
        /// options grouped under readable categories.
        /// </summary>
        [Fact]
        public void ExportDialogLaysOutItsFormatsAndOptionsApart() => OnUiThread(() =>
        {
            using (var dialog = new GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportForm())
            {
                dialog.Show();
                Application.DoEvents();
                var parts = dialog.Controls.Cast<Control>().ToList();
                Assert.Equal(7, parts.Count);
                Assert.All(parts, c => Assert.True(dialog.ClientRectangle.Contains(c.Bounds) && c.Width > 0 && c.Height > 0, c.Name + " " + c.Bounds + " in " + dialog.ClientSize));
                foreach (var a in parts)
                    foreach (var b in parts.Where(b => b != a))
                        Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);
                Assert.All(new[] { "btnOK", "btnCancel", "lblExportFormat", "lblExportOptions" }, n => Assert.NotEmpty(parts.Single(c => c.Name == n).Text));
                Assert.NotEmpty(dialog.Text);

                var sectionFormats = ((object[])typeof(GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportForm).GetField("_sectionExports", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog))
                    .Select(e => e.ToString()).ToList();
                Assert.NotEmpty(sectionFormats);
                Assert.Equal(sectionFormats.Count, sectionFormats.Distinct().Count());
                Assert.DoesNotContain("Section", sectionFormats);

                var categories = TypeDescriptor.GetProperties(new GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport()).Cast<PropertyDescriptor>()
                    .Where(p => p.IsBrowsable).Select(p => p.Category).Distinct().ToList();
                Assert.Contains("Security", categories);
                Assert.DoesNotContain(categories, c => c.StartsWith("Cat_"));
            }
        });

        /// <summary>Each child of the container has a place of its own (inside it, for a shown container).</summary>
        private static void AssertLaidApart(Control parent, params string[] names)
        {
            var parts = names.Select(n => parent.Controls.Cast<Control>().Single(c => c.Name == n)).ToList();
            Assert.All(parts, c => Assert.True((!parent.Visible || parent.ClientRectangle.Contains(c.Bounds)) && c.Width > 0 && c.Height > 0, parent.Name + ": " + c.Name + " " + c.Bounds + " in " + parent.ClientSize));
            foreach (var a in parts)
                foreach (var b in parts.Where(b => b != a))
                    Assert.False(a.Bounds.IntersectsWith(b.Bounds), parent.Name + ": " + a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);
        }

        /// <summary>
        /// A shown button's pixels (4 px in from its edges, read from the screen) in its back colour and in its text colour,
        /// and all of them.
        /// </summary>
        internal static (int Back, int Text, int All) ButtonPixels(Button button)
        {
            var r = button.RectangleToScreen(button.ClientRectangle);
            r.Inflate(-4, -4);
            using (var shot = new Bitmap(r.Width, r.Height))
            {
                using (var g = Graphics.FromImage(shot))
                    g.CopyFromScreen(r.Location, Point.Empty, shot.Size);
                bool Near(System.Drawing.Color a, System.Drawing.Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;
                var pixels = Enumerable.Range(0, r.Width * r.Height).Select(i => shot.GetPixel(i % r.Width, i / r.Width)).ToList();
                return (pixels.Count(p => Near(p, button.BackColor)), pixels.Count(p => Near(p, button.ForeColor)), pixels.Count);
            }
        }

        /// <summary>
        /// The viewer's error panel (its details text beside its copy and clear buttons, the details hidden while no error is shown) and the print page setup (its margins, page
        /// handling and preview on the layout tab, each margin's row, the preview's page strip) lay their controls apart.
        /// </summary>
        [Fact]
        public void ErrorPanelAndPageSetupLayTheirControlsApart() => OnUiThread(() =>
        {
            using (var viewer = new ViewerParts())
            using (var form = new Form { Size = new Size(700, 500) })
            {
                var details = Descendants(viewer.ErrorPanel).Single(c => c.Name == "_detailsPanel");
                AssertLaidApart(details, "_detailsTextBox", "_copyButton", "_clearAllButton");

                var setup = (Control)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews.PageSetupControl", true), true);
                form.Controls.Add(setup);
                form.Show();
                Application.DoEvents();
                var layout = Descendants(setup).Single(c => c.Name == "tpLayout");
                AssertLaidApart(layout, "marginsControl1", "pageHandlingControl1", "previewControl2");
                var margins = Descendants(setup).Single(c => c.Name == "gbMargins");
                AssertLaidApart(margins, "lblTop", "nudTop", "lblBottom", "nudBottom", "lblLeft", "nudLeft", "lblRight", "nudRight");
                // The preview's page strip: each item on the strip, with its tool tip.
                var strip = (ToolStrip)Descendants(setup).First(c => c.Name == "navigationToolStrip");
                Assert.Equal(new[] { "First Page", "Previous Page", "Current Page", "Next Page", "Last Page" }, strip.Items.Cast<ToolStripItem>().Select(i => i.ToolTipText));
                Assert.All(strip.Items.Cast<ToolStripItem>(), i => Assert.Equal(ToolStripItemPlacement.Main, i.Placement));
            }
        });

        /// <summary>
        /// The sidebar's search pane (its search tab) and the find dialog (the toolbar's find button, a dialog made and bound
        /// as the viewer makes it): the question, search box, options and results over the list and the buttons, the find
        /// box and its buttons, the options and Cancel, each in a place of its own; the pane's Find and Clear show their captions,
        /// and a search that finds nothing shows the nothing-found text in the results list.
        /// </summary>
        [Fact]
        public void SearchPaneAndFindDialogLayTheirControlsApart() => OnUiThread(() =>
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(90));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var findType = Library.GetType("GrapeCity.ActiveReports.Viewer.Win.Views.FindDialogForm", true);
                using (var find = (Form)Activator.CreateInstance(findType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { viewer.Model.UITheme }, null))
                {
                    findType.GetProperty("OwnerControl").SetValue(find, viewer.Form);
                    findType.GetMethod("BindToModel").Invoke(find, new object[] { viewer.ViewModel.FindDialog });
                    viewer.Item("tsbFind").PerformClick();
                    Pump(() => find.Visible);
                    Assert.True(find.Visible);
                    // Its code docks each control into its rows: what is shown (the box and its label, Previous and
                    // Next, the options, Cancel) lies apart inside the dialog.
                    var shown = new[] { "lblFind", "tbSearch", "btnPrev", "btnNext", "cbMatchCase", "cbMatchWholeWord", "btnCancel" }
                        .Select(n => Descendants(find).Single(c => c.Name == n)).ToDictionary(c => c.Name, c => find.RectangleToClient(c.Parent.RectangleToScreen(c.Bounds)));
                    Assert.All(shown, c => Assert.True(find.ClientRectangle.Contains(c.Value) && c.Value.Width > 20 && c.Value.Height > 10, c.Key + " " + c.Value + " in " + find.ClientSize));
                    foreach (var x in shown)
                        foreach (var y in shown.Where(y => y.Key != x.Key))
                            Assert.False(x.Value.IntersectsWith(y.Value), x.Key + " " + x.Value + " over " + y.Key + " " + y.Value);
                }

                viewer.Item("tsbToogleSidebar").PerformClick();
                Pump(() => viewer.Sidebar.Visible);
                var tabs = (ToolStrip)Descendants(viewer.Sidebar).Single(c => c.Name == "menuButtons");
                tabs.Items["btnSearch"].PerformClick();
                var search = Descendants(viewer.Sidebar).Single(c => c.Name == "SearchPaneView");
                Pump(() => search.Visible);
                AssertLaidApart(search, "tableLayoutPanel1", "tableLayoutPanel2", "panel1");
                var question = Descendants(search).Single(c => c.Name == "tableLayoutPanel1");
                AssertLaidApart(question, "lblQuestion", "tbSearch", "gbAdditional", "lblResults");
                AssertLaidApart(Descendants(search).Single(c => c.Name == "gbAdditional"), "cbMatchCase", "cbMatchWholeWord");
                AssertLaidApart(Descendants(search).Single(c => c.Name == "panel2"), "btnFind", "btnClear");
                // Both buttons are drawn in their colours, their captions (white) on them.
                Descendants(search).Single(c => c.Name == "tbSearch").Text = "Car";
                Application.DoEvents();
                foreach (var button in new[] { "btnFind", "btnClear" }.Select(n => (Button)Descendants(search).Single(c => c.Name == n)))
                {
                    var (back, text, all) = ButtonPixels(button);
                    Assert.True(back > all / 2 && text > 10, button.Name + " '" + button.Text + "': " + back + " back, " + text + " text of " + all);
                }
                var list = (ListBox)Descendants(search).Single(c => c.Name == "listResults");
                Assert.True(list.Height > 40);
                // A search that finds nothing: the list shows the nothing-found text (its dark pixels) over its client area. The
                // results come through the viewer's UI context, which a form made since has put out of place as the thread's.
                System.Threading.SynchronizationContext.SetSynchronizationContext(viewer.Context.Context);
                Descendants(search).Single(c => c.Name == "tbSearch").Text = "Gannet stack";
                ((Button)Descendants(search).Single(c => c.Name == "btnFind")).PerformClick();
                Pump(() => viewer.ViewModel.Sidebar.SearchPane.Status == FindStatus.NotFound);
                list.Refresh();
                // The band the text is centred in, clear of the scroll bar's arrows.
                var r = list.RectangleToScreen(new Rectangle(list.ClientSize.Width / 4, 0, list.ClientSize.Width / 2, 40));
                using (var shot = new Bitmap(r.Width, r.Height))
                {
                    using (var g = Graphics.FromImage(shot))
                        g.CopyFromScreen(r.Location, Point.Empty, shot.Size);
                    Assert.Contains(Enumerable.Range(0, r.Width * r.Height).Select(i => shot.GetPixel(i % r.Width, i / r.Width)), p => p.R < 80 && p.G < 80 && p.B < 80);
                }
            }
        });

        /// <summary>
        /// The touch mode toolbar (the viewer shows it in place of the main one in touch mode) holds its buttons at their finger
        /// size, each in a place of its own and named by its tooltip; the main toolbar's annotation tools are named by theirs.
        /// </summary>
        [Fact]
        public void TouchToolbarAndAnnotationToolsShowTheirButtonsSizedAndNamed() => OnUiThread(() =>
        {
            using (var viewer = new ViewerParts())
            {
                // Joined as the viewer's constructor joins it, shown in the main toolbar's place.
                var touch = (ToolStrip)Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Win.Views.TouchModeToolstrip", true), true);
                touch.GetType().GetMethod("BindToModel").Invoke(touch, new object[] { viewer.ViewModel.Toolbar, false });
                viewer.Toolbar.Visible = false;
                viewer.Form.Controls.Add(touch);
                Application.DoEvents();
                var buttons = touch.Items.Cast<ToolStripItem>().Where(i => i.Available && i.Placement == ToolStripItemPlacement.Main && (i is ToolStripButton || i is ToolStripDropDownButton)).ToList();
                Assert.True(buttons.Count > 10, buttons.Count + " buttons");
                // The sort-and-filter button stands in both toolbars.
                Assert.Contains(buttons, b => b.Name == "tsbSortAndFilter");
                Assert.NotNull(viewer.Item("tsbSortAndFilter"));
                Assert.All(buttons, b => Assert.True(b.Width >= 48 && !string.IsNullOrEmpty(b.ToolTipText), b.Name + " " + b.Bounds + " '" + b.ToolTipText + "'"));
                foreach (var a in buttons)
                    foreach (var b in buttons.Where(b => b != a))
                        Assert.False(a.Bounds.IntersectsWith(b.Bounds), a.Name + " " + a.Bounds + " over " + b.Name + " " + b.Bounds);

                var tools = ((ToolStripDropDownItem)viewer.Item("tsbAnnotations")).DropDown.Items.Cast<ToolStripItem>().ToList();
                Assert.Equal(7, tools.Count);
                Assert.All(tools, t => Assert.False(string.IsNullOrEmpty(t.ToolTipText), t.Name));
            }
        });

        /// <summary>
        /// The flat viewer (the flat designer's preview) lays out its toolbar: the back button, the command buttons side by side
        /// over their scroll bar and the zoom buttons at the right, each in a place of its own, every button named by its tooltip
        /// and the mode buttons captioned.
        /// </summary>
        [Fact]
        public void FlatViewersToolbarLaysItsButtonsApart() => OnUiThread(() =>
        {
            using (var form = new Form { Size = new Size(1100, 400) })
            {
                var flat = new GrapeCity.ActiveReports.Viewer.Win.FlatViewer { Dock = DockStyle.Fill };
                form.Controls.Add(flat);
                form.Show();
                Application.DoEvents();
                var bar = Descendants(flat).Single(c => c.GetType().Name == "FlatToolStripContainer");
                Control Part(string name) => Descendants(bar).Single(c => c.Name == name);
                AssertLaidApart(Part("mainPanel"), "groupPanel1", "groupPanel2", "groupPanel3");
                AssertLaidApart(Part("groupPanel1"), "backBtn", "separator1");
                AssertLaidApart(Part("groupPanel2"), "scrolledPanel", "scrollbar");
                var commands = Part("scrolledPanel");
                AssertLaidApart(commands, commands.Controls.Cast<Control>().Where(c => c.Visible).Select(c => c.Name).ToArray());
                Assert.Contains(Part("pagesTextBox"), Part("pagesPanel").Controls.Cast<Control>());
                AssertLaidApart(Part("groupPanel3"), "zoomOutBtn", "zoomBtn", "zoomInBtn");
                var toolTip = (ToolTip)bar.GetType().GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar);
                Assert.All(Descendants(bar).OfType<Button>().Where(b => b.Visible), b => Assert.False(string.IsNullOrEmpty(toolTip.GetToolTip(b)), b.Name));
                Assert.All(new[] { "viewModeDDBtn", "mouseModeBtn" }, n => Assert.NotEmpty(Part(n).Text));
            }
        });

        [Fact]
        public void SectionReportPromptsItsParameterThroughTheWinFormsUiService() => OnUiThread(SectionReportPromptsItsParameterThroughTheWinFormsUiServiceOnItsThread);

        private static void SectionReportPromptsItsParameterThroughTheWinFormsUiServiceOnItsThread()
        {
            // The service the section report finds by name in its WinForms assembly (this library) and prompts through;
            // it asks for it on Windows only, so here the test hands it the service that same lookup finds.
            var services = new object[6];
            typeof(SectionReport).Assembly.GetType("GrapeCity.ActiveReports.Tools.WinCoreTools", true).GetMethod("GetServices", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, services);
            Assert.Equal("WinFormsUiService", services[0]?.GetType().Name);
            var uiService = typeof(SectionReport).GetField("UiService", BindingFlags.Static | BindingFlags.NonPublic);
            var savedService = uiService.GetValue(null);
            uiService.SetValue(null, services[0]);
            var section = new SectionReport();
            var detail = (Detail)section.Sections.Add(SectionType.Detail, "Detail");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtMake", DataField = "param:Make", Size = new SizeF(2, 0.25f) });
            section.Parameters.Add(new GrapeCity.ActiveReports.SectionReportModel.Parameter { Key = "Make", Prompt = "Make:", PromptUser = true, DefaultValue = "Car1" });
            bool? cancelled = null;
            section.ParameterUIClosed += (s, c) => cancelled = c;
            var seen = new List<string>();
            // The user reads the prompt, types a make into its box and presses OK.
            var user = new Timer { Interval = 200 };
            user.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ParamPromptDialog" && f.Visible);
                if (dialog == null) return;
                user.Stop();
                seen.AddRange(Descendants(dialog).Select(c => c.Text));
                Descendants(dialog).OfType<System.Windows.Forms.TextBox>().Single().Text = "Car7";
                dialog.BeginInvoke((Action)(() => Descendants(dialog).OfType<Button>().Single(b => b.Name == "btnOK").PerformClick()));
            };
            user.Start();
            // The report's own licence check stays in force: its run begins behind it, as ViewerTests does.
            try { typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false }); }
            finally { user.Stop(); uiService.SetValue(null, savedService); }

            Assert.Contains("Make:", seen);
            Assert.Contains("Car1", seen);
            Assert.False(cancelled);
            Assert.Equal("Car7", section.Parameters["Make"].Value);
            Assert.Equal("Car7", ((GrapeCity.ActiveReports.SectionReportModel.TextBox)detail.Controls["txtMake"]).Value);
        }

        /// <summary>
        /// The viewer's shortcut table (made over the toolbar's model as the Viewer's constructor makes it): Ctrl with the
        /// main keyboard's plus key zooms in, as Ctrl with the keypad's plus does.
        /// </summary>
        [Fact]
        public void CtrlWithTheMainKeyboardsPlusZoomsIn() => OnUiThread(() =>
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(40));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var shortcuts = Activator.CreateInstance(Library.GetType("GrapeCity.ActiveReports.Viewer.Win.ToolbarShortcutsStorage", true), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { viewer.ViewModel.Toolbar }, null);
                var shortcut = (ViewerShortcut)shortcuts.GetType().GetMethod("GetViewerShortcut", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Keys) }, null)
                    .Invoke(shortcuts, new object[] { Keys.Control | Keys.Oemplus });
                Assert.NotNull(shortcut);
                double start = viewer.Model.CurrentPane.ZoomValue;
                ((Action)typeof(ViewerShortcut).GetField("Action", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shortcut))();
                Pump(() => viewer.Model.CurrentPane.ZoomValue > start);
                Assert.True(viewer.Model.CurrentPane.ZoomValue > start);
            }
        });

        /// <summary>
        /// A swipe (a pan gesture that ends with speed) on the single page view turns the page while the viewer scrolls;
        /// with the viewer's scrolling turned off the pan is refused at its start, and its end turns no page.
        /// </summary>
        [Fact]
        public void SwipeTurnsThePageOnlyWhenItsPanWasTaken() => OnUiThread(() =>
        {
            using (var viewer = new ViewerParts())
            {
                viewer.Api.LoadDocument(CarsDocument(120));
                Pump(() => viewer.Model.Report?.LoadState == LoadState.Completed && viewer.Page == 0);
                var pageView = Descendants(viewer.Pane).Single(c => c.GetType().Name == "SinglePageView");
                var behaviors = pageView.GetType().GetProperty("Behavior", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pageView);
                var infoType = Library.GetType("GrapeCity.ActiveReports.Viewer.Win.Behaviors.NativeMethods+GESTUREINFO", true);
                var argsType = Library.GetType("GrapeCity.ActiveReports.Viewer.Win.Behaviors.GestureEventArgs", true);
                var pan = Enum.Parse(Library.GetType("GrapeCity.ActiveReports.Viewer.Win.Behaviors.GestureType", true), "Pan");
                Action<uint, ulong> gesture = (flags, arguments) =>
                {
                    var info = Activator.CreateInstance(infoType);
                    infoType.GetField("dwFlags", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, flags);
                    infoType.GetField("ullArguments", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, arguments);
                    var e = Activator.CreateInstance(argsType, pan, null, null, (Func<Point, Point>)(p => p), info);
                    behaviors.GetType().GetMethod("OnGesture").Invoke(behaviors, new[] { e });
                };
                // Begin (GF_BEGIN), then end (GF_END with GF_INERTIA) at a speed of 20 to the left (-20 as 16 bits): the next page.
                Action swipe = () => { gesture(1, 0); gesture(4 | 2, (ulong)0xFFEC << 32); };

                swipe();
                Pump(() => viewer.Page == 1);
                Assert.Equal(1, viewer.Page);

                viewer.Model.ScrollbarEnabled = false;
                Pump(() => true);
                swipe();
                for (int i = 0; i < 10; i++)
                    Pump(() => true);
                Assert.Equal(1, viewer.Page);
            }
        });
    }
}
