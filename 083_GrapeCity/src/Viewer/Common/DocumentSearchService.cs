using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// The search service.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DocumentSearchService : ISearchService {

		/// <summary>
		/// Find something in a document.
		/// </summary>
		/// <param name="document">The <see cref="DocumentModel"/></param>
		/// <param name="findOptions">Find options.</param>
		/// <param name="startFrom">Where is start point of find from? If null start from begenning.</param>
		/// <param name="maxCount">Max count of result.</param>
		/// <param name="handler">The result handler.</param>
		public void Find(DocumentModel document, FindOptions findOptions, SearchResult startFrom, int maxCount, Action<DocumentModel, IEnumerable<SearchResult>> handler)
		{
			// Only the handler is required. The document and options are passed through unchecked.
			if (handler == null) {
				throw new ArgumentNullException(nameof(handler));
			}
			var searchableDocument = document as ISearchableDocument;
			// A document that does not support search gets an empty result rather than an error,
			// and the handler is still called.
			var result = searchableDocument != null ? searchableDocument.Find(findOptions, startFrom) : Array.Empty<SearchResult>();
			// The handler runs synchronously on the caller's thread, before Find returns.
			handler(document, result.Take(maxCount));
		}
	}
}
