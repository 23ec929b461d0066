/*
 * Creates renderers for BitmapCachedDocumentModel and is chosen through that class's
 * DocumentRenderer attribute. Each call asks the context for a renderer of the wrapped source
 * document and stores it on the model, so that cache misses can render pages. It then returns a
 * renderer that reads from the model's cache. Any other document type throws
 * NotSupportedException, and the two overloads differ only in passing the device kind.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class BitmapCachedRendererFactory : IDocumentRendererFactory
	{
		public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if (!(document is BitmapCachedDocumentModel))
			{
				throw new NotSupportedException(document.GetType().ToString());
			}
			BitmapCachedDocumentModel cachedDocument = (BitmapCachedDocumentModel)document;
			// This must happen before the cache first fetches a page, and a later call replaces
			// the renderer used for later fetches.
			cachedDocument.OriginalDocRenderer = context.CreateRenderer(cachedDocument.SourceDocument);
			return new CachedDocumentRenderer(cachedDocument.Cache);
		}

		public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if (!(document is BitmapCachedDocumentModel))
			{
				throw new NotSupportedException(document.GetType().ToString());
			}
			BitmapCachedDocumentModel cachedDocument = (BitmapCachedDocumentModel)document;
			cachedDocument.OriginalDocRenderer = context.CreateRenderer(cachedDocument.SourceDocument, device);
			return new CachedDocumentRenderer(cachedDocument.Cache);
		}
	}
}
