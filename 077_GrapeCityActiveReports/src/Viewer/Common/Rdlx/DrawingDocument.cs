/*
 * Builds viewer pages that are either recorded into an in-memory meta stream or drawn by a
 * caller-supplied callback. Every page added to one DrawingDocument shares its image store,
 * delayed content and fonts factory. Replaying a recorded page therefore relies on the same
 * document that recorded it. For a recorded page, CreateCanvas must be called and drawn into
 * before Render, which then replays the captured bytes onto the target canvas.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    internal class DrawingDocument
    {
        /// <summary>
        /// Image store shared by every recorded page of this document; it is passed both when
        /// recording and when replaying.
        /// </summary>
        private readonly ViewReportMetaCanvas.Images _images;

        /// <summary>
        /// Page whose drawing is fully delegated to the callback, with no canvas to record into and
        /// no interactivity.
        /// </summary>
        private class LayoutDrawingPage : IDrawingPage
        {
            private readonly Action<IDrawingCanvas, TargetDeviceKind> _renderPage;

            public LayoutDrawingPage(Action<IDrawingCanvas, TargetDeviceKind> renderPage)
            {
                _renderPage = renderPage;
            }

            public IDrawingCanvas CreateCanvas()
            {
                return null;
            }

            public IPageInteractivity Interactivity => null;

            public void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind)
            {
                _renderPage(canvas, deviceKind);
            }
        }

        private class MetaDrawingPage : IDrawingPage
        {
            private readonly DrawingDocument _document;
            private readonly PageInteractivity _pageInteractivity;
            private Action<IDrawingCanvas, TargetDeviceKind> _draw;

            public MetaDrawingPage(DrawingDocument document)
            {
                _pageInteractivity = new PageInteractivity();
                _document = document;
            }

            public IDrawingCanvas CreateCanvas()
            {
                var pageMemoryStream = new MemoryStream();
                // The canvas is given pageMemoryStream, and the closure below reads that stream
                // only when Render runs, so whatever was drawn before that call is replayed.
                var canvas = ViewReportMetaCanvas.Create(pageMemoryStream, _document.DelayedContent, _document._images, _pageInteractivity, _document.Fonts);
                _draw = (meta, deviceKind) =>
                {
                    // A new stream over a copy of the bytes lets each Render replay from the start
                    // without touching the recording stream's position.
                    using (var pageStream = new MemoryStream(pageMemoryStream.ToArray()))
                    {
                        CanvasMetaExtensions.DrawMetaStream(meta, pageStream, _document.DelayedContent, _document._images, deviceKind);
                    }
                };
                return canvas;
            }

            public IPageInteractivity Interactivity => _pageInteractivity;

            public void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind)
            {
                // This does nothing if CreateCanvas was never called, and a later CreateCanvas
                // call replaces what gets replayed.
                _draw?.Invoke(canvas, deviceKind);
            }
        }

        public DrawingDocument(BookmarkService bookmarkService, IFontsFactory fonts)
        {
            _images = new ViewReportMetaCanvas.Images();
            Fonts = fonts;
            DelayedContent = new GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas.DelayedContent(bookmarkService);
        }

        public ReportMetaCanvas.DelayedContent DelayedContent { get; }
        private IFontsFactory Fonts { get; }

        public IDrawingPage AddPage()
        {
            return new MetaDrawingPage(this);
        }

        public IDrawingPage AddPage(Action<IDrawingCanvas, TargetDeviceKind> renderPage)
        {
            return new LayoutDrawingPage(renderPage);
        }
    }
}
