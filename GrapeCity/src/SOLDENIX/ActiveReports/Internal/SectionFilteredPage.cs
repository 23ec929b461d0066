/*
 * Presents a document page through IFilteredPage. The page is either given directly or found by
 * its identifier in a pages collection on first use and then cached. Every member except
 * PageIdentifier reads through SectionPage and forwards to that page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
    internal class SectionFilteredPage : GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage
    {
        /// <summary>
        /// Not readonly because it holds the page once it has been found by identifier.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Document.Page _page;
        private readonly PagesCollection _pages;
        private readonly Guid _pageIdentifier;

        public SectionFilteredPage(PagesCollection pages, Guid pageIdentifier)
        {
            _pages = pages;
            _pageIdentifier = pageIdentifier;
        }

        public SectionFilteredPage(GrapeCity.ActiveReports.Core.Document.Page page, Guid pageIdentifier)
        {
            _page = page;
            _pageIdentifier = pageIdentifier;
        }

        private GrapeCity.ActiveReports.Core.Document.Page SectionPage
        {
            // The collection lookup runs at most once; a page given to the constructor skips it.
            get { return (_page ?? (_page = _pages.GetPageByIdentifier(_pageIdentifier))); }
        }

        public Guid PageIdentifier { get { return _pageIdentifier; } }

        public IList<CanvasItem> CanvasItems { get { return SectionPage.CanvasItems; } }
        public FontsCollection Fonts { get { return SectionPage.Fonts; } }
        public RectangleF EvaluationBounds { get { return SectionPage.EvaluationBounds; } }
        public string[] EvaluationMessage { get { return SectionPage.EvaluationMessage; } }
        public bool IsEval { get { return SectionPage.IsEval; } }
        public IList Bookmarks { get { return SectionPage.Bookmarks; } }
        public Margins Margins { get { return SectionPage.Margins; } }
        public float Width { get { return SectionPage.Width; } }
        public float Height { get { return SectionPage.Height; } }
        public Units Units { get { return SectionPage.Units; } }
        public PageOrientation Orientation { get { return SectionPage.Orientation; } }
        public SizeF Size { get { return SectionPage.Size; } }
        /// <summary>
        /// The renderer is passed on cast to ICanvasItemRenderer.
        /// </summary>
        public void Render(CanvasItemRenderer canvasItemRenderer) => SectionPage.Render((ICanvasItemRenderer)canvasItemRenderer);
        /// <summary>
        /// Locking on SyncObj locks the resolved page object itself.
        /// </summary>
        public object SyncObj => SectionPage;
    }
}
