using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
#if NET462
#endif
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using Range = GrapeCity.Viewer.Common.Model.Range;

namespace GrapeCity.Viewer.Common.ViewModel
{
    /// <summary>
    /// Represents the view model for find dialog with all related logic.
    /// </summary>
    public sealed class FindDialogViewModel : ActiveModel
    {
        internal const int MaxSearchHistoryCount = 10;

        private ISearchableDocument _documentSearchable; // keeps current document searchable

        private bool _isMatchCase;
        private bool _isMatchWholeWord;
        private string _searchString;
        private FindStatus _status;
        private bool _dialogJustOpened = true;
        private readonly ObservableCollection<string> _searchHistory;
        private FindOptions _lastFindOptions;
        private readonly Action<bool> _visibleSet;// action to set the visible property
        private readonly Func<bool> _visibleGet;// function to get the visible property
        private IEnumerator<SearchResult> _resultEnumerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="FindDialogViewModel" /> class.
        /// </summary>
        /// <param name="model">The report viewer model.</param>
        public FindDialogViewModel(ViewerModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            _searchString = string.Empty;
            _isMatchCase = _isMatchWholeWord = false;
            _status = FindStatus.None;
            _searchHistory = new ObservableCollection<string>();

            Show = new DelegateCommand(() => IsVisible = true, () => !IsVisible);
            Close = new DelegateCommand(() => IsVisible = false, () => IsVisible);
            FindNext = CreateFindCommand(model, true);
            FindPrevious = CreateFindCommand(model, false);
            // property setter and getter related actions
            _visibleSet = (b) => { model.IsFindDialogVisible = b; };
            _visibleGet = () => model.IsFindDialogVisible;

            Action subscribeToDocChange = () =>
            {
                Status = FindStatus.None;
                _lastFindOptions = null; // cause rebuild accessor
                _documentSearchable = model.Document;
                UpdateCommandStatus(FindNext, FindPrevious);
            };

            if (DesignToolState.NotInDesignTool)
            {
                model.Listen(m => m.Document, subscribeToDocChange);
                model.Listen(m => m.Document, d => d.PageCount, () => UpdateCommandStatus(FindNext, FindPrevious));
                model.Listen(m => m.IsFindDialogVisible, () =>
                {
                    UpdateCommandStatus(Show, Close);
                    _dialogJustOpened = model.IsFindDialogVisible;
                    //clearing results in case of reopen of the dialog, so findnext find from current position
                    model.Document.HighlightSearchResult = SearchResult.BeforeBegin;
                    RaisePropertyChanged(() => IsVisible);
                });
            }
            subscribeToDocChange();
        }

        private DelegateCommand CreateFindCommand(ViewerModel model, bool searchForward)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            Func<bool> checkCanExecute = () =>
                !string.IsNullOrEmpty(_searchString) && !string.IsNullOrEmpty(_searchString.Trim())
                && model.Document.PageCount > 0 && _documentSearchable != null;
            Action findNext = () => 
            {
                FindOptions fo = new FindOptions(_searchString, _isMatchCase, _isMatchWholeWord, !searchForward);
                ProcessFindNext(model, fo);
                BumpSearchHistory(_searchString);
            };
            return new DelegateCommand(findNext, checkCanExecute);
        }

        private void BumpSearchHistory(string searchString)
        {
            if (string.IsNullOrEmpty(searchString))
                return;

            int index = _searchHistory.IndexOf(searchString);
            if (index == 0) // it is already the first string in the history
                return;

            if (index > 0) // it is in the history, remove it there to reinsert at the beginning
                _searchHistory.RemoveAt(index);
            else if (_searchHistory.Count >= MaxSearchHistoryCount)// it is not in the history and the history is full
                _searchHistory.RemoveAt(_searchHistory.Count - 1); // remove the last history item

            _searchHistory.Insert(0, _searchString);
        }

        private void ProcessFindNext(ViewerModel model, FindOptions options)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            DocumentModel documentModel = model.Document;
            if (documentModel == null || _documentSearchable == null)
                return;

            SearchResult res = documentModel.HighlightSearchResult;

            if (!options.Equals(_lastFindOptions) || _dialogJustOpened)
            { // if options are changed recreate search query and restart from current view page
                if (_dialogJustOpened) // just begin search from current view
                {
                    int page = model.CurrentPane.CurrentPageIndex ?? 0;
                    if (page < 0) page = 0; // get current page index or first page instead
                    res = SearchResult.Create(page, 0, Range.Empty);
                    _dialogJustOpened = false;
                }
                _resultEnumerator = _documentSearchable.Find(options, res).GetEnumerator();
                _lastFindOptions = options;
            }
            // search itself
            Status = FindStatus.None;// if it is not found Status is overwritten further
            if (_resultEnumerator.MoveNext())
            { // searched item found
                res = _resultEnumerator.Current;
            }
            else
            { // means we are at the end of document
                // report the end
                res = options.SearchBackward ? SearchResult.BeforeBegin : SearchResult.PastEnd;
                Status = res == SearchResult.PastEnd ? FindStatus.EndOfPages : FindStatus.BeginningOfPages;

                // reset the search
                SearchResult nextStartingPoint = options.SearchBackward ? SearchResult.PastEnd : SearchResult.BeforeBegin;
                _resultEnumerator = _documentSearchable.Find(options, nextStartingPoint).GetEnumerator();
            }
            // set boundaries for viewPage component
            documentModel.HighlightSearchResult = res;
            documentModel.NotifySearchResult = res;
        }
        /// <summary>
        /// Gets the find next command.
        /// </summary>
        /// <value>The find next command.</value>
        public IDelegateCommand FindNext { get; private set; }

        /// <summary>
        /// Gets the find previous command.
        /// </summary>
        /// <value>The find previous command.</value>
        public IDelegateCommand FindPrevious { get; private set; }

        /// <summary>
        /// Gets the show command.
        /// </summary>
        /// <value>The show command.</value>
        public IDelegateCommand Show { get; private set; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public IDelegateCommand Close { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the find dialog is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get { return _visibleGet(); }
            set { _visibleSet(value); }
        }

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        /// <value>The search string.</value>
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                this.SetProperty(
                    () => SearchString,
                    ref _searchString,
                    value,
                    _ => UpdateCommandStatus(FindNext, FindPrevious));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search string should match whole words.
        /// </summary>
        /// <value>
        /// <c>true</c> if we should match whole words; otherwise, <c>false</c>.
        /// </value>
        public bool MatchWholeWord
        {
            get { return _isMatchWholeWord; }
            set { this.SetProperty(() => MatchWholeWord, ref _isMatchWholeWord, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search string should consider case.
        /// </summary>
        /// <value>
        /// <c>true</c> if case should be matched; otherwise, <c>false</c>.
        /// </value>
        public bool MatchCase
        {
            get { return _isMatchCase; }
            set { this.SetProperty(() => MatchCase, ref _isMatchCase, value); }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public FindStatus Status
        {
            get { return _status; }

            internal set
            {
                this.SetProperty(() => Status, ref _status, value);
                this.RaisePropertyChanged(() => UserMessage);
            }
        }

        /// <summary>
        /// Gets the user message.
        /// </summary>
        /// <value>The user message.</value>
        public string UserMessage
        {
            get { return _status == FindStatus.None ? string.Empty : _status.ToString(); }
        }

        /// <summary>
        /// Gets the collection of search history items.
        /// </summary>
        /// <value>
        /// The collection of search histrory items.
        /// </value>
        public ObservableCollection<string> SearchHistory
        {
            get
            {
                return _searchHistory;
            }
        }
    }
}
