/*
 * Extension methods that wrap a section document, a single page, or an already filtered document
 * in the internal IFilteredDocument and IFilteredPage implementations.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    public static class FilteredDocumentFactory
    {
        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range)
        {
            // Passes no map, so no page-number-to-index entries are recorded.
            return FilterByPageRange(document, range, null);
        }

        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range,
            IDictionary<int, int> pagesMap)
        {
            return new GrapeCity.ActiveReports.Internal.PageRangeFilteredDocument(document, range, pagesMap);
        }

        public static IFilteredDocument ConvertToFilteredDocument(this SectionDocument document)
        {
            return new GrapeCity.ActiveReports.Internal.SectionFilteredDocument(document);
        }

        public static IFilteredPage ConvertToFilteredPage(this GrapeCity.ActiveReports.Core.Document.Page page)
        {
            // A page wrapped directly needs no lookup in a collection, so its identifier is
            // Guid.Empty.
            return new GrapeCity.ActiveReports.Internal.SectionFilteredPage(page, System.Guid.Empty);
        }
    }
}
