/*
 * Backs a pick-from-list filter: each available value of the filter is wrapped in a
 * `FilterValueViewModel`, the full list is kept in `AllValues`, and a search-narrowed copy is kept
 * in `FilteredValues`. Changing `SearchText` rebuilds the visible list and recomputes the
 * select-all state. Checking select-all affects only the visible items, and each item's
 * `IsSelected` change feeds back into select-all. `SelectedValues` reads from all values,
 * including ones the search hides.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

[EditorBrowsable(EditorBrowsableState.Never)]
public class ByValueFilterViewModel : ActiveModel
{
    private readonly InteractivityFilterModelBase _filter;
    private string _searchText;
    private bool _selectAllChecked;
    private ObservableCollection<FilterValueViewModel> _filteredValues;

    public ByValueFilterViewModel(InteractivityFilterModelBase filter)
    {
        _filter = filter;
        InitializeValues();
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // This comparison is ordinal and case-sensitive, so changing only the case still
            // re-filters.
            if (_searchText != value)
            {
                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));
                UpdateFilteredValues();
            }
        }
    }

    public bool SelectAllChecked
    {
        get => _selectAllChecked;
        set
        {
            if (_selectAllChecked != value)
            {
                _selectAllChecked = value;
                RaisePropertyChanged(nameof(SelectAllChecked));
                // Each item change re-enters UpdateSelectAllState, so during the loop the flag can
                // flip to false and back to true once the last visible item is set.
                SetAllValuesSelection(value);
            }
        }
    }

    public ObservableCollection<FilterValueViewModel> AllValues { get; private set; }

    public ObservableCollection<FilterValueViewModel> FilteredValues
    {
        get => _filteredValues;
        // There is no equality check here: every rebuild assigns a new collection and always
        // notifies.
        private set
        {
            _filteredValues = value;
            RaisePropertyChanged(nameof(FilteredValues));
        }
    }

    /// <summary>
    /// The null check covers access before AllValues is assigned; items hidden by the search still
    /// count.
    /// </summary>
    public IEnumerable<object> SelectedValues => AllValues?.Where(v => v.IsSelected).Select(v => v.Value) ?? Enumerable.Empty<object>();

    public void ClearSelection()
    {
        // Clearing goes straight to every item and then writes the field, bypassing
        // SetAllValuesSelection, which would reach only the visible items.
        foreach (var value in AllValues)
        {
            value.IsSelected = false;
        }
        _selectAllChecked = false;
        RaisePropertyChanged(nameof(SelectAllChecked));
    }

    private void InitializeValues()
    {
        // A null AvailableValues gives empty lists. Both collections hold the same item instances,
        // so a selection made in the filtered view is shared with AllValues.
        var availableValues = _filter.AvailableValues?
            .Select(v => new FilterValueViewModel(v))
            .ToList() ?? new List<FilterValueViewModel>();

        AllValues = new ObservableCollection<FilterValueViewModel>(availableValues);
        FilteredValues = new ObservableCollection<FilterValueViewModel>(availableValues);

        foreach (var value in AllValues)
        {
            value.PropertyChanged += OnValuePropertyChanged;
        }
    }

    private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FilterValueViewModel.IsSelected))
        {
            UpdateSelectAllState();
        }
    }

    private void UpdateSelectAllState()
    {
        // An empty visible list counts as not all selected, so a search that matches nothing
        // unchecks select-all.
        var allSelected = FilteredValues.Count > 0 && FilteredValues.All(v => v.IsSelected);
        if (_selectAllChecked != allSelected)
        {
            _selectAllChecked = allSelected;
            RaisePropertyChanged(nameof(SelectAllChecked));
        }
    }

    private void SetAllValuesSelection(bool selected)
    {
        foreach (var value in FilteredValues)
        {
            value.IsSelected = selected;
        }
    }

    private void UpdateFilteredValues()
    {
        if (string.IsNullOrWhiteSpace(_searchText))
        {
            FilteredValues = new ObservableCollection<FilterValueViewModel>(AllValues);
        }
        else
        {
            // Matching is a case-insensitive substring test. The stable OrderBy moves prefix
            // matches first and keeps the original order within each group: searching "an" over
            // Banana, Anchor gives Anchor, Banana.
            var searchLower = _searchText.ToLowerInvariant();
            var filtered = AllValues
                .Where(v => v.DisplayText?.ToLowerInvariant().Contains(searchLower) ?? false)
                .OrderBy(v => v.DisplayText?.StartsWith(_searchText, StringComparison.OrdinalIgnoreCase) ?? false ? 0 : 1)
                .ToList();
            FilteredValues = new ObservableCollection<FilterValueViewModel>(filtered);
        }
        // The visible set has changed, so select-all must be recomputed against it.
        UpdateSelectAllState();
    }
}
