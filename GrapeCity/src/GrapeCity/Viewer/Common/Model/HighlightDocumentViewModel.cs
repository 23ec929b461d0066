/*
 * Exposes per-page highlight data for a report view and tells listeners which pages must be
 * redrawn. It watches three sources: the document's search hit, its current selection and the
 * pane's selection frame. On each change it raises Replace notifications for the page that held
 * the old highlight and for the page holding the new one. No pages are stored: the indexer builds
 * a fresh HighlightPage from the current state on every read, so listeners re-read the pages named
 * in the notifications. Dispose releases the subscriptions.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public class HighlightDocumentViewModel : global::GrapeCity.Viewer.Common.Model.ActiveModel, global::System.Collections.Specialized.INotifyCollectionChanged, global::System.IDisposable
	{
		private readonly global::System.Func<int, global::GrapeCity.Viewer.Common.Model.HighlightPage> _createHighlightPage;

		private bool _isDisposed;

		private readonly DisposablesCollection _disposables = new DisposablesCollection();

		/// <summary>
		/// Last page index seen per source, where -1 means no page yet; these fields are changed
		/// only through UpdateHighlightPage.
		/// </summary>
		private int _lastHighlightPage = -1;

		private int _lastSelectionPage = -1;

		private int _lastSelectionFramePage = -1;

		public HighlightDocumentViewModel(global::GrapeCity.Viewer.Common.Model.DocumentModel doc, global::GrapeCity.Viewer.Common.Model.ReportPaneModel pane)
		{
			if (doc == null)
			{
				throw new global::System.ArgumentNullException("doc");
			}
			// Each Listen result is kept so Dispose can release it. The callbacks read the current
			// value from doc or pane at the moment they fire.
			_disposables.Add(doc.Listen(d => d.HighlightSearchResult, () => UpdateHighlightPage(doc.HighlightSearchResult.PageIndex, ref _lastHighlightPage)));
			_disposables.Add(doc.Listen(d => d.CurrentSelection, () => UpdateHighlightPage(doc.CurrentSelection.PageIndex, ref _lastSelectionPage)));
			_disposables.Add(pane.Listen(d => d.SelectionFrame, () => UpdateHighlightPage(pane.SelectionFrame.PageIndex, ref _lastSelectionFramePage)));
			_createHighlightPage = CreateHighlightPageFactory(doc, pane);
			// Seeding from the current page indices lets the first change also refresh the page
			// that was highlighted at construction.
			_lastHighlightPage = doc.HighlightSearchResult.PageIndex;
			_lastSelectionPage = doc.CurrentSelection.PageIndex;
			_lastSelectionFramePage = pane.SelectionFrame.PageIndex;
		}

		/// <summary>
		/// Passing the field by ref lets one method serve all three sources. Example: last 2, new 5
		/// raises Replace for page 2, then for page 5, and stores 5. If new equals last, only page
		/// 2 is raised. A negative new page leaves lastPage unchanged, so that page is raised again
		/// on the next change.
		/// </summary>
		private void UpdateHighlightPage(int newPage, ref int lastPage)
		{
			if (lastPage >= 0)
			{
				// Both items are Empty placeholders; only the index tells the listener which page
				// to re-read.
				RaiseCollectionChanged(new global::System.Collections.Specialized.NotifyCollectionChangedEventArgs(global::System.Collections.Specialized.NotifyCollectionChangedAction.Replace, global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty, global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty, lastPage));
			}
			if (lastPage != newPage && newPage >= 0)
			{
				lastPage = newPage;
				RaiseCollectionChanged(new global::System.Collections.Specialized.NotifyCollectionChangedEventArgs(global::System.Collections.Specialized.NotifyCollectionChangedAction.Replace, global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty, global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty, lastPage));
			}
		}

		public global::GrapeCity.Viewer.Common.Model.HighlightPage this[int pageIndex]
		{
			get
			{
				return _createHighlightPage(pageIndex);
			}
		}

		/// <summary>
		/// Documents that are not IPageDocument get a factory that returns Empty for any index.
		/// </summary>
		private static global::System.Func<int, global::GrapeCity.Viewer.Common.Model.HighlightPage> CreateHighlightPageFactory(global::GrapeCity.Viewer.Common.Model.DocumentModel document, global::GrapeCity.Viewer.Common.Model.ReportPaneModel pane)
		{
			IPageDocument pageDocument = document as IPageDocument;
			if (pageDocument == null)
			{
				return i => global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty;
			}
			return pageIndex =>
			{
				if (pageIndex < 0 || pageIndex >= document.PageCount)
				{
					return global::GrapeCity.Viewer.Common.Model.HighlightPage.Empty;
				}
				global::GrapeCity.Viewer.Common.Model.DocumentModel.IPage page = pageDocument.GetPage(pageIndex);
				// Areas are gathered in a fixed order: search hit, then selection items, then
				// selection frame. Each is added only when it lies on the requested page.
				global::System.Collections.Generic.IEnumerable<global::GrapeCity.Viewer.Common.Model.HighlightArea> areas = new global::GrapeCity.Viewer.Common.Model.HighlightArea[0];
				SearchResult searchResult = document.HighlightSearchResult;
				if (searchResult.IsValid && searchResult.PageIndex == pageIndex)
				{
					areas = global::System.Linq.Enumerable.Concat(areas, new[] { new global::GrapeCity.Viewer.Common.Model.HighlightArea(searchResult.ItemArea, global::GrapeCity.Viewer.Common.Model.HighlightArea.Type.Search) });
				}
				DocumentSelection selection = document.CurrentSelection;
				if (!selection.IsEmpty && selection.PageIndex == pageIndex)
				{
					// Item bounds are looked up on the page by item index. This lazy query runs
					// when HighlightPage copies the areas.
					areas = global::System.Linq.Enumerable.Concat(areas, global::System.Linq.Enumerable.Select(selection.Items, (global::GrapeCity.Viewer.Common.Model.DocumentModel.IPageItem pageItem) => new global::GrapeCity.Viewer.Common.Model.HighlightArea(page.GetItem(pageItem.ItemIndex).Bounds, global::GrapeCity.Viewer.Common.Model.HighlightArea.Type.Selection)));
				}
				Frame frame = pane.SelectionFrame;
				if (!frame.IsEmpty && frame.PageIndex == pageIndex)
				{
					areas = global::System.Linq.Enumerable.Concat(areas, new[] { new global::GrapeCity.Viewer.Common.Model.HighlightArea(frame.Bounds, global::GrapeCity.Viewer.Common.Model.HighlightArea.Type.SelectionFrame) });
				}
				return new global::GrapeCity.Viewer.Common.Model.HighlightPage(areas);
			};
		}

		private void RaiseCollectionChanged(global::System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			global::System.Collections.Specialized.NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		public event global::System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Calls after the first do nothing.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}
			_disposables.Dispose();
			_isDisposed = true;
		}
	}
}
