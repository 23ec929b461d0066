/*
 * Wraps a SectionDocument as an interactive viewer document model: it reports page count and paper
 * size, hands out page models by index, and owns an annotation book that is disposed with the
 * model. Clicks are resolved in two steps. HitTest finds the link item under a point using
 * per-page hit records, which are built once from the page's canvas items and then cached.
 * ProcessOnClick turns that result into either a bookmark jump for TOC links or a hyperlink
 * action. Hit records carry link bounds already clipped to the active clipping region, and table
 * cells are walked recursively with their records offset by the table position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using GrapeCity.Viewer.Common.Model.Interactivity;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Viewer.Common.Rdf;
using GrapeCity.ActiveReports.Document;
using System.Collections;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Document model based on SectionDocument
	/// </summary>
	[DocumentRenderer(typeof(RdfDocumentRenderer.Factory))]
	internal class InteractiveDocumentModel : BaseDocumentModelImpl, IInteractiveDocument, IDisposable
	{
		private readonly SectionDocument _document;
		private readonly AnnotationBook _annotations;
		/// <summary>
		/// Hit records keyed by zero-based page index; the dictionary is created on the first hit
		/// test and nothing here removes entries, so each page's records are computed once for the
		/// life of the model.
		/// </summary>
		private IDictionary<int, IEnumerable<HitRecord>> _hitRecordsCache;
		private IDocumentFontsFactory _fontsFactory;
		/// <summary>
		/// Printer paper size, read on the first PaperSize access and reused afterwards.
		/// </summary>
		private PaperSize _cachedPaperSize;

		public InteractiveDocumentModel(SectionDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			_document = document;
			_annotations = CreateAnnotationBook();
			// Both counts are taken once from the document's pages at construction.
			PageCount = TotalPageCount = document.Pages.Count;
		}

		internal SectionDocument Document { get { return _document; } }

		internal IDocumentFontsFactory FontsFactory
		{
			get
			{
				// Built on first use: it wraps the document's own font resolver when there is one,
				// otherwise a delegate that reads the global font collection.
				if (_fontsFactory == null)
					_fontsFactory = _document.FontResolver != null
						? new CustomDocumentFontsFactory(_document.FontResolver)
						: new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);

				return _fontsFactory;
			}
		}

		public override Size PaperSize
		{
			get
			{
				// Caches the printer size on the first call, then divides each dimension by 100,
				// so 850 by 1100 becomes 8.5 by 11.
				var paperSize = _cachedPaperSize = _cachedPaperSize ?? Document.Printer.PaperSize;
				return new Size(paperSize.Width / 100.0, paperSize.Height / 100.0);
			}
		}

		public override AnnotationBook Annotations
		{
			get { return _annotations; }
		}

		public override IDocumentRenderer CreateAnnotationsRenderer()
		{
			return RdfDocumentRenderer.CreateAnnoRenderer(this);
		}

		public HitTestInfoBase HitTest(int pageIndex, float x, float y)
		{
			// The index must be zero-based and inside the document's pages; anything else throws.
			if (pageIndex < 0 || pageIndex >= _document.Pages.Count)
				throw new ArgumentException();

			// FirstOrDefault on the HitRecord struct yields a default record with a null Item when
			// no bounds contain the point, which the null check below relies on; when records
			// overlap, the earliest in canvas order wins.
			var linkItem = GetCachedHitRecords(pageIndex)
				.FirstOrDefault(r => r.Bounds.Contains(x, y)).Item;

			if (linkItem == null)
				return HitTestInfoBase.Empty;

			return new LinkHitTestInfo(linkItem);
		}

		private IEnumerable<HitRecord> GetCachedHitRecords(int pageIndex)
		{
			if (_hitRecordsCache == null)
				_hitRecordsCache = new Dictionary<int, IEnumerable<HitRecord>>();

			IEnumerable<HitRecord> cachedRecords;
			if (!_hitRecordsCache.TryGetValue(pageIndex, out cachedRecords))
			{
				var page = _document.Pages[pageIndex];
				// Records are enumerated under a lock on the page object and materialized with
				// ToArray, so the lazy iterator runs to completion while the lock is held.
				lock (page)
					cachedRecords = GetHitRecords(page).ToArray();

				_hitRecordsCache.Add(pageIndex, cachedRecords);
			}

			return cachedRecords;
		}

		/// <summary>
		/// Pairs a link-capable canvas item with the rectangle, in page coordinates, where a click
		/// reaches it.
		/// </summary>
		private struct HitRecord
		{
			public readonly ILinkItem Item;
			public readonly RectangleF Bounds;

			public HitRecord(ILinkItem item, RectangleF bounds)
			{
				Item = item;
				Bounds = bounds;
			}
		}

		/// <summary>
		/// Walks canvas items in draw order while tracking the current clip: BeginClipping saves
		/// it, EndClipping restores the last saved one, and IntersectClip narrows it. Link items of
		/// the drawable kinds yield their bounds clipped to it, and empty intersections are
		/// dropped, so fully clipped links are never hit.
		/// </summary>
		private static IEnumerable<HitRecord> GetHitRecords(Core.Document.Page page)
		{
			var canvasItems = page.CanvasItems;
			if (canvasItems == null || canvasItems.Count == 0)
				yield break;

			// The clip starts as the whole page, from 0,0 to the page's width and height.
			var intersectClip = new RectangleF(0f, 0f, page.Size.Width, page.Size.Height);
			var rectangles = new Stack<RectangleF>();

			using (var items = canvasItems.OfType<CanvasItem>().Where(item => item != null).GetEnumerator())
			{
				while (items.MoveNext())
				{
					var item = items.Current;

					switch (item.Type)
					{
						case CanvasType.BeginClipping:
							rectangles.Push(intersectClip);
							break;

						case CanvasType.EndClipping:
							// An unmatched EndClipping is ignored instead of popping an empty
							// stack.
							if (rectangles.Count > 0)
								intersectClip = rectangles.Pop();
							break;

						case CanvasType.IntersectClip:
							if (!(item is IntersectClip canvasIntersectClip))
								break;
							// RectangleF is a struct, so Intersect narrows the local clip in
							// place.
							intersectClip.Intersect(canvasIntersectClip.Rectangle);
							break;

						case CanvasType.Image:
						case CanvasType.RichText:
						case CanvasType.TextBox:
						case CanvasType.Shape:
							// Items of these kinds that are not ILinkItem produce no record.
							if (!(item is ILinkItem linkItem)) break;
							var intersectedBounds = RectangleF.Intersect(linkItem.Bounds, intersectClip);
							if (!intersectedBounds.IsEmpty)
								yield return new HitRecord(linkItem, intersectedBounds);
							break;

						// Table cells hold their own pages; their records are gathered recursively
						// and shifted by the table's top-left corner, so a cell record at (5,5) in
						// a table at (100,200) becomes (105,205).
						case CanvasType.Table:
							if (!(item is Table table))
								break;
							var rowsEnumerator = table.Rows.GetEnumerator();
							while (rowsEnumerator.MoveNext())
							{
								var row = (Table.Row)rowsEnumerator.Current;
								var cellsEnumerator = row.Cells.GetEnumerator();
								while (cellsEnumerator.MoveNext())
								{
									var cell = (PageCell)cellsEnumerator.Current;
									using (var hitRecords = GetHitRecords(cell.Page).GetEnumerator())
									{
										while (hitRecords.MoveNext())
										{
											var hitRecord = hitRecords.Current;
											var locatedRecordBounds = new RectangleF(
												hitRecord.Bounds.Left + table.Bounds.Left,
												hitRecord.Bounds.Top + table.Bounds.Top,
												hitRecord.Bounds.Width,
												hitRecord.Bounds.Height);
											yield return new HitRecord(hitRecord.Item, locatedRecordBounds);
										}
									}
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Only link hit results that accept events produce an action. TOC links become bookmark
		/// jumps and any other link becomes a hyperlink action. Bookmark failures are reported as
		/// warnings through errorHandler and return an empty result.
		/// </summary>
		public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
		{
			if (errorHandler == null)
				throw new ArgumentNullException("errorHandler");

			if (hitTest is LinkHitTestInfo && hitTest.AcceptsEvents)
			{
				var canvasItem = ((LinkHitTestInfo) hitTest).CanvasItem;
				if (canvasItem.Link.StartsWith("TOC://", StringComparison.InvariantCultureIgnoreCase) ||
				    canvasItem.Link.StartsWith("TOC:\\\\", StringComparison.InvariantCultureIgnoreCase))
				{
					var strBookmark = canvasItem.Link.Remove(0, 6);
					// The first bookmark whose label matches exactly, with case-sensitive
					// comparison, is used.
					var bookmark = _document.Bookmarks.Cast<Bookmark>().FirstOrDefault(bm => bm != null && bm.Label == strBookmark);
					if (bookmark == null)
					{
						errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, "The bookmark: '" + strBookmark + "' was not found!"));
						return ChangeResult.Empty;
					}

					// Bookmark page numbers are one-based and are converted to a zero-based index
					// below.
					if (bookmark.PageNumber < 1 || bookmark.PageNumber > _document.Pages.Count)
					{
						errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, "The bookmark: '" + strBookmark + "' has incorrect page number!"));
						return ChangeResult.Empty;
					}

					var page = _document.Pages[bookmark.PageNumber - 1];
					// The target rectangle starts at the bookmark's vertical offset and runs to
					// the bottom of the page.
					var rect = new Rect(0, bookmark.Offset, page.Width, page.Height - bookmark.Offset);
					var action = new BookmarkAction(bookmark.PageNumber - 1, rect);
					return new ChangeResult(ChangeType.Action, action);
				}
				
				return new ChangeResult(ChangeType.Action, new HyperlinkAction(canvasItem.Link));
			}
			return ChangeResult.Empty;
		}

		/// <summary>
		/// Links carry no tooltip here, so the result is always empty.
		/// </summary>
		public string GetTooltipText(HitTestInfoBase hitTest)
		{
			return string.Empty;
		}

		/// <summary>
		/// Hit result for a found link item; AcceptsEvents is set so that ProcessOnClick acts on
		/// it.
		/// </summary>
		internal class LinkHitTestInfo : HitTestInfoBase
		{
			public LinkHitTestInfo(ILinkItem canvasItem)
			{
				CanvasItem = canvasItem;
				AcceptsEvents = true;
			}

			public ILinkItem CanvasItem { get; private set; }
		}

		#region Internal utility methods

		/// <summary>
		/// Releases only the annotation book; the wrapped SectionDocument is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (_annotations != null)
				((IDisposable)_annotations).Dispose();
		}

		/// <summary>
		/// Creates new instance of annotations book
		/// </summary>
		/// <returns>New instance of annotations book</returns>
		private AnnotationBook CreateAnnotationBook()
		{
			var retVal = new nc(this);
			return retVal;
		}

		/// <summary>
		/// Wraps the section page at the index in a page model; an index past the end throws an
		/// ArgumentException naming pageIndex.
		/// </summary>
		public override IPage GetPage(int pageIndex)
		{
			if (pageIndex >= _document.Pages.Count)
				throw new ArgumentException(string.Format("pageIndex has value {0}, but document contains only {1} pages", pageIndex, _document.Pages.Count), "pageIndex");

			return PageModel.Create(_document.Pages[pageIndex]);
		}

		#endregion // Internal utility methods

		/// <summary>
		/// Returns the raw section page without the model wrapper, leaving index checks to the
		/// Pages collection.
		/// </summary>
		public virtual Document.Section.Page GetSectionPage(int index)
		{
			return _document.Pages[index];
		}
	}
}
