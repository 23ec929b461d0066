/*
 * Exposes a section page's canvas items as viewer page items, wrapping text-drawing items in
 * adapters and image items in CanvasImageItem. Each canvas item is first probed as one of four
 * text types, then as an image. Items that match neither are dropped. Reads of the canvas item
 * list lock the page, the same lock the page view takes while rendering.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Viewer.Common;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using TextItemAdapter = GrapeCity.ActiveReports.Viewer.Common.Internal.IHyperlinkItem;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents a page in section document.
	/// </summary>
	internal sealed class PageModel : IPage
	{
		public static PageModel Create(Page page)
		{
			return new PageModel(page);
		}

		public IPageItem GetItem(int itemIndex)
		{
			lock (_page)
			{
				var canvasItem = _page.CanvasItems[itemIndex];
				// Returns null when the item is neither a text item nor an acceptable image.
				return GetAsText(itemIndex, canvasItem) ?? GetAsImage(itemIndex, canvasItem);
			}
		}

		public IList<IPageItem> GetItems()
		{
			var items = new List<IPageItem>();
			// Counts every canvas item, skipped ones included, so each returned item's index
			// matches its position in CanvasItems.
			int itemIndex = 0;
			lock (_page)
			{
				foreach (var canvasItem in _page.CanvasItems)
				{
					var item = GetAsText(itemIndex, canvasItem) ?? GetAsImage(itemIndex, canvasItem);
					if (item != null)
						items.Add(item);
					itemIndex++;
				}
			}
			return items;
		}

		/// <summary>
		/// Any orientation other than Landscape, Auto included, reports the paper as not landscape.
		/// </summary>
		public PaperInfo PaperInfo => new PaperInfo(new Size(_page.Width, _page.Height), _page.Orientation == PageOrientation.Landscape);

		private PageModel(Page page)
		{
			if (page == null)
				throw new ArgumentNullException(nameof(page));
			_page = page;
		}

		private static IPageItem GetAsImage(int itemIndex, CanvasItem item)
		{
			if (item is ResourcedCanvasItem riItem)
				if (CanvasImageItem.Acceptable(riItem))
					return new CanvasImageItem(riItem, itemIndex);
			return null;
		}

		private static IPageItem GetAsText(int itemIndex, CanvasItem item)
		{
			// The first matching type wins. Each probe returns null on a mismatch, so the chain
			// moves on to the next type.
			var textItemAdapter =
				Probe<DrawText, DrawTextAdapter>(item)
				?? Probe<DrawText2, DrawText2Adapter>(item)
				?? Probe<DrawTextLink, DrawTextLinkAdapter>(item)
				?? Probe<TextOut, TextOutAdapter>(item);
			return textItemAdapter == null ? null : new PageTextItem(itemIndex, textItemAdapter);
		}

		private static TextItemAdapter Probe<T, TAdapter>(CanvasItem item)
			where T : CanvasItem
			where TAdapter : CanvasItemAdapter<T>, new()
		{
			if (item is T tItem)
			{
				var adapter = new TAdapter();
				adapter.Attach(tItem);
				return adapter;
			}
			return null;
		}

		private readonly Page _page;
	}
}
