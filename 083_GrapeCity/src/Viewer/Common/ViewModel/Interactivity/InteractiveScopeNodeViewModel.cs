/*
 * Tree node for one interactivity scope; the constructor builds its subtree recursively, adding
 * the scope's filters first and then nested scopes, which all share the same navigation service.
 * Navigation to the scope's bookmark is allowed only when a service was given, the bookmark id is
 * non-empty, and the scope type is not `FownReport`. When the scope's only child is a filter, that
 * filter is selected automatically.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public class InteractiveScopeNodeViewModel : InteractiveTreeNodeViewModel
{
    private readonly InteractivityScopeModel _scope;
    private readonly INavigationService _navigationService;
    private InteractiveFilterNodeViewModel _selectedFilter;

    public InteractiveScopeNodeViewModel(InteractivityScopeModel scope, INavigationService navigationService = null)
    {
        _scope = scope ?? throw new ArgumentNullException(nameof(scope));
        _navigationService = navigationService;
        NavigateCommand = new DelegateCommand(ExecuteNavigate, GetCanNavigate);
        InitializeChildren();
    }

    public ICommand NavigateCommand { get; }

    public bool CanNavigate => GetCanNavigate();

    /// <summary>
    /// All three conditions are read on every call, so the result follows the scope's current
    /// BookmarkId and ScopeType.
    /// </summary>
    private bool GetCanNavigate() =>
        _navigationService != null &&
        !string.IsNullOrEmpty(BookmarkId) &&
        _scope.ScopeType != InteractivityScopeType.FownReport;

    private void ExecuteNavigate()
    {
        _navigationService?.GoToBookmark(BookmarkId);
    }

    public override string DisplayName => !string.IsNullOrEmpty(_scope.DisplayName) ? _scope.DisplayName : "Untitled";

    public string BookmarkId => _scope.BookmarkId;

    public InteractivityScopeType ScopeType => _scope.ScopeType;

    public InteractiveFilterNodeViewModel SelectedFilter
    {
        get => _selectedFilter;
        set
        {
            if (_selectedFilter != value)
            {
                _selectedFilter = value;
                RaisePropertyChanged(nameof(SelectedFilter));
            }
        }
    }

    /// <summary>
    /// Only direct children are checked; filters inside nested scopes do not count.
    /// </summary>
    public bool HasFilters => Children.Any(c => c.IsFilter);

    private void InitializeChildren()
    {
        // This replaces the empty collection created by the base class initializer.
        Children = new ();

        foreach (var filter in _scope.Filters)
        {
            Children.Add(new InteractiveFilterNodeViewModel(filter));
        }

        foreach (var child in _scope.Children)
        {
            // Recursion depth follows the depth of the scope tree.
            Children.Add(new InteractiveScopeNodeViewModel(child, _navigationService));
        }

        // One filter and nothing else selects that filter; one filter plus one child scope selects
        // nothing, and a lone child scope yields null from OfType.
        var uniqueFilter = Children.Count() == 1 ? Children.OfType<InteractiveFilterNodeViewModel>().FirstOrDefault() : null;

        if (uniqueFilter != null)
        {
            SelectedFilter = uniqueFilter;
        }
    }
}
