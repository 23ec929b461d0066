/*
 * Exposes a section-document page as page items for the viewer. Each canvas item is tried first as
 * one of four text kinds, then as an image, and anything else is left out. Text items are wrapped
 * in an adapter attached to the item, and every page item keeps its position in the page's canvas
 * list as its index.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document.Section;
using static GrapeCity.Viewer.Common.Model.DocumentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class DocumentPageAdapter : IPage
    {
        private readonly Page _page;

        private DocumentPageAdapter(Page page)
        {
            if (page == null)
                throw new ArgumentNullException("page");
            _page = page;
        }

        public static DocumentPageAdapter Create(Page page)
        {
            return new DocumentPageAdapter(page);
        }

        public IPageItem GetItem(int itemIndex)
        {
            var item = _page.CanvasItems[itemIndex];
            // Text wins over image; the result is null when the item is neither.
            return GetAsText(itemIndex, item) ?? GetAsImage(itemIndex, item);
        }

        public IList<IPageItem> GetItems()
        {
            var items = new List<IPageItem>();
            var index = 0;
            foreach (CanvasItem canvasItem in _page.CanvasItems)
            {
                var pageItem = GetAsText(index, canvasItem) ?? GetAsImage(index, canvasItem);
                if (pageItem != null)
                    items.Add(pageItem);
                // The index also advances for skipped items, so indices stay aligned with
                // CanvasItems: for [text, line, image] the list holds items with indices 0 and 2.
                index++;
            }
            return items;
        }

        public PaperInfo PaperInfo
        {
            get
            {
                // Only an explicit Landscape flags the paper as landscape; Default and Portrait
                // both yield false.
                return new PaperInfo(new GrapeCity.Viewer.Common.Size(_page.Width, _page.Height), _page.Orientation == PageOrientation.Landscape);
            }
        }

        private static IPageItem GetAsImage(int itemIndex, CanvasItem item)
        {
            var resourcedItem = item as ResourcedCanvasItem;
            if (resourcedItem != null && CanvasImageItem.Acceptable(resourcedItem))
                return new CanvasImageItem(resourcedItem, itemIndex);
            return null;
        }

        private static IPageItem GetAsText(int itemIndex, CanvasItem item)
        {
            // The first matching type wins, tried in this order.
            var adapter = Probe<DrawText, DrawTextAdapter>(item)
                ?? Probe<DrawText2, DrawText2Adapter>(item)
                ?? Probe<DrawTextLink, DrawTextLinkAdapter>(item)
                ?? Probe<TextOut, TextOutAdapter>(item);
            if (adapter == null)
                return null;
            return new PageTextItem(itemIndex, adapter);
        }

        private static IHyperlinkItem Probe<T, TAdapter>(CanvasItem item)
            where T : CanvasItem
            where TAdapter : CanvasItemAdapter<T>, new()
        {
            // Any other item type returns null, which lets the ?? chain move on to the next probe.
            if (item is T)
            {
                var adapter = new TAdapter();
                adapter.Attach((T)item);
                return adapter;
            }
            return null;
        }
    }
}
