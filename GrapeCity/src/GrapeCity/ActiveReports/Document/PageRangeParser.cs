/*
 * Selects a document's pages from a comma-delimited page list. It can also record, for each chosen
 * 1-based page number, that page's 0-based position in the source collection.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Document
{
	using Page = GrapeCity.ActiveReports.Document.Section.Page;
	public static class PageRangeParser
	{
		public static IEnumerable<Page> FilterByRange(this IPagesCollection<Page> pages, string range, IDictionary<int, int> pagesMap = null)
		{
			// A list that fails to parse selects every page, and each number is mapped to its
			// index, e.g. three pages give 1 to 0, 2 to 1, 3 to 2.
			if (!PageRangeFilteredDocument.ParseCommaDelimitedPageList(range, out var indices))
			{
				if (pagesMap != null)
				{
					var cnt = pages.Count;
					for (var i = 0; i < cnt; ++i)
					{
						pagesMap[i + 1] = i;
					}
				}
				return pages.Cast<Page>();
			}

			var result = new List<Page>();
			var pagesCount = pages.Count;
			// Pages come back in list order. Numbers outside 1 to Count are skipped. A repeated
			// number adds the page again, while the map keeps its first entry. A parsed list 3, 1
			// on five pages yields page 3 then page 1, with map entries 3 to 2 and 1 to 0.
			foreach (var pageNumber in indices)
			{
				// page numbers are 1-based in range string
				if (pageNumber > 0 && pageNumber <= pagesCount)
				{
					var counter = 0;
					// Walks the collection from the start for each number, since the page is
					// reached only by enumeration.
					foreach (Page page in pages)
					{
						if (pageNumber - 1 == counter)
						{
							if (pagesMap != null && !pagesMap.ContainsKey(pageNumber))
							{
								pagesMap[pageNumber] = pageNumber - 1;
							}
							result.Add(page);
							break;
						}
						++counter;
					}
				}
			}
			return result;
		}
	}
}
