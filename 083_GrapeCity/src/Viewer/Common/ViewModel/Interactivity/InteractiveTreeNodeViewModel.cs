/*
 * Abstract base for interactivity tree nodes: it supplies a display name, expansion and selection
 * flags that raise notifications, a child collection, and recursive expand and collapse.
 */
using System.Collections.ObjectModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public abstract class InteractiveTreeNodeViewModel : ActiveModel
{
    private bool _isExpanded;
    private bool _isSelected;

    public abstract string DisplayName { get; }

    /// <summary>
    /// No shown subclass overrides this, so it is null on every node here.
    /// </summary>
    public virtual string ScopeKey => null;

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }
    }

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

    /// <summary>
    /// This is computed on read; adding children raises no notification for it.
    /// </summary>
    public bool HasChildren => Children.Count > 0;

    public virtual bool IsFilter => false;

    /// <summary>
    /// Only this node expands; the class keeps no parent link to walk upward.
    /// </summary>
    public void ExpandToRoot()
    {
        IsExpanded = true;
    }

    /// <summary>
    /// The walk is depth-first and raises IsExpanded only on nodes whose state actually changes.
    /// </summary>
    public void ExpandAll()
    {
        IsExpanded = true;
        foreach (var child in Children)
        {
            child.ExpandAll();
        }
    }

    public void CollapseAll()
    {
        IsExpanded = false;
        foreach (var child in Children)
        {
            child.CollapseAll();
        }
    }

    /// <summary>
    /// Subclasses may replace the collection, but replacing it raises no notification.
    /// </summary>
    public ObservableCollection<InteractiveTreeNodeViewModel> Children { get; protected set; } = new();
}
