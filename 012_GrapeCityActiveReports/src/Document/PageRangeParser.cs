using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides extension methods to use a page range to filter a pages collection.
	/// </summary>
	public static class PageRangeParser
	{
		/// <summary>
		/// Returns sequence of pages which included into the specified range of page numbers.
		/// </summary>
		/// <param name="pages">The pages collection.</param>
		/// <param name="range">A list of page numbers to parse packed into a string (e.g. "2,3,6,17-21,45").</param>
		/// <param name="pagesMap">A page numbers map to set.</param>
		/// <returns>A sequence of pages with numbers that included into the range.</returns>
		public static IEnumerable<Page> FilterByRange(this IPagesCollection<Page> pages, string range, IDictionary<int, int> pagesMap = null)
		{
			int[] numbers;
			// If the range cannot be parsed, every page is returned and the map is filled 1-based
			// to 0-based.
			if (!RangeFilteredDocument.ParseCommaDelimitedPageList(range, out numbers))
			{
				if (pagesMap != null)
				{
					for (var i = 0; i < pages.Count; i++)
						pagesMap[i + 1] = i;
				}
				return pages.Cast<Page>();
			}

			var processed = new List<Page>();
			var count = pages.Count;
			foreach (var num in numbers)
			{
				// Numbers outside 1..count are skipped silently, so "0,99" on a 5-page set yields
				// nothing.
				if (num <= 0 || num > count) continue;
				var index = 0;
				// The pages are walked from the start for each number, so listed order and repeats
				// are kept; "3,1,3" gives three pages.
				foreach (var page in pages)
				{
					if (num - 1 == index)
					{
						// Only the first occurrence of a number is recorded in the map, even
						// though repeated pages are still added.
						if (pagesMap != null && !pagesMap.ContainsKey(num))
							pagesMap[num] = num - 1;
						processed.Add(page);
						break;
					}
					++index;
				}
			}
			return processed;
		}
	}
}
