using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity
{
    /// <summary>
    /// Main view model for the Interactivity Panel.
    /// Provides access to all interactive filters in the document.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InteractivityPanelViewModel : ActiveModel, IDisposable
    {
        /// <summary>
        /// The panel view model builds one scope node per model child and owns the editor for the
        /// current filter, disposing it whenever it is replaced.
        /// </summary>
        private bool _isDisposed = false;
        private readonly INavigationService? _navigationService;
        private InteractivityModelBase _model;
        private readonly DelegateCommand _undoCommand;
        private readonly DelegateCommand _redoCommand;
        private readonly DelegateCommand _resetAllCommand;
        private InteractiveScopeNodeViewModel? _selectedNode;
        private InteractiveFilterNodeViewModel? _selectedFilter;
        private InteractiveFilterViewModel? _selectedFilterEditor;
        private DisposablesCollection _disposables = new DisposablesCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractivityPanelViewModel"/> class.
        /// </summary>
        /// <param name="model">The interactivity model.</param>
        /// <param name="navigationService">The navigation service passed to the tree nodes.</param>
        public InteractivityPanelViewModel(InteractivityModelBase model, INavigationService? navigationService = null)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _navigationService = navigationService;

            RootNodes = new ObservableCollection<InteractiveScopeNodeViewModel>();

            _undoCommand = new DelegateCommand(ExecuteUndo, CanExecuteUndo);
            _redoCommand = new DelegateCommand(ExecuteRedo, CanExecuteRedo);
            _resetAllCommand = new DelegateCommand(ExecuteResetAll, CanExecuteResetAll);

            BindToModel();
        }

        /// <summary>
        /// Rebinds the panel to a new underlying model without creating a new view-model instance.
        /// </summary>
        internal void RebindModel(InteractivityModelBase model)
        {
            // After Dispose, rebinding is ignored so no subscriptions are made again.
            if (_isDisposed)
            {
                return;
            }

            // Model subscriptions are released and replaced, so the old model no longer drives the
            // undo and redo commands after a rebind.
            _disposables.Dispose();
            _disposables = new DisposablesCollection();
            _model = model;
            BindToModel();
        }

        /// <summary>
        /// Disposes all resources held by this view model.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _disposables.Dispose();
            _selectedFilterEditor?.Dispose();
            _selectedFilterEditor = null;
        }

        /// <summary>
        /// Binds to the model properties for undo/redo state synchronization.
        /// </summary>
        private void BindToModel()
        {
            // Subscribe to model's CanUndo/CanRedo changes
            _disposables.Add(_model.Listen(x => x.CanUndo, () =>
            {
                _undoCommand.RaiseCanExecuteChanged();
            }));

            _disposables.Add(_model.Listen(x => x.CanRedo, () =>
            {
                _redoCommand.RaiseCanExecuteChanged();
            }));

            RefreshFromDocument();
        }

        /// <summary>
        /// Gets the root nodes of the interactive tree.
        /// </summary>
        public ObservableCollection<InteractiveScopeNodeViewModel> RootNodes { get; }

        /// <summary>
        /// Gets or sets the currently selected node in the tree.
        /// </summary>
        public InteractiveScopeNodeViewModel? SelectedNode
        {
            get => _selectedNode;
            set
            {
                if (_selectedNode != value)
                {
                    // Update IsSelected for the old node
                    if (_selectedNode != null)
                    {
                        _selectedNode.IsSelected = false;
                    }

                    _selectedNode = value;

                    // Update IsSelected for the new node
                    if (_selectedNode != null)
                    {
                        _selectedNode.IsSelected = true;
                    }

                    RaisePropertyChanged(nameof(SelectedNode));

                    // Choose first filter from node
                    var filters = _selectedNode?.Children.OfType<InteractiveFilterNodeViewModel>();
                    if (filters != null && filters.Any())
                    {
                        SelectedFilter = _selectedNode?.SelectedFilter ?? (filters.Count() == 1 ? filters.First() : null);
                    }
                    else
                    {
                        SelectedFilter = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected filter.
        /// </summary>
        public InteractiveFilterNodeViewModel? SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                if (_selectedFilter != value)
                {
                    _selectedFilter = value;
                    RaisePropertyChanged(nameof(SelectedFilter));

                    // Sync to node-level so it survives node switch round-trips
                    if (_selectedNode != null)
                    {
                        // Stores the choice on the node, so reselecting that node later brings
                        // back the same filter.
                        _selectedNode.SelectedFilter = value;
                    }

                    // Every selection creates a fresh editor, so pending edits in the previous
                    // editor are dropped; the setter disposes the old one.
                    SelectedFilterEditor = value == null
                        ? null
                        : new InteractiveFilterViewModel(value.Filter,
                            () => { _model.ApplyFiltersToDocument(); });
                }
            }
        }

        /// <summary>
        /// Gets the editor view model for the selected filter.
        /// </summary>
        public InteractiveFilterViewModel? SelectedFilterEditor
        {
            get => _selectedFilterEditor;
            private set
            {
                if (_selectedFilterEditor != value)
                {
                    // Dispose releases the old editor's subscriptions, including its static
                    // StateApplied handler.
                    _selectedFilterEditor?.Dispose();
                    _selectedFilterEditor = value;
                    RaisePropertyChanged(nameof(SelectedFilterEditor));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the document has any interactive filters.
        /// </summary>
        public bool HasFilters => RootNodes.Count > 0;

        /// <summary>
        /// Gets or sets the panel text.
        /// </summary>
        private string _text = string.Empty;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Gets the undo command.
        /// </summary>
        public ICommand UndoCommand => _undoCommand;

        /// <summary>
        /// Gets the redo command.
        /// </summary>
        public ICommand RedoCommand => _redoCommand;

        /// <summary>
        /// Gets the reset all command.
        /// </summary>
        public ICommand ResetAllCommand => _resetAllCommand;

        /// <summary>
        /// Refreshes the view model from the current document model.
        /// </summary>
        public void RefreshFromDocument()
        {
            // Rebuilds from scratch; the previous selection is cleared before the new nodes are built.
            RootNodes.Clear();
            SelectedFilter = null;
            SelectedNode = null;

            if (_model.Children.Count == 0)
            {
                RaisePropertyChanged(nameof(HasFilters));
                UpdateCommandStates();
                return;
            }

            foreach (var scopeModel in _model.Children)
            {
                var scopeVm = new InteractiveScopeNodeViewModel(scopeModel, _navigationService);
                RootNodes.Add(scopeVm);
            }

            if (RootNodes.Count > 0)
            {
                // Depth-first: the first node in document order that has filters, its own or a
                // descendant's, is selected and expanded so it is visible.
                var firstScope = FindFirstNodeWithFilters(RootNodes);
                if (firstScope is not null)
                {
                    SelectedNode = firstScope;
                    firstScope.ExpandToRoot();
                }
            }

            RaisePropertyChanged(nameof(HasFilters));

            UpdateCommandStates();
        }

        /// <summary>
        /// Determines whether the undo command can be executed.
        /// </summary>
        private bool CanExecuteUndo()
        {
            return _model.CanUndo;
        }

        /// <summary>
        /// Executes the undo command.
        /// </summary>
        private void ExecuteUndo()
        {
            _model.Undo();
            // Raised again after the call even though the CanUndo and CanRedo listeners also raise
            // it, so the buttons refresh whether or not the model notifies.
            UpdateCommandStates();
        }

        /// <summary>
        /// Determines whether the redo command can be executed.
        /// </summary>
        private bool CanExecuteRedo()
        {
            return _model.CanRedo;
        }

        /// <summary>
        /// Executes the redo command.
        /// </summary>
        private void ExecuteRedo()
        {
            _model.Redo();
            UpdateCommandStates();
        }

        /// <summary>
        /// Determines whether the reset all command can be executed.
        /// </summary>
        private bool CanExecuteResetAll() => true;

        /// <summary>
        /// Executes the reset all command.
        /// </summary>
        private void ExecuteResetAll()
        {
            _model.ResetAll();
        }

        /// <summary>
        /// Finds the first node that has filters in a collection.
        /// </summary>
        private InteractiveScopeNodeViewModel? FindFirstNodeWithFilters(IEnumerable<InteractiveScopeNodeViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                if (node.HasFilters)
                {
                    return node;
                }

                // A node without filters of its own is searched through its scope children before
                // moving on to its next sibling.
                var childResult = FindFirstNodeWithFilters(node.Children.OfType<InteractiveScopeNodeViewModel>());
                if (childResult is not null)
                {
                    return childResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the command states (CanExecute).
        /// </summary>
        private void UpdateCommandStates()
        {
            _undoCommand.RaiseCanExecuteChanged();
            _redoCommand.RaiseCanExecuteChanged();
            _resetAllCommand.RaiseCanExecuteChanged();
        }
    }
}
