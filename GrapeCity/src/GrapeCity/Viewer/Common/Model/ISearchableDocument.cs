using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A document the find dialog and the search
	// service search through (DocumentModel implements it).
	public interface ISearchableDocument
	{
		IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom);
	}
}
