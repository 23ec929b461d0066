/*
 * Abstract base for viewer documents, holding observable page counts, bookmarks, maximum page
 * size, search highlight and selection, each stored through SetProperty. It also defines the page
 * model: pages expose indexed items with bounds, and text items add their text. Subclasses supply
 * paper size, search, item text and rectangle selection, while CurrentSelection can be set only
 * from subclasses or cleared through ClearSelection.
 */
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model
{
	public abstract class DocumentModel : ActiveModel, ISearchableDocument, ISelectableDocument
	{
		/// <summary>
		/// Page size with an orientation flag, compared by value.
		/// </summary>
		public struct PaperInfo
		{
			public readonly Size SizeIn;

			public readonly bool IsLandscape;

			public static PaperInfo Empty => new PaperInfo(Size.Empty, isLandscape: false);

			public PaperInfo(Size sizeIn, bool isLandscape)
			{
				SizeIn = sizeIn;
				IsLandscape = isLandscape;
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}
				// Only an exact PaperInfo matches; a boxed value of any other type is unequal.
				if (obj.GetType() != typeof(PaperInfo))
				{
					return false;
				}
				return Equals((PaperInfo)obj);
			}

			public static bool operator ==(PaperInfo s1, PaperInfo s2)
			{
				return s1.Equals(s2);
			}

			public static bool operator !=(PaperInfo s1, PaperInfo s2)
			{
				return !s1.Equals(s2);
			}

			public bool Equals(PaperInfo other)
			{
				return other.SizeIn == SizeIn && other.IsLandscape == IsLandscape;
			}

			public override int GetHashCode()
			{
				// Only SizeIn feeds the hash, so values that differ just in IsLandscape share a
				// hash, but Equals still tells them apart.
				return SizeIn.GetHashCode() * 397 ^ SizeIn.GetHashCode();
			}

		}

		/// <summary>
		/// ItemIndex identifies the item within its page for IPage.GetItem, search positions and
		/// selection identity. Bounds drive the hit test in SelectItems.
		/// </summary>
		public abstract class TextItem : IPageItem
		{
			public Rect Bounds { get; private set; }

			protected TextItem(int itemIndex, Rect bounds)
			{
				ItemIndex = itemIndex;
				Bounds = bounds;
			}

			public int ItemIndex { get; private set; }

			public abstract string Text { get; }
		}

		public interface IPageItem
		{
			int ItemIndex { get; }

			Rect Bounds { get; }
		}

		public interface IImageItem : IPageItem
		{
			IDisposable GetImage(float dpiX, float dpiY);
		}

		public interface IPage
		{
			PaperInfo PaperInfo { get; }

			IList<IPageItem> GetItems();

			IPageItem GetItem(int itemIndex);
		}

		public static readonly DocumentModel NullInstance = NullDocumentModel.Instance;

		private GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode _bookmarks;

		private Size _maxPageSize;

		/// <summary>
		/// Null means the page count is unknown; the search in BaseDocumentModelImpl treats that as
		/// zero pages.
		/// </summary>
		private int? _pageCount;

		private int? _totalPageCount;

		private SearchResult _highlightSearchResult;

		private SearchResult _notifySearchResult;

		private DocumentSelection _selection;

		public abstract Size PaperSize { get; }

		public virtual int? TotalPageCount
		{
			get
			{
				return _totalPageCount;
			}
			set
			{
				this.SetProperty((() => TotalPageCount), ref _totalPageCount, value);
			}
		}

		public virtual int? PageCount
		{
			get
			{
				return _pageCount;
			}
			set
			{
				this.SetProperty((() => PageCount), ref _pageCount, value);
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode Bookmarks
		{
			get
			{
				return _bookmarks;
			}
			set
			{
				this.SetProperty((() => Bookmarks), ref _bookmarks, value);
			}
		}

		public virtual Size MaxPageSize
		{
			get
			{
				return _maxPageSize;
			}
			set
			{
				this.SetProperty((() => MaxPageSize), ref _maxPageSize, value);
			}
		}

		/// <summary>
		/// HighlightSearchResult starts at BeforeBegin, so a first forward search begins on page 0.
		/// </summary>
		protected DocumentModel()
		{
			_maxPageSize = Size.Empty;
			_highlightSearchResult = SearchResult.BeforeBegin;
			_selection = DocumentSelection.Empty;
		}

		/// <summary>
		/// Documents without annotations return the shared null book rather than null.
		/// </summary>
		public virtual GrapeCity.Viewer.Common.Model.Annotations.AnnotationBook Annotations => GrapeCity.Viewer.Common.Model.Annotations.AnnotationBook.NullInstance;

		/// <summary>
		/// Wrapping documents override this to point at their source.
		/// </summary>
		public virtual DocumentModel AnnotationsDocument => this;

		/// <summary>
		/// The document's interactive filters; a document without them has the no-op model.
		/// </summary>
		public virtual GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase Interactivity => GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase.Create(null, null);

		/// <summary>
		/// The bookmark action for a bookmark name, or null where the document has none.
		/// </summary>
		public virtual GrapeCity.Viewer.Common.Model.Interactivity.BookmarkAction GetBookmark(string bookmarkName) => null;

		/// <summary>
		/// Gets or sets a result of the last search operation.
		/// Contains the <see cref="P:GrapeCity.Viewer.Common.Model.SearchResult.BeforeBegin" /> value if there has been no search yet (default).
		/// Can contain the <see cref="P:GrapeCity.Viewer.Common.Model.SearchResult.PastEnd" /> value if there was no valid search results (e.g. user searches wrong text).
		/// </summary>
		/// <value>
		/// Position of the current (last) search.
		/// </value>
		public SearchResult HighlightSearchResult
		{
			get
			{
				return _highlightSearchResult;
			}
			set
			{
				this.SetProperty((() => HighlightSearchResult), ref _highlightSearchResult, value);
			}
		}

		public SearchResult NotifySearchResult
		{
			get
			{
				return _notifySearchResult;
			}
			set
			{
				// A change notification is raised on every assignment, even of an equal value.
				_notifySearchResult = value;
				this.RaisePropertyChanged((() => NotifySearchResult));
			}
		}

		public DocumentSelection CurrentSelection
		{
			get
			{
				return _selection;
			}
			// Only subclasses set this, normally through SelectItems; outside code can only clear
			// it.
			protected set
			{
				this.SetProperty((() => CurrentSelection), ref _selection, value);
			}
		}

		public void ClearSelection()
		{
			CurrentSelection = DocumentSelection.Empty;
		}

		/// <summary>
		/// Null means the document has no annotations renderer.
		/// </summary>
		public virtual IDocumentRenderer CreateAnnotationsRenderer()
		{
			return null;
		}

		/// <summary>
		/// Implementations return results lying after startFrom in the search direction.
		/// </summary>
		public abstract IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom);

		public abstract string GetItemText(SearchResult result);

		public abstract void SelectItems(int pageIndex, Rect frame, bool append = true);
	}
}
