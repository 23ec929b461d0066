/*
 * Leaf node of the interactivity tree for a single filter: it reports `IsFilter` as true and
 * exposes the wrapped filter internally.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public class InteractiveFilterNodeViewModel : InteractiveTreeNodeViewModel
{
    private readonly InteractivityFilterModelBase _filter;

    public InteractiveFilterNodeViewModel(InteractivityFilterModelBase filter)
    {
        // Rejecting null here means Filter and DisplayName never meet a null filter.
        _filter = filter ?? throw new ArgumentNullException(nameof(filter));
    }

    public override bool IsFilter => true;

    internal InteractivityFilterModelBase Filter => _filter;

    /// <summary>
    /// A null or empty name falls back to "Untitled".
    /// </summary>
    public override string DisplayName => !string.IsNullOrEmpty(_filter.DisplayName) ? _filter.DisplayName : "Untitled";
}
