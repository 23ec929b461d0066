/*
 * Builds page renderers for a document, sharing one bookmark service, image store, font factory
 * and text metrics provider across every recorded page. For a recorded page, CreateCanvas must be
 * called first. Drawing onto the returned canvas writes into an in-memory stream, and Render later
 * replays those bytes onto a target canvas. A delegate page instead forwards Render to a drawing
 * action supplied by the caller.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class PageDocument2
    {
        private readonly BookmarkService _bookmarkService;
        private readonly InteractiveMetaCanvas.ImageStore _images;
        private readonly ITextMetricsProvider _metrics;

        public PageDocument2(BookmarkService bookmarkService, IFontsFactory fonts, ITextMetricsProvider metricsProvider)
        {
            _bookmarkService = bookmarkService;
            // A single image store per document is handed both to each recording canvas and to
            // each replay, so all pages record images into and read them from the same store.
            _images = new InteractiveMetaCanvas.ImageStore();
            Fonts = fonts;
            _metrics = metricsProvider;
        }

        IFontsFactory Fonts { get; }

        public IPageRenderer AddPage()
        {
            return new RecordedPage(this, _metrics);
        }

        /// <summary>
        /// Unlike the parameterless overload, nothing is recorded here; the page draws by calling
        /// renderPage each time it is rendered.
        /// </summary>
        public IPageRenderer AddPage(Action<IDrawingCanvas, TargetDeviceKind> renderPage)
        {
            return new DelegatePage(renderPage);
        }

        private class DelegatePage : IPageRenderer
        {
            private readonly Action<IDrawingCanvas, TargetDeviceKind> _renderPage;

            public DelegatePage(Action<IDrawingCanvas, TargetDeviceKind> renderPage)
            {
                _renderPage = renderPage;
            }

            public IDrawingCanvas CreateCanvas()
            {
                return null!;
            }

            public IInteractivityProvider Interactivity { get { return null!; } }

            public void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind)
            {
                _renderPage(canvas, deviceKind);
            }
        }

        private class RecordedPage : IPageRenderer
        {
            private readonly PageDocument2 _document;
            private Action<IDrawingCanvas, TargetDeviceKind>? _draw;
            private readonly ITextMetricsProvider _metrics;
            /// <summary>
            /// Collects interactive actions while the page is being recorded and is exposed as this
            /// page's Interactivity.
            /// </summary>
            private readonly ActionCollector _pageInteractivity;

            public RecordedPage(PageDocument2 document, ITextMetricsProvider metricsProvider)
            {
                _pageInteractivity = new ActionCollector();
                _document = document;
                _metrics = metricsProvider;
            }

            public IDrawingCanvas CreateCanvas()
            {
                // A fresh delayed-content holder is created per canvas and captured by the replay
                // closure, so recording and replay use the same instance.
                ReportMetaCanvas.DelayedContent delayedContent = new ReportMetaCanvas.DelayedContent(_document._bookmarkService);
                MemoryStream pageMemoryStream = new MemoryStream();
                var canvas = InteractiveMetaCanvas.Create(pageMemoryStream, delayedContent, _document._images, _pageInteractivity,
                    _document.Fonts);
                // Replaces any earlier replay action, so calling CreateCanvas again discards this
                // page's previous recording.
                _draw = (c, deviceKind) =>
                {
                    // The recorded bytes are copied into a new stream positioned at zero on every
                    // render, so each replay reads from the start and repeated renders do not
                    // depend on the recording stream's position.
                    using (var reportMemoryStream = new MemoryStream(pageMemoryStream.ToArray()))
                    {
                        c.DrawMetaStream(reportMemoryStream, delayedContent, _document._images, deviceKind, _metrics);
                    }
                };
                return canvas;
            }

            public IInteractivityProvider Interactivity
            {
                get { return _pageInteractivity; }
            }

            public void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind)
            {
                // Does nothing if CreateCanvas has not been called yet, because no replay action
                // exists at that point.
                _draw?.Invoke(canvas, deviceKind);
            }
        }
    }
}
