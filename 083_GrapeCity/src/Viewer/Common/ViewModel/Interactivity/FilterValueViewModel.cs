/*
 * Wraps one filter value with its display text and a selection flag that raises change
 * notifications.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

public class FilterValueViewModel : ActiveModel
{
    private bool _isSelected;

    public FilterValueViewModel(object value)
    {
        Value = value;
        // A null value displays as "(null)", and that is the text the search in
        // ByValueFilterViewModel matches.
        DisplayText = value?.ToString() ?? "(null)";
    }

    public object Value { get; }

    public string DisplayText { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }
}
