/*
 * Builds renderers only for BitmapCachedDocumentModel. It throws ArgumentNullException for null
 * and NotSupportedException naming the type for any other model. It then asks the context for a
 * renderer of the wrapped source document, stores that on the model, and returns a renderer over
 * the model's cache.
 */
using System;

namespace GrapeCity.Viewer.Common.Model
{
    internal class ImageRendererFactory : IDocumentRendererFactory
    {
        public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (!(document is BitmapCachedDocumentModel))
                throw new NotSupportedException(document.GetType().ToString());
            var doc = (BitmapCachedDocumentModel)document;
            doc.OriginalDocRenderer = context.CreateRenderer(doc.SourceDocument);
            return new ImageDocumentRenderer(doc.Cache);
        }

        public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (!(document is BitmapCachedDocumentModel))
                throw new NotSupportedException(document.GetType().ToString());
            var doc = (BitmapCachedDocumentModel)document;
            // Takes the same steps as the first overload, except that the device kind is passed on
            // when the source renderer is created.
            doc.OriginalDocRenderer = context.CreateRenderer(doc.SourceDocument, device);
            return new ImageDocumentRenderer(doc.Cache);
        }
    }
}
