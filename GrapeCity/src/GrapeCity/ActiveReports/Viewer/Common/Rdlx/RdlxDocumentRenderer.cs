/*
 * Adapts a page document to the viewer's renderer interface. The nested Factory checks that the
 * document is both an IPageDocument and an IRendererHost, then builds a renderer that holds the
 * page model, the host's rendering extension and the target device. PageCount comes from the page
 * model. RenderPage asks the extension only for the page's size and returns a view that draws the
 * page later.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    internal sealed class RdlxDocumentRenderer : IDocumentRenderer
    {
        private readonly IPageDocument _documentModel;
        private readonly IReportRenderingExtension _renderExt;
        private readonly DeviceKind _device;

        private RdlxDocumentRenderer(IPageDocument document, IReportRenderingExtension renderer, DeviceKind device)
        {
            _documentModel = document;
            _renderExt = renderer;
            _device = device;
        }

        public int? PageCount => _documentModel.PageCount;

        public PageView RenderPage(int index)
        {
            var p = _renderExt.GetPage(index);
            // Page sizes arrive in twips, so dividing by 1440 gives inches; for example, 12240 x
            // 15840 twips becomes 8.5 x 11 inches.
            var scale = new Size(p.Size.Width, p.Size.Height) * (1f / 1440);

            return new RenderedPageView(_renderExt, index, scale, this._device);
        }

        public sealed class Factory : IDocumentRendererFactory
        {
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
            {
                // When the caller gives no device, pages are rendered for the screen.
                return Create(context, document, DeviceKind.Screen);
            }

            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document,
                DeviceKind device)
            {
                if (document == null)
                    throw new ArgumentNullException("document");

                // The document must implement both interfaces, and they are checked in this order,
                // so a document lacking both fails on the first check.
                var pageDocumentNotIfied = document as IPageDocument;
                if (pageDocumentNotIfied == null)
                {
                    throw new ArgumentException("Expected IPageDocument");
                }

                var renderIfied = document as IRendererHost;
                if (renderIfied == null)
                {
                    throw new ArgumentException("Expected IRendererProvider");
                }

                return new RdlxDocumentRenderer(pageDocumentNotIfied, renderIfied.Renderer, device);
            }
        }
    }
}
