/*
 * Runs the search synchronously and calls the handler before returning. A document that isn't an
 * ISearchableDocument, null included, yields an empty array.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
  public sealed class DocumentSearchService : ISearchService
  {
    public void Find(DocumentModel document, FindOptions findOptions, SearchResult startFrom, int maxCount, Action<DocumentModel, IEnumerable<SearchResult>> handler)
    {
      if (handler == null)
      {
        // Checked first, so a missing handler fails before any search runs.
        throw new ArgumentNullException(nameof(handler));
      }

      var searchableDocument = document as ISearchableDocument;
      var results = searchableDocument != null ? searchableDocument.Find(findOptions, startFrom) : new SearchResult[0];

      handler(document, results);
    }
	}
}
