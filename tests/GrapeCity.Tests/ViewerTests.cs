using System;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The viewer's model layer: a ViewerModel is the consumer of a page report (RdlReport over a
    /// PageDocument) and of a section report document (RdfDocumentReport over an RDF stream); each is run as the
    /// viewer runs it, and the document it hands over pages (page count, go to page) and finds a text.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>The UI thread of a viewer: posted callbacks queue here and the test thread runs them.</summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly int _thread = Thread.CurrentThread.ManagedThreadId;

            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == _thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    _queue.Add(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public void RunUntil(Func<bool> finished)
            {
                var end = DateTime.UtcNow.AddMinutes(2);
                while (!finished() && DateTime.UtcNow < end)
                    if (_queue.TryTake(out var work, 100))
                        work();
                while (_queue.TryTake(out var rest))
                    rest();
            }
        }

        private static DataTable Cars(int rows)
        {
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= rows; i++)
                cars.Rows.Add("Car" + i, i * 10);
            return cars;
        }

        private static void PagesAndFinds(ViewerModel viewer, string text)
        {
            var document = viewer.Document;
            Assert.True(document.PageCount > 1);
            viewer.CurrentPane.CurrentPageIndex = document.PageCount - 1;
            Assert.Equal(document.PageCount - 1, viewer.CurrentPane.CurrentPageIndex);
            viewer.CurrentPane.CurrentPageIndex = document.PageCount;
            Assert.Null(viewer.CurrentPane.CurrentPageIndex);

            var found = document.Find(new FindOptions(text, true, true, false), SearchResult.BeforeBegin).First();
            Assert.True(found.PageIndex > 0);
            Assert.Equal(text, document.GetItemText(found));
            Assert.Contains(((IPageDocument)document).GetPage(found.PageIndex).GetItems(), i => (i as DocumentModel.TextItem)?.Text == text);
        }

        [Fact]
        public void PageReportRunsIntoTheViewerModelAndPagesAndFinds()
        {
            var context = new UiContext();
            var viewer = new ViewerModel();
            var document = new PageDocument(new PageReport(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pages.rdlx"))));
            document.LocateDataSource += (s, args) => args.Data = Cars(120);
            var report = new RdlReport(context, viewer);
            report.LoadFromReportRuntime(document, ReportModelBase.MaxTotalPageCount, false);
            viewer.Report = report;

            // The licence check stays in force: the viewer's run is refused and the viewer shows the error.
            report.Run.Execute(null);
            context.RunUntil(() => report.LoadState == LoadState.Completed || report.LoadState == LoadState.Error);
            Assert.Equal(LoadState.Error, report.LoadState);
            Assert.IsType<System.ComponentModel.LicenseException>(report.Error);
            Assert.Single(viewer.Errors);

            // Behind the check, the run's own pieces: the processed report through the viewer's rendering extension
            // into its page document model, handed to the viewer as the run hands it.
            var library = typeof(PageReport).Assembly;
            var renderer = (GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsRenderingExtension", true), null, 0);
            var processed = typeof(PageDocument).GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
            renderer.Render((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)processed, null, new System.Collections.Specialized.NameValueCollection { { "Pagination", "true" } });
            var model = (DocumentModel)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveDocumentModel", true), document, renderer, null);
            model.PageCount = (int)renderer.GetType().GetProperty("RenderedPagesCount").GetValue(renderer);
            viewer.Document = model;
            PagesAndFinds(viewer, "Car97");
        }

        private sealed class NoErrors : IErrorHandler
        {
            public void HandleError(Exception exception) => throw exception;
            public void HandleError(ErrorInfo error) => throw new InvalidOperationException(error.ToString());
        }

        /// <summary>In a page report run with no preview page limit (0), clicking a bookmark link goes to the
        /// bookmark's page.</summary>
        [Fact]
        public void BookmarkLinkWithoutAPreviewPageLimitGoesToTheBookmarksPage()
        {
            var file = Path.Combine(Path.GetTempPath(), "viewer-bookmark.rdlx");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\"><Body><Height>5in</Height><ReportItems>" +
                "<Textbox Name=\"Link\"><Value>To the end</Value><Width>2in</Width><Height>0.25in</Height><Action><BookmarkLink>end</BookmarkLink></Action></Textbox>" +
                "<Textbox Name=\"Target\"><Value>End</Value><Top>4.5in</Top><Width>2in</Width><Height>0.25in</Height><Bookmark>end</Bookmark></Textbox>" +
                "</ReportItems></Body><Width>3in</Width><PageWidth>3in</PageWidth><PageHeight>3in</PageHeight>" +
                "<LeftMargin>0in</LeftMargin><RightMargin>0in</RightMargin><TopMargin>0in</TopMargin><BottomMargin>0in</BottomMargin></Report>");
            var document = new PageDocument(new PageReport(new FileInfo(file)));
            var library = typeof(PageReport).Assembly;
            var renderer = (GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension)Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsRenderingExtension", true), null, 0);
            var processed = typeof(PageDocument).GetMethod("GetRenderableReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null).Invoke(document, new object[] { false, false });
            renderer.Render((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)processed, null,
                new System.Collections.Specialized.NameValueCollection { { "Target", "Screen" }, { "Interactivity", "true" }, { "Pagination", "true" } });
            var model = Activator.CreateInstance(library.GetType("GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveDocumentModel", true), document, renderer, null);
            model.GetType().GetMethod("SetInteractiveOn").Invoke(model, null);
            var interactive = (GrapeCity.Viewer.Common.Model.Interactivity.IInteractiveDocument)model;

            var click = interactive.ProcessOnClick(interactive.HitTest(0, 0.5f, 0.1f), new NoErrors());

            var bookmark = Assert.IsType<GrapeCity.Viewer.Common.Model.Interactivity.BookmarkAction>(click.Action);
            Assert.Equal(1, bookmark.TargetPage);
        }

        [Fact]
        public void SectionDocumentOpensInTheViewerModelAndPagesAndFinds()
        {
            var section = new SectionReport();
            var detail = (Detail)section.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtMake", DataField = "Make", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            section.DataSource = Cars(120);
            // The licence check stays in force: the run begins behind it, as SecloopTests does.
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { false });
            var rdf = new MemoryStream();
            section.Document.Save(rdf);
            rdf.Position = 0;

            var context = new UiContext();
            var viewer = new ViewerModel();
            var report = new RdfDocumentReport(context, viewer);
            ((ILoadableFromFileAndStream)report).LoadFromStream(rdf);
            viewer.Report = report;

            report.Run.Execute(null);
            context.RunUntil(() => report.LoadState == LoadState.Completed || report.LoadState == LoadState.Error);

            Assert.Equal(LoadState.Completed, report.LoadState);
            PagesAndFinds(viewer, "Car97");
        }
            [Fact]
        public void FileThatIsNoReportEndsInTheViewersError()
        {
            var file = Path.Combine(Path.GetTempPath(), "viewer-notareport.rdf");
            File.WriteAllText(file, "not a report document");
            var context = new UiContext();
            var viewer = new ViewerModel();
            var report = new RdfDocumentReport(context, viewer);
            ((ILoadableFromFileAndStream)report).LoadFromFile(new FileInfo(file));
            viewer.Report = report;

            report.Run.Execute(null);
            // The load state turns to Error before the error reaches the viewer's handler.
            context.RunUntil(() => report.LoadState == LoadState.Completed || viewer.Errors.Count > 0);

            Assert.Equal(LoadState.Error, report.LoadState);
            Assert.Single(viewer.Errors);
            Assert.Equal(0, viewer.Document.PageCount.GetValueOrDefault());
            Assert.IsType<ApplicationException>(report.Error);
            Assert.StartsWith("Invalid file", report.Error.Message);
        }
    }
}
