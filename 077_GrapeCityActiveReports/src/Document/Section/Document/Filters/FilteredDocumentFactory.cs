/*
 * Extension methods that wrap documents and pages in the filtered interfaces. FilterByPageRange
 * builds a PageRangeDocument, which parses the range at once and, when a map is given, fills it
 * from page number to position in the result. The two-argument form passes no map, and a converted
 * page carries an empty identifier.
 */
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Internal;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    public static class FilteredDocumentFactory
    {
        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range)
        {
            return FilterByPageRange(document, range, null);
        }

        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range, IDictionary<int, int> pagesMap)
        {
            return new PageRangeDocument(document, range, pagesMap);
        }

        public static IFilteredDocument ConvertToFilteredDocument(this SectionDocument document)
        {
            return new SectionDocumentAdapter(document);
        }

        public static IFilteredPage ConvertToFilteredPage(this GrapeCity.ActiveReports.Core.Document.Page page)
        {
            return new FilteredPageAdapter(page, System.Guid.Empty);
        }
    }
}
