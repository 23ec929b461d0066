/*
 * Runs a text search over the viewer's current document through an ISearchService and lists the
 * matches in SearchResults. Setting CurrentSearchResultIndex makes the document highlight and
 * report the chosen match. If no search service is registered, both commands are inert and the two
 * result delegates stay null. Swapping the document clears the results. A change in page count
 * re-checks whether FindAll can run.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class SearchPanelViewModel : ActiveModel
	{
		private readonly IApplicationContext _applicationContext;

		bool _isMatchCase;
		bool _isMatchWholeWord;
		string _searchString;
		object _contextMenu;
		string _text;
		readonly ObservableCollection<SearchResultViewModel> _searchResults;
		/// <summary>
		/// Null means no match is selected; otherwise it is a position in _searchResults.
		/// </summary>
		int? _currentSearchResultIndex;
		FindStatus _status;

		/// <summary>
		/// These two are assigned only when a search service exists. They push a match into the
		/// document's highlight and notify properties.
		/// </summary>
		readonly System.Action<SearchResult> _highlightResult;
		readonly System.Action<SearchResult> _notifyResult;
		readonly ISearchService _searchService;

		public SearchPanelViewModel(ViewerModel model, IApplicationContext applicationContext)
		{
			if (model == null)
				throw new System.ArgumentNullException(nameof(model));
			if (applicationContext == null)
				throw new System.ArgumentNullException(nameof(applicationContext));

			_applicationContext = applicationContext;

			_searchService = _applicationContext.ServiceContainer.GetService<ISearchService>();

			_status = FindStatus.None;

			_searchString = string.Empty;
			_isMatchCase = _isMatchWholeWord = false;
			_searchResults = new ObservableCollection<SearchResultViewModel>();

			if (_searchService == null)
			{
				FindAll = new NullDelegateCommand();
				Clear = new NullDelegateCommand();
			}
			else
			{
				// FindAll runs only when the trimmed search string is non-empty and the document
				// has pages. For example, "   " or a zero-page document leaves it disabled.
				FindAll = new DelegateCommand(
				() => FindAllImpl(model),
				() => !string.IsNullOrEmpty(_searchString.Trim()) && model.Document.PageCount > 0);
				Clear = new DelegateCommand(() =>
				{
					Status = FindStatus.None;
					MatchCase = false;
					MatchWholeWord = false;
					SearchString = string.Empty;
					ResetResults();
				});

				_highlightResult = (SearchResult result) => model.Document.HighlightSearchResult = result;
				_notifyResult = (SearchResult result) => model.Document.NotifySearchResult = result;

				IsRunningInsideVisualStudio = model.IsRunningInsideVisualStudio;
			}

			// This is called once at the end of the constructor, so the panel starts empty with
			// FindAll's state worked out. The listeners call it again on each document swap.
			System.Action update = () =>
			{
				Status = FindStatus.None;
				ResetResults();
				UpdateCommandStatus(FindAll);
			};
			if (DesignToolState.NotInDesignTool)	//only if designtool is not running...	
			{
				model.Listen(m => m.Document, update);
				model.Listen(m => m.Document, d => d.PageCount, () => UpdateCommandStatus(FindAll));
			}
			update();
		}

		public IDelegateCommand FindAll { get; private set; }

		public IDelegateCommand Clear { get; private set; }

		public string SearchString
		{
			get
			{
				return _searchString;
			}
			set
			{
				// Re-evaluating FindAll here lets typing or clearing the text enable or disable
				// the command.
				SetProperty(() => SearchString, ref _searchString, value
				, _ => UpdateCommandStatus(FindAll));
			}
		}

		public bool MatchWholeWord
		{
			get
			{
				return _isMatchWholeWord;
			}
			set
			{
				SetProperty(() => MatchWholeWord, ref _isMatchWholeWord, value);
			}
		}

		public bool MatchCase
		{
			get
			{
				return _isMatchCase;
			}
			set
			{
				SetProperty(() => MatchCase, ref _isMatchCase, value);
			}
		}

		public ObservableCollection<SearchResultViewModel> SearchResults
		{
			get
			{
				return _searchResults;
			}
		}

		public int? CurrentSearchResultIndex
		{
			get { return _currentSearchResultIndex; }
			set
			{
				if (value != null)
				{
					// With 3 results, only 0 to 2 are accepted; -1 or 3 throws before any state
					// changes.
					if (value.Value < 0 || value.Value >= _searchResults.Count)
						throw new System.ArgumentOutOfRangeException("value");
				}
				SetProperty(() => CurrentSearchResultIndex, ref _currentSearchResultIndex, value
					, resultIndex =>
					{
						// A null index skips highlighting. This lets ResetResults clear the index
						// even when the highlight delegates were never set.
						if (!resultIndex.HasValue)
							return;
						var result = _searchResults[resultIndex.Value].Result;
						_highlightResult(result);
						_notifyResult(result);
					});
			}
		}

		public FindStatus Status
		{
			get { return _status; }
			internal set { SetProperty(() => Status, ref _status, value); }
		}

		public object ContextMenu
		{
			get { return _contextMenu; }
			set
			{
				_contextMenu = value;
				RaisePropertyChanged(() => ContextMenu);
			}
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				RaisePropertyChanged(() => Text);
			}
		}

		private void ResetResults()
		{
			// The index is cleared before the list is emptied, so it never refers to a removed
			// item.
			CurrentSearchResultIndex = null;
			_highlightResult?.Invoke(SearchResult.BeforeBegin);
			_searchResults.Clear();
		}

		private void FindAllImpl(ViewerModel model)
		{
			var doc = model.Document;
			if (doc == null)
				return;
			ResetResults();
			var options = new FindOptions(_searchString, _isMatchCase, _isMatchWholeWord, false);
			// Matches arrive in a callback. If another document is displayed by then, the results
			// are dropped rather than mixed in.
			_searchService.Find(doc, options, SearchResult.BeforeBegin, int.MaxValue, (doc, searchResults) =>
			{
				// Cheking whether the input model is the same as being displayed now.
				if (!ReferenceEquals(doc, model.Document))
					return;

				// Adding to the collection and changing Status are posted to the application's
				// synchronization context, where the bound view observes them.
				_applicationContext.Context.Post(_ =>
				{
					foreach (var result in searchResults)
						_searchResults.Add(new SearchResultViewModel(result.DisplayText, result));
					// With no matches, Status becomes NotFound and the document is told the search
					// ran past the end. Otherwise the first match is selected, which highlights it
					// through the index setter.
					if (_searchResults.Count == 0)
					{
						Status = FindStatus.NotFound;
						_notifyResult.Invoke(SearchResult.PastEnd);
					}
					else
					{
						Status = FindStatus.None;
						this.CurrentSearchResultIndex = 0;
					}
				}, 0);
			});
		}

		public System.Func<bool> IsRunningInsideVisualStudio { get; }

	}

}
