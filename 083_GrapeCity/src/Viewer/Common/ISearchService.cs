/*
 * Searches a document from a starting result, up to maxCount matches, and hands the results to a
 * callback along with the document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ISearchService
	{
		void Find(DocumentModel document, FindOptions findOptions, SearchResult startFrom, int maxCount, Action<DocumentModel, IEnumerable<SearchResult>> handler);
	}
}
