/*
 * Creates page views for a page-based report document. The factory accepts only documents that are
 * both an IPageDocument and an IRendererProvider, and it rejects anything else with an exception.
 * Screen is used as the device when none is given. Each rendered page becomes a view that records
 * its index, its size converted from twips to inches, and the device.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using RenderingExtension = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderingPages;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    /// <summary>
    /// Rdlx document renderer.
    /// </summary>
    internal sealed class RdlxDocumentRenderer : IDocumentRenderer
    {
        /// <summary>
        /// Document renderer factory.
        /// </summary>
        public sealed class Factory : IDocumentRendererFactory
        {
            /// <inheritdoc/>
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
            {
                return Create(context, document, DeviceKind.Screen);
            }
            /// <inheritdoc/>
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
            {
                if (document == null)
                    throw new ArgumentNullException(nameof(document));

                // The type checks run in order, so a document failing both checks is reported only
                // as not an IPageDocument.
                if (!(document is IPageDocument documentModel))
                    throw new ArgumentException("Expected IPageDocument");

                if (!(document is Internal.IRendererProvider rendererProvider))
                    throw new ArgumentException("Expected IRendererProvider");

                return new RdlxDocumentRenderer(documentModel, rendererProvider.Renderer, device);
            }
        }

        private readonly IPageDocument _documentModel;
        private readonly RenderingExtension _renderExt;
        private readonly DeviceKind _device;

        private RdlxDocumentRenderer(IPageDocument document, RenderingExtension renderer, DeviceKind device)
        {
            _documentModel = document;
            _renderExt = renderer;
            _device = device;
        }

        /// <inheritdoc/>
        public int? PageCount => _documentModel.PageCount;

        /// <inheritdoc/>
        public PageView RenderPage(int index)
        {
            // The page is fetched here only to read its size. The view fetches it again when it
            // draws.
            var pd = _renderExt.GetPage(index);
            var sz = new Size(pd.Size.Width, pd.Size.Height)*(1/1440f);
            return new Internal.RenderingPageView(_renderExt, index, sz, _device);
        }
    }
}
