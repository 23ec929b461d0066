/*
 * Produces page renderers in two ways. DelegatePage simply runs a caller-supplied drawing
 * callback. RecordedPage hands out a canvas that records drawing into an in-memory meta stream and
 * replays that stream onto whatever canvas Render receives. All recorded pages of one document
 * share its image store, fonts factory and DelayedContent. A recorded page draws nothing until
 * CreateCanvas has been called.
 */
using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;
using IPageInteractivity = GrapeCity.ActiveReports.Viewer.Common.Internal.IHitTester;
using DrawingPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IPageRenderer;
using PageInteractivityState = GrapeCity.ActiveReports.Viewer.Common.Internal.ActionRegistry;
using MetaCanvasFactory = GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveMetaCanvas;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class ReportDocument
    {
        /// <summary>
        /// One image store per document, passed both when a page is recorded and when it is
        /// replayed.
        /// </summary>
        private readonly MetaCanvasFactory.Images _images;

        public ReportMetaCanvas.DelayedContent DelayedContent { get; }

        public ReportDocument(BookmarkService bookmarkService, IFontsFactory fonts)
        {
            _images = new MetaCanvasFactory.Images();
            Fonts = fonts;

            DelayedContent = new ReportMetaCanvas.DelayedContent(bookmarkService);
        }

        private IFontsFactory Fonts { get; }

        public DrawingPage AddPage()
            => new RecordedPage(this);

        public DrawingPage AddPage(Action<IDrawingCanvas, PageReportModel.TargetDeviceKind> renderPage)
            => new DelegatePage(renderPage);

        private class DelegatePage : DrawingPage
        {
            private readonly Action<IDrawingCanvas, PageReportModel.TargetDeviceKind> _renderPage;

            public DelegatePage(Action<IDrawingCanvas, PageReportModel.TargetDeviceKind> renderPage)
            {
                _renderPage = renderPage;
            }

            /// <summary>
            /// Returns no canvas and no hit tester, so callers can only draw this page through
            /// Render.
            /// </summary>
            public IDrawingCanvas CreateCanvas() => null;
            public IPageInteractivity Interactivity => null;

            public void Render(IDrawingCanvas canvas, PageReportModel.TargetDeviceKind deviceKind)
            {
                _renderPage.Invoke(canvas, deviceKind);
            }
        }

        private class RecordedPage : DrawingPage
        {
            private readonly ReportDocument _document;
            private readonly PageInteractivityState _pageInteractivity;
            /// <summary>
            /// Stays null until CreateCanvas runs, so Render called earlier does nothing.
            /// </summary>
            private Action<IDrawingCanvas, PageReportModel.TargetDeviceKind> _draw;

            public RecordedPage(ReportDocument document)
            {
                // Each page gets its own action registry. It is given to the canvas so that
                // actions registered while drawing become this page's Interactivity.
                _pageInteractivity = new PageInteractivityState();
                _document = document;
            }

            public IDrawingCanvas CreateCanvas()
            {
                var pageMemoryStream = new System.IO.MemoryStream();
                var canvas = MetaCanvasFactory.Create(pageMemoryStream, _document.DelayedContent, _document._images,
                    _pageInteractivity, _document.Fonts);

                // The closure calls ToArray at render time, so it replays whatever has been
                // written by then. It wraps that copy in a fresh stream, so repeated renders do
                // not depend on the recording stream's position. Calling CreateCanvas again
                // replaces this closure, and only the newest recording is rendered.
                _draw = (drawingCanvas, deviceKind) =>
                {
                    using (var ms = new System.IO.MemoryStream(pageMemoryStream.ToArray()))
                    {
                        drawingCanvas.DrawMetaStream(ms, _document.DelayedContent, _document._images, deviceKind);
                    }
                };
                return canvas;
            }

            public IPageInteractivity Interactivity => _pageInteractivity;

            public void Render(IDrawingCanvas canvas, PageReportModel.TargetDeviceKind deviceKind)
            {
                _draw?.Invoke(canvas, deviceKind);
            }
        }
    }
}
