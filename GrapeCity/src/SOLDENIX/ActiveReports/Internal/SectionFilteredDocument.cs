/*
 * Adapts a SectionDocument to IFilteredDocument. Each enumeration of Pages creates new
 * SectionFilteredPage wrappers that carry the pages collection and a page identifier, so a page is
 * only fetched when one of its members is read. PagesCount reads the collection's current count.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Internal
{
    internal class SectionFilteredDocument : GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredDocument
    {
        private readonly GrapeCity.ActiveReports.Document.SectionDocument _document;

        internal SectionFilteredDocument(GrapeCity.ActiveReports.Document.SectionDocument document)
        {
            if (document == null)
            {
                throw new System.ArgumentNullException("document");
            }

            _document = document;
        }

        public IEnumerable<GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage> Pages
        {
            get
            {
                // The count is read once, when enumeration starts.
                int pagesCount = _document.Pages.Count;
                for (int pageIndex = 0; pageIndex < pagesCount; ++pageIndex)
                {
                    yield return new SectionFilteredPage(
                        _document.Pages,
                        _document.Pages.GetIdentifierByIndexInternal(pageIndex)
                    );
                }
            }
        }

        public int PagesCount { get { return _document.Pages.Count; } }
    }
}
